/*
 * Models the rows of a breakpoint-area rule set: BreakPointAreaDrugModel names one antibiotic and
 * its result column names, and BreakPointAreaOrganismRuleModel is a detection rule holding
 * included and excluded organism codes plus the drugs in its row. ContainsOrganism and
 * ContainsDrug let a caller test whether an organism falls under a rule and whether the rule
 * covers a drug code.
 */
namespace Elledex.Convention.Models
{
    /// <summary>
    /// 抗生素信息
    /// </summary>
    public class BreakPointAreaDrugModel
    {
        /// <summary>
        /// 获取或设置抗生素对照编码
        /// </summary>
        public string DrugCode { get; set; }

        /// <summary>
        /// 获取或设置抗生素对照名称
        /// </summary>
        public string DrugName { get; set; }

        /// <summary>
        /// 获取或设置抗生素列名
        /// </summary>
        public System.Collections.Generic.IDictionary<string, string> ColumnNames { get; set; }
    }

    /// <summary>
    /// 菌株检出规则
    /// </summary>
    public class BreakPointAreaOrganismRuleModel
    {
        /// <summary>
        /// 获取或设置规则名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 获取或设置规则级别
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 获取或设置验证优先级
        /// </summary>
        public int ValidateOrder { get; set; }

        /// <summary>
        /// 获取或设置备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 获取或设置菌株列表
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public System.Collections.Generic.Dictionary<string, string> Organisms { get; set; }

        /// <summary>
        /// 获取或设置排除菌株列表
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public System.Collections.Generic.Dictionary<string, string> ExcludedOrganisms { get; set; }

        /// <summary>
        /// 获取或设置检出规则所在行中对应的抗生素
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public System.Collections.Generic.IEnumerable<System.Collections.Generic.IDictionary<string, BreakPointAreaDrugModel>> Drugs { get; set; }

        /// <summary>
        /// 检查菌株是否在菌株范围内
        /// </summary>
        /// <param name="aOrganism"></param>
        /// <returns></returns>
        public bool ContainsOrganism(IOrganismModel aOrganism)
        {
            // Exclusion is checked first and wins over any inclusion, and a rule with no Organisms
            // dictionary matches nothing.
            if ((this.ExcludedOrganisms != null && this.ExcludedOrganisms.ContainsKey(aOrganism.Code)) || this.Organisms == null)
            {
                return false;
            }

            // The organism matches on its own code first, then its genus code, then its group, so
            // an organism whose own code is absent still matches when, say, its genus code is a
            // key of Organisms.
            if (this.Organisms.ContainsKey(aOrganism.Code))
            {
                return true;
            }

            // Blank genus or group values are skipped rather than looked up.
            if (!string.IsNullOrWhiteSpace(aOrganism.OrgGenusCode) && this.Organisms.ContainsKey(aOrganism.OrgGenusCode))
            {
                return true;
            }

            if (!string.IsNullOrWhiteSpace(aOrganism.OrgGroup) && this.Organisms.ContainsKey(aOrganism.OrgGroup))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 检查规则中是否包含指定的抗生素
        /// </summary>
        /// <param name="aDrugCode">抗生素代码</param>
        /// <returns></returns>
        public bool ContainsDrug(string aDrugCode)
        {
            // Drugs is a sequence of dictionaries keyed by drug code; the first dictionary
            // containing aDrugCode ends the search with true, and false comes only after every one
            // has been checked.
            foreach (var eachDrugItem in this.Drugs)
            {
                if (eachDrugItem.ContainsKey(aDrugCode))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
