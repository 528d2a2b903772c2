using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 罕见耐药菌校核规则
    /// </summary>
    public class RareDrOrganismRuleModel
    {

        /// <summary>
        /// 名称
        /// 选填，用于向用户展示，描述此规则集合的主要目的
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 标注等级
        /// 
        /// 必填，并必须符合一下取值：1、2、3，分别表示hosp，laboratory，case级别的标注
        /// ---------------------------------------
        /// WHONET规定CARBMODE和HOSPMODE的级别
        /// --------------------------------------- 
        /// CASEMODE
        /// -Get off DIU-CACOND,Y,N
        /// HIGHLIGHT-CACOND,Y,N
        /// -above-CACOND,Y,N
        /// 
        /// HOSPMODE
        /// Get off DIU-CADCOND,Y,N
        /// HIGHLIGHT-CADCOND,Y,N
        /// -above-CADCOND,Y,N
        /// 
        /// LABMODE
        /// Get off DIU-CAECOND,Y,N
        /// HIGHLIGHT-CAECOND,Y,N
        /// -above-CAECOND,Y,N
        /// </summary>
        public int Level { get; set; }
        
        /// <summary>
        /// 校核顺序
        /// 
        /// 必填，可以是任意大于1的整数，表示此规则在规则集合中的排列顺序。
        /// 此编号不可重复，当出现重复时，首先处理先设置的规则。
        /// </summary>
        public int ValidateOrder { get; set; }

        /// <summary>
        /// 备注
        /// 
        /// 选填，此规则出现的原因
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 触发条件
        /// 
        /// 不能为NULL，否则无法进行校核
        /// INTERPRETED = TestResult.I
        /// RESISTANT = TestResult.R
        /// SUSCEPTIBLE = TestResult.S
        /// NEGATIVE = TestResult.RES_NEG
        /// POSITIVE = TestResult.RES_POS,
        /// PANRESISTANT = TestResult.RES_PANR,
        /// EMPTY = TestResult.EMPTY,
        /// APENEMASE = TestResult.RES_APEN
        /// </summary>
        public TestResult TriggerCondition { get; set; }

        /// <summary>
        /// 校核指定的病原体集合
        /// 
        /// 非常重要的参数，不允许为NULL，或集合中包含YY.Model.Primitive.Organism类型中
        /// 不存在的病原体，否则，将导致无法进行校核。
        /// KEY为代码，VALUE为不包含“细菌名称”的标注，系统会自动附加原始数据的病原体名称，
        /// 对于VALUE的值，建议通常按照指导文档的编号进行编号。
        /// </summary>
        [JsonProperty]
        public Dictionary<string, string> Organisms { get; set; }


        /// <summary>
        /// 打标或剔除组织
        /// </summary>
        public Dictionary<string, string> ExcludedOrganisms { get; set; }

        /// <summary>
        /// 校核指定的指标名称集合
        /// 
        /// 非常重要的参数，不允许为NULL，或集合中包含YY.Model.Primitive.Organism类型中
        /// 不存在的病原体，否则，将导致无法进行校核。
        /// KEY为列名（包含药敏类型），VALUE为不包含“细菌名称”的标注，系统会自动附加原始数据的病原体名称，
        /// 对于VALUE的值，建议通常按照指导文档的编号进行编号。
        /// </summary>
        [JsonProperty]
        public Dictionary<string, string> Columns { get; set; }

        /// <summary>
        /// 符合不同耐药表型的药物
        /// </summary>
        [JsonProperty]
        public Dictionary<string, string> Drugs { get; set; }

        /// <summary>
        /// 返回某病原体的描述
        /// </summary>
        /// <param name="aOrganism"></param>
        /// <returns></returns>
        public string GetOrganismDisplayName(IOrganismModel aOrganism)
        {
            //指定病原体
            if (Organisms.ContainsKey(aOrganism.Code))
            {
                // The most specific match wins: the organism code is tried before the genus code
                // and then the group code.
                return Organisms[aOrganism.Code];
            }

            //指定病原体属
            if (!string.IsNullOrWhiteSpace(aOrganism.OrgGenusCode) && Organisms.ContainsKey(aOrganism.OrgGenusCode))
            {
                // Blank genus codes are skipped so an empty key can never match.
                return Organisms[aOrganism.OrgGenusCode];
            }

            //指定病原体组
            if (!string.IsNullOrWhiteSpace(aOrganism.OrgGroup) && Organisms.ContainsKey(aOrganism.OrgGroup))
            {
                return Organisms[aOrganism.OrgGroup];
            }
            // Unlike ContainsOrganism, this ignores ExcludedOrganisms and expects Organisms to be
            // non-null.
            return null;
        }

        /// <summary>
        /// 当规则集合与指定病原体匹配时，返回真，否则返回假
        /// </summary>
        /// <param name="aOrganism"></param>
        /// <returns></returns>
        public bool ContainsOrganism(IOrganismModel aOrganism)
        {
            //在排除的微生物里直接返回失败
            if ((ExcludedOrganisms != null && ExcludedOrganisms.ContainsKey(aOrganism.Code)) || Organisms == null)
            {
                // Exclusion is checked by exact organism code only, before any genus or group
                // match, so excluding a code wins even if its genus is listed.
                return false;
            }
            //指定病原体
            if (Organisms.ContainsKey(aOrganism.Code))
            {
                // No "*" wildcard here, unlike the required-test rule; every match needs an
                // explicit code, genus or group key.
                return true;
            }

            //指定病原体属
            if (!string.IsNullOrWhiteSpace(aOrganism.OrgGenusCode) && Organisms.ContainsKey(aOrganism.OrgGenusCode))
            {
                return true;
            }

            //指定病原体组
            if (!string.IsNullOrWhiteSpace(aOrganism.OrgGroup) && Organisms.ContainsKey(aOrganism.OrgGroup))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 当规则集合与指定指标名称（药敏、生化等）匹配时，返回真，否则返回假
        /// </summary>
        /// <param name="aColumnNamne"></param>
        /// <returns></returns>
        public bool ContainsColumn(string aColumnNamne)
        {
            if (Columns == null)
            {
                // A rule without columns matches no column.
                return false;
            }
            return Columns.ContainsKey(aColumnNamne);
        }

        /// <summary>
        /// 当规则集合与指定药品相匹配时，返回真，否则返回假
        /// </summary>
        /// <param name="aDrugCode">标准药品代码</param>
        /// <returns></returns>
        public bool ContainsDrug(string aDrugCode)
        {
            if (Drugs == null)
            {
                // A rule without drugs matches no drug.
                return false;
            }
            return Drugs.ContainsKey(aDrugCode);
        }
    }

}
