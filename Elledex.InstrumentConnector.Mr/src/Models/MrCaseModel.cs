using System;
using System.Collections.Generic;

namespace Elledex.InstrumentConnector.Mr.Models
{
    /// <summary>
    /// Mr 菌种鉴定和抗菌药药敏病例模型
    /// </summary>
    internal class MrCaseModel
    {
        /// <summary>
        /// 病例唯一号
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 病例证件号
        /// </summary>
        public string IdNum { get; set; }

        /// <summary>
        /// 广州生化仪标准机构代码
        /// </summary>
        public string InstituteCode { get; set; }

        /// <summary>
        /// 病人 ID (Chifungi 编码)
        /// </summary>
        public string PatientId { get; set; }

        /// <summary>
        /// 病人姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 性别代码。1 男性、2 女性
        /// </summary>
        public string Sex { get; set; }

        /// <summary>
        /// 出生日期。格式：yyyy-MM-dd
        /// </summary>
        public string DateOfBirth { get; set; }

        /// <summary>
        /// 就诊日期。格式：yyyy-MM-dd
        /// </summary>
        public string DateOfVisit { get; set; }

        /// <summary>
        /// 病人年龄
        /// </summary>
        public string Age { get; set; }

        /// <summary>
        /// 病人病房号
        /// </summary>
        public string WardCode { get; set; }

        /// <summary>
        /// 病人病房名称
        /// </summary>
        public string WardName { get; set; }

        /// <summary>
        /// Carss 科室代码
        /// </summary>
        public string CarssDepartmentCode { get; set; }

        /// <summary>
        /// Chifugi 科室代码
        /// </summary>
        public string ChifungiDepartmentCode { get; set; }

        /// <summary>
        /// 标本编号
        /// </summary>
        public string SpecimenNum { get; set; }

        /// <summary>
        /// 标本类型代码
        /// </summary>
        public string SpecimenType { get; set; }

        /// <summary>
        /// 标本类型名称
        /// </summary>
        public string SpecimenName { get; set; }

        /// <summary>
        /// 采样日期
        /// </summary>
        public DateTime? SpecimenCollectionDate { get; set; }

        /// <summary>
        /// 送检日期
        /// </summary>
        public DateTime? SpecimenCheckinDate { get; set; }

        /// <summary>
        /// 检验日期
        /// </summary>
        public DateTime? ReportDate { get; set; }

        /// <summary>
        /// Chifungi 菌名代码
        /// </summary>
        public string OrganismCode { get; set; }

        /// <summary>
        /// Chifungi 菌名 
        /// </summary>
        public string OrganismName { get; set; }

        /// <summary>
        /// 医生诊断
        /// </summary>
        public string Diagnosis { get; set; }

        /// <summary>
        /// 碳青霉烯耐药基因检测 (Chifungi 检测项)
        /// </summary>
        public string Carbgene { get; set; }

        /// <summary>
        /// 监测中心上传状态码
        /// </summary>
        public int CamDataState { get; set; }

        /// <summary>
        /// 监测中心上传消息文本
        /// </summary>
        public string CamMessage { get; set; }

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

        /// <summary>
        /// 生化仪设备 ID
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// 生化仪设备样本号
        /// </summary>
        public string DeviceTestId { get; set; }

        /// <summary>
        /// 此病例对应的药敏入库数据集合
        /// </summary>
        public IList<MrAstResultModel> AstResultList { get; set; } 
    }
}
