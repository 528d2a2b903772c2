using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elledex.Convention.Models.Statistic
{
    /// <summary>
    /// 药敏分布结果集合项类型
    /// </summary>
    public class DrrResult
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 中文名称
        /// </summary>
        public string CnName { get; set; }
        /// <summary>
        /// 英文名称
        /// </summary>
        public string EnName { get; set; }
        /// <summary>
        /// 该菌总数
        /// </summary>
        public int OrganismTotal { get; set; }
        /// <summary>
        /// 顺序号
        /// </summary>
        public int DisplayOrder { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 统计结果项
        /// </summary>
        public IDictionary<string, DrrResultItem> Items { get; set; } = new Dictionary<string, DrrResultItem>();        
    }

    /// <summary>
    /// 主数据信息
    /// </summary>
    public class MasterDataInfo
    {
        /// <summary>
        /// Organism code; OrganismName holds the matching display name.
        /// </summary>
        public string Organism { get; set; }

        public string OrganismName { get; set; }

        public string OrganismGroup { get; set; }

        public string OrganismGenusCode { get; set; }

        /// <summary>
        /// Specimen code, paired with SpecimenName in the same way as the organism fields.
        /// </summary>
        public string SpecimenCode { get; set; }

        public string SpecimenName { get; set; }

        public string WardCode { get; set; }

        public string WardName { get; set; }

        /// <summary>
        /// Department code and name are kept in pairs, one pair per department scheme.
        /// </summary>
        public string CarssDeptCode { get; set; }

        public string CarssDeptName { get; set; }

        public string CfdssDeptCode { get; set; }

        public string CfdssDeptName { get; set; }

        /// <summary>
        /// Not initialised here, unlike the collections on the other types, so it can be null until
        /// a caller assigns it.
        /// </summary>
        public IList<string> IndicatorTags { get; set; }
    }
    /// <summary>
    /// 药敏结果值对象
    /// </summary>
    public class DrugResultValue
    {
        /// <summary>
        /// 药敏编码
        /// </summary>
        public string DrugCode { get; set; }
        /// <summary>
        /// 药敏名称
        /// </summary>
        public string DrugName { get; set; }
        /// <summary>
        /// 字段编码
        /// </summary>
        public string FieldCode { get; set; }
        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// 检测方法
        /// </summary>
        public TestMethod Method { get; set; }
        /// <summary>
        /// 检测值 
        /// </summary>
        public string Value { get; set; }
    }
}
