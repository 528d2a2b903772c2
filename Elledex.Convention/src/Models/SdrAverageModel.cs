namespace Elledex.Convention.Models
{
    /// <summary>
    /// 官方平均检出率实体类
    /// </summary>
    public class SdrAverageModel
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 年份
        /// </summary>
        public int? Year { get; set; }
        /// <summary>
        /// 检出率
        /// </summary>
        public double? Value { get; set; }
        /// <summary>
        /// 细菌编码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 细菌英文缩写
        /// </summary>
        public string EnAbbr { get; set; }
        /// <summary>
        /// 全称
        /// </summary>
        public string CnFullName { get; set; }
        /// <summary>
        /// 展示名称
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
