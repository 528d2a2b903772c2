using System;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 耐药菌算法数据模型
    /// </summary>
    public class DrugResistentOrganismInfoModel
    {
        /// <summary>
        /// 获取或设置记录ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 获取或设置病历号
        /// </summary>
        public string IdNum { get; set; }

        /// <summary>
        /// 患者ID
        /// </summary>
        public string PatientId { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 病区代码
        /// </summary>
        public string WardCode { get; set; }

        /// <summary>
        /// 病区名称
        /// </summary>
        public string WardName { get; set; }

        /// <summary>
        /// 标本分离号
        /// </summary>
        public string SpecimenNum { get; set; }

        /// <summary>
        /// 数据日期
        /// </summary>
        public DateTime? SpecimenCheckinDate { get; set; }

        /// <summary>
        /// 检验标本代码
        /// </summary>
        public string SpecimenCode { get; set; }

        /// <summary>
        /// 检验标本名称
        /// </summary>
        public string SpecimenName { get; set; }

        /// <summary>
        /// 检出菌代码
        /// </summary>
        public string OrganismCode { get; set; }

        /// <summary>
        /// 检出菌名称
        /// </summary>
        public string OrganismName { get; set; }

        /// <summary>
        /// 计算指标代码
        /// </summary>
        public string IndicatorCode { get; set; }

        /// <summary>
        /// 计算指标名称
        /// </summary>
        public string IndicatorName { get; set; }

        /// <summary>
        /// 计算指标说明
        /// </summary>
        public string IndicatorDescription { get; set; }

        /// <summary>
        /// 一级显示优先级
        /// </summary>
        public long DisplayOrder1 { get; set; }

        /// <summary>
        /// 二级显示优先级
        /// </summary>
        public long DisplayOrder2 { get; set; }
    }
}
