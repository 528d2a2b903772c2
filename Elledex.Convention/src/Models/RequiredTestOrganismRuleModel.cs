using Newtonsoft.Json;
using System.Collections.Generic;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 必须检测项目规则（从数据库获取的最原始的规则）
    /// </summary>
   
    public class RequiredTestOrganismRuleModel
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
        /// 此条规则适用的标本集合
        ///  An important parameter that. Is not allowed to be null, or the collection contains keys which are not included by
        ///  YY.Model.Primitive.SpecimenClass type, otherwise, the validation can’not be executed.
        ///  The key is specimen code, and the value is a label without substances’ name, the system will automatical append original data’s substances’ name.
        ///  Value suggested to using specimen guidelines’ numeric builder and connection story.
        ///  本规则适用的标本集合
        ///  该参数非常重要，不允许它的值为null，或者其中包含YY.Model.Primitive.SpecimenClass
        /// 类型中不存在的字符串， 否则会导致校核无法执行。
        /// 其中key是标本类的Code，value是不包含物种名称的校核结果标记，系统会自动追加原始数据物种类型。
        /// 建议将value和标本指南的编码方式一致，以便管理。
        /// </summary>
        [JsonProperty]
        public Dictionary<string,string> Specimens { get; set; }

        /// <summary>
        /// 排除标本
        /// </summary>
        [JsonProperty]
        public Dictionary<string,string> ExcludedSpecimens { get; set; }
        /// <summary>
        /// 校核指定病原体->细菌
        ///  [the fundamental parameters, dont set it to null or empty collection, and not contains any key that not
        ///     exists in the database,otherwise it will throw a exception in system  check.which the key is the code of 
        ///     bacterial and another is symbol for this column that the same as the 
        ///     bacterial guideline. The key and exception will automatically add to the 
        ///     display of current check result.
        /// 
        ///     此规则需要匹配的病原体集合-细菌
        ///  根基性参数，不要设置为null或无任何元素的集合，也不能包含任何数据库不存在的编号，否则系统检测将抛出异常信息。
        ///  它的key是病原体编号，value是与细菌指南一致的编号（但不含物种名）。value和key异名都会自动显示在报告中。                        
        /// </summary>
        [JsonProperty]
        public Dictionary<string,string> Organisms { get; set; }
        /// <summary>
        /// 需要剔除的病原体
        /// </summary>
        [JsonProperty]
        public Dictionary<string,string> ExcludedOrganisms { get; set; }

        /// <summary>
        /// 必须检测的指标名称集合
        /// 
        /// 非常重要的参数，不允许为NULL，或集合中包含YY.Model.Primitive.Organism类型中
        /// 不存在的病原体，否则，将导致无法进行校核。
        /// KEY为列名（包含药敏类型），VALUE为不包含“细菌名称”的标注，系统会自动附加原始数据的病原体名称，
        /// 对于VALUE的值，建议通常按照指导文档的编号进行编号。
        /// </summary>
        [JsonProperty]
        public IEnumerable<IDictionary<string, RequiredTestDrugModel>> Drugs { get; set; }

        public bool ContainsSpecimen(string aSpecType)
        {
            // A null Specimens set matches nothing, and an excluded specimen is rejected even when
            // "*" is present.
            if (Specimens == null || (ExcludedSpecimens!=null && ExcludedSpecimens.ContainsKey(aSpecType)))
            {
                return false;
            }
            // The "*" key makes the rule apply to every specimen that is not excluded.
            if (Specimens.ContainsKey(aSpecType) || Specimens.ContainsKey("*"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 当规则集合与指定病原体匹配时，返回真，否则返回假
        /// </summary>
        /// <param name="aOrganism"></param>
        /// <returns></returns>
        public bool ContainsOrganism(IOrganismModel aOrganism)
        {
            //在排除的微生物里直接返回失败
            if (Organisms == null || (ExcludedOrganisms != null&& ExcludedOrganisms.ContainsKey(aOrganism.Code)))
            {
                // Exclusion uses the exact organism code only and is checked before the "*"
                // wildcard.
                return false;
            }
            // The "*" key matches every organism not excluded, before any genus or group lookup.
            if (Organisms.ContainsKey(aOrganism.Code) || Organisms.ContainsKey("*"))
            {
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
        /// 当规则集合与指定药品相匹配时，返回真，否则返回假
        /// </summary>
        /// <param name="aDrugCode">标准药品代码</param>
        /// <returns></returns>
        public bool ContainsDrug(string aDrugCode)
        {
            // Drugs must be non-null here; the method returns true if any of the drug maps holds
            // the code.
            foreach (var lDrugs in Drugs)
            {
                if (lDrugs.ContainsKey(aDrugCode))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
