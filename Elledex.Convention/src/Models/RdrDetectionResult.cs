using System.Collections.Generic;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 耐药性校核结果（适用于药物）
    /// 详细描述一条耐药性校核结果
    /// 一种药物≤对应一项结果模型
    /// </summary>
    public class RdrDetectionResult
    {
        /// <summary>
        /// 异常耐药性规则信息
        /// </summary>
        public RdrDetectionRuleInfo Info { get; set; }

        /// <summary>
        /// 病原体信息
        /// </summary>
        public DrugResistentOrganismInfoModel OrganismInfo { get; set; }

        /// <summary>
        /// 不符合规则的药物行数
        /// </summary>
        public int InvalidCount
        {
            // A missing ExpectDrugs map counts as no mismatches, so the result is then valid.
            get
            {
                if (ExpectDrugs == null)
                {
                    return 0;
                }
                return ExpectDrugs.Count;
            }
        }

        /// <summary>
        /// 药物CODE，列名
        /// </summary>
        public IDictionary<string, string> ExpectDrugs { get; set; }

        /// <summary>
        /// 表示结果是否完全符合规则
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // True when ExpectDrugs is null or empty.
            return InvalidCount == 0;
        }
    }
}
