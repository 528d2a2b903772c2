/*
 * Summarizes one rule's check: how many organisms relate to the rule, how many of them had
 * results, how many matched, and the matched organism records. Ratio is matched over with-results
 * as a percentage rounded to one decimal, and RatioStr appends "%" to it.
 */
using System;
using System.Collections.Generic;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 异常耐药性校核概要
    /// 某个规则的校核结果
    /// </summary>
    public class SdrrSummaryResult
    {
        /// <summary>
        /// 规则CODE
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 称呼
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 称呼
        /// </summary>
        public string LocalDisplayName { get; set; }

        /// <summary>
        /// 此规则关联的所有病原体数量
        /// </summary>
        public int OrganismCount { get; set; }

        /// <summary>
        /// 此规则关联的病原体有检测结果个数
        /// </summary>
        public int HasResultOrganismCount { get; set; }

        /// <summary>
        /// 符合此规则的病原体数量
        /// </summary>
        public int ExpectOrganismCount { get; set; }

        /// <summary>
        /// 异耐检出率
        /// </summary>
        public double? Ratio
        {
            get
            {
                // With no organisms having results the ratio is null, and so is RatioStr, instead
                // of dividing by zero.
                if (HasResultOrganismCount != 0)
                {
                    // Example: 1 match of 3 with results gives 33.333…, rounded to 33.3;
                    // Math.Round defaults to round-half-to-even. OrganismCount plays no part in
                    // the ratio.
                    return Math.Round(ExpectOrganismCount * 1.0 / HasResultOrganismCount * 100, 1);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 异耐检出率
        /// </summary>
        public string RatioStr => Ratio == null ? null : Ratio.Value.ToString() + "%";

        public int DisplayOrder { get; set; }

        public IList<DrugResistentOrganismInfoModel> DrOrganismList { get; set; }
    }
}
