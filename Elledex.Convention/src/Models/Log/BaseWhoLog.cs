namespace Elledex.Convention.Models.Log
{
    /// <summary>
    /// Base for log entries. Message describes a single cell, and GeneralMessage heads a whole file
    /// or row.
    /// </summary>
    public class BaseWhoLog
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 因为某行的某列而出的消息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 一般消息,出现在整个文件或行的开头,如：第30行有错误
        /// </summary>
        public string GeneralMessage { get; set; }
    }
}
