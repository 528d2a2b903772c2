using System.Collections.Generic;

namespace Elledex.LisDataResolver.Models
{
    /// <summary>
    /// LIS解析器配置项
    /// </summary>
    public class LisDataResolverConfig
    {
        /// <summary>
        /// Lis数据文件名
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 编码格式
        /// </summary>
        public string Encoding { get; set; }
        /// <summary>
        /// 列分隔符
        /// </summary>
        public string Delimiter { get; set; }
        /// <summary>
        /// Lis与Whonet菌名映射关系
        /// </summary>
        public IDictionary<string, string> OrganismMap { get; set; }
        /// <summary>
        /// Lis与Whonet标本映射关系
        /// </summary>
        public IDictionary<string, string> SpecimanMap { get; set; }
        /// <summary>
        /// Lis与Whonet性别映射关系
        /// </summary>
        public IDictionary<string, string> SexMap { get; set; }
        /// <summary>
        /// Lis与Whonet必测药映射表
        /// </summary>
        public IDictionary<string, string> SpecialDrugMap { get; set; }
        /// <summary>
        /// Lis与Whonet K-B抗菌药映射表
        /// </summary>
        public IDictionary<string, string> KbDrugMap { get; set; }
        /// <summary>
        /// Lis与Whonet MIC抗菌药映射表
        /// </summary>
        public IDictionary<string, string> MicDrugMap { get; set; }
        /// <summary>
        /// Lis与Whonet E-test抗菌药映射表
        /// </summary>
        public IDictionary<string, string> EtestDrugMap { get; set; }

        /// <summary>
        /// Lis与Whonet 基本数据关键列映射表
        /// </summary>
        public IDictionary<string, string> KeyFieldMap { get; set; }
    }
}
