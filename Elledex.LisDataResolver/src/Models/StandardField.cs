namespace Elledex.LisDataResolver.Models
{
    /// <summary>
    /// 标准字段
    /// </summary>
    public class StandardField
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// 字段注释
        /// </summary>
        public string FieldComment { get; set; }
        /// <summary>
        /// 字段是否必须
        /// </summary>
        public bool Required { get; set; }
    }
}
