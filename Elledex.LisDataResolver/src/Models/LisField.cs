namespace Elledex.LisDataResolver.Models
{
    /// <summary>
    /// Lis数据字段
    /// </summary>
    public class LisField
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// 字段描述
        /// </summary>
        public string FieldComment { get; set; }
        /// <summary>
        /// 字段是否必须
        /// </summary>
        public bool Required { get; set; }
    }
}
