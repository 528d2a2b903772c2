namespace Elledex.LisDataResolver.Models
{
    /// <summary>
    /// 字段映射项
    /// </summary>
    public class FieldMapItem
    {
        /// <summary>
        /// 标准字段名称
        /// </summary>
        public string StandardFieldName { get; set; }
        /// <summary>
        /// Lis字段名称
        /// </summary>
        public string LisFieldName { get; set; }
    }
}
