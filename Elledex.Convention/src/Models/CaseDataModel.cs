using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace Elledex.Convention.Models
{
    /// <summary>
    /// 病案数据
    /// </summary>
    public class CaseDataModel
    {
        /// <summary>
        /// 唯一编码（有时候不存在）
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 病例身份证号
        /// </summary>
        public string IdNum { get; set; }

        /// <summary>
        /// 唯一编码2（有时候不存在）
        /// </summary>
        public string PatientId { get; set; }

        /// <summary>
        /// 病人全名
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 病人名字（没有姓氏的名字）
        /// </summary>
        public string FirstName { get; set; }


        /// <summary>
        /// 病人姓氏
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// 病人性别（有条件的话替换为Code）
        /// </summary>
        public string Sex { get; set; }

        /// <summary>
        /// 病人出生日期
        /// </summary>
        public DateTime? BirthDate { get; set; }

        /// <summary>
        /// 病人年龄（是有效数字并且>=0时，不能为NULL）
        /// </summary>
        public string Age { get; set; }

        /// <summary>
        /// 年龄类型（取值有限，不能为NULL）
        /// </summary>
        public string AgeType { get; set; }

        /// <summary>
        /// 病房/病区代码（不能为NULL）
        /// </summary>
        public string WardCode { get; set; }

        /// <summary>
        /// 病房/病区名称
        /// </summary>
        public string WardName { get; set; }

        /// <summary>
        /// 病房/病区类型 （待定取值）
        /// </summary>
        public string WardType { get; set; }

        /// <summary>
        /// 机构名称/医院 (cfdss使用代码，carss使用名称)（不能为NULL）
        /// </summary>
        public string Institute { get; set; }

        /// <summary>
        /// 部门（美国用于表示机构/医院）（不能为NULL）
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// 科室名称
        /// </summary>
        public string DepartmentName { get; set; }

        /// <summary>
        /// 病原体名称（有条件替换为代码）
        /// </summary>
        public string Organism { get; set; }

        /// <summary>
        /// 病原体全名
        /// </summary>
        public string OrganismName { get; set; }

        /// <summary>
        /// 病原体类型（取值较少）
        /// </summary>
        public string OrganismType { get; set; }


        /// <summary>
        /// 样本申请单号（申请单号）
        /// </summary>
        public string SpecimenNum { get; set; }

        /// <summary>
        /// 样本来源（不能为NULL）
        /// </summary>
        public string SpecimenCode { get; set; }

        /// <summary>
        /// 样本来源名称
        /// </summary>
        public string SpecimenName { get; set; }

        /// <summary>
        /// 样本送检时间
        /// </summary>
        public DateTime? SpecimenDate { get; set; }

        /// <summary>
        /// 病原体检出诊断（有条件的话替换为Code）
        /// </summary>
        public string Diagnosis { get; set; }

        /// <summary>
        /// 病原体检出碳青霉烯酶编码
        /// </summary>
        public string Carbgene { get; set; }

        /// <summary>
        /// 检验项目集合
        /// Key：检验项目编码（如AMP_RESULT）
        /// </summary>
        public IDictionary<string, CaseTestResultModel> Items { get; set; } = new Dictionary<string, CaseTestResultModel>();
    }
}
