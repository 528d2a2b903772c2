namespace Elledex.Convention.Models
{
    /// <summary>
    /// 行分析结果
    /// </summary>
    public class RowAnalyzeResult
    {
        /// <summary>
        /// 是否已删除
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        /// 是否有效
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// 是否包含错误
        /// </summary>
        public bool HasError { get; set; }

        /// <summary>
        /// 是否包含警告
        /// </summary>
        public bool HasWarning { get; set; }

        /// <summary>
        /// 是否包含提示信息
        /// </summary>
        public bool HasInformation { get; set; }
    }
}
