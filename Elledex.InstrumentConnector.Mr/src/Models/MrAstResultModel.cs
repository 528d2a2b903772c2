using System;

namespace Elledex.InstrumentConnector.Mr.Models
{
    /// <summary>
    /// Mr 抗菌药物药敏结果模型
    /// </summary>
    internal class MrAstResultModel
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 关联比对病例表
        /// </summary>
        public string CaseId { get; set; }

        /// <summary>
        /// 病例唯一号，暂时使用 LIS 里病人标本全局唯一 ID 填充
        /// </summary>
        public string IdNum { get; set; }

        /// <summary>
        /// 标本编号
        /// </summary>
        public string SpecimenNum { get; set; }

        /// <summary>
        /// Mr 抗菌药物代码
        /// </summary>
        public string MrAntibioticCode { get; set; }

        /// <summary>
        /// Mr 抗菌药物名称
        /// </summary>
        public string MrAntibioticCnName { get; set; }

        /// <summary>
        /// 方法学
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// 测试数值
        /// </summary>
        public string TestValue { get; set; }

        /// <summary>
        /// 测试结果
        /// </summary>
        public string TestResult { get; set; }

        /// <summary>
        /// 药敏卡型
        /// </summary>
        public string CardMode { get; set; }

        /// <summary>
        /// 监测中心上传状态码
        /// </summary>
        public int CamDataState { get; set; }

        /// <summary>
        /// 监测中心上传数据更新次数
        /// </summary>
        public int CamUpdateState { get; set; }

        /// <summary>
        /// 监测中心上传数据最近更新时间
        /// </summary>
        public DateTime? CamUpdateTime { get; set; }

        /// <summary>
        /// 广州市细菌耐药监测系统-出入口上传状态码
        /// </summary>
        public string MrDataState { get; set; }

        /// <summary>
        /// 广州市细菌耐药监测系统-出入口上传数据更新状态
        /// </summary>
        public int MrUpdateState { get; set; }

        /// <summary>
        /// 广州市细菌耐药监测系统-出入口上传数据最近更新时间
        /// </summary>
        public DateTime? MrUpdateTime { get; set; }

        /// <summary>
        /// 数据创建人
        /// </summary>
        public string CreateBy { get; set; }

        /// <summary>
        /// 数据创建时间
        /// </summary>
        public DateTime? CreateTime { get; set; }

    }
}
