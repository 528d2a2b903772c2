/*
 * Scores one organism group against its drug groups, using each group's fill ratio. Ordinary and
 * special drug groups sit in two dictionaries of item results. Score walks the ordinary ones, then
 * the special ones, and DeductScore and HasError follow from it. Score2 is a second, independent
 * way to score: it charges 0.01 for each row in DeductScoreRows, capped at FullScore.
 * GetDeductScoreCauses explains the first way in text and repeats its thresholds, so a change to
 * one needs the same change in the other.
 */
using System.Collections.Generic;
using System.Data;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 某个菌×某组抗生素的得分
    /// </summary>
    public class ShangHaiOrganismDrugGroupAnalyzeResult
    {
        public int ViewOrder { get; set; }

        public string OrganismCodes { get; set; }

        public string OrganismNames { get; set; }

        public int OrganismCount { get; set; }

        public double FullScore { get; set; }

        /// <summary>
        /// Builds messages with the same thresholds as Score. A break ends only the loop it is in,
        /// so after a zero-score message for an ordinary group the special groups are still checked
        /// and may add more lines. Unlike Score, it does not stop when the running deduction
        /// reaches FullScore.
        /// </summary>
        public IList<string> GetDeductScoreCauses()
        {
            var result = new List<string>();

            foreach (var item in DrugGroupItems)
            {
                if (!item.Value.FilledRatio.HasValue)
                {
                    result.Add("未找到目标菌株，不得分。");
                    break;
                }

                // A ratio of exactly 1.0 adds nothing; with FullScore 2 and ratio 0.75 the message
                // states a deduction of 0.5.
                if (item.Value.FilledRatio != 1.0)
                {
                    if (item.Value.FilledRatio < 0.5)
                    {
                        result.Add(item.Value.Data.DrugNamesString + " 填写率低于 50%，不得分。");
                        break;
                    }
                    else
                        result.Add(string.Format("{0} 填写率未达到 100%，根据满分 {1} 计算，应扣除 {2} 分。", item.Value.Data.DrugNamesString, FullScore, (1 - item.Value.FilledRatio.Value) * FullScore));
                }
            }

            // Special groups get the same checks, and their zero-score messages are prefixed to
            // mark carbapenem-resistant strains.
            foreach (var item in SpecialDrugGroupItems)
            {
                if (item.Value.FilledRatio == null)
                {
                    result.Add("碳青霉烯类耐药菌株 " + item.Value.Data.DrugNamesString + " 填写率为 0 ，不得分。");
                    break;
                }

                if (item.Value.FilledRatio != 1.0)
                {
                    if (item.Value.FilledRatio < 0.5)
                    {
                        result.Add("碳青霉烯类耐药菌株 " + item.Value.Data.DrugNamesString + " 填写率低于 50%，不得分。");
                        break;
                    }
                    else
                        result.Add(string.Format("{0} 填写率未达到 100%，根据满分 {1} 计算，应扣除 {2} 分。", item.Value.Data.DrugNamesString, FullScore, (1 - item.Value.FilledRatio.Value) * FullScore));
                }
            }

            return result;
        }

        /// <summary>
        /// Starts from FullScore and applies ordinary groups, then special groups. A null ratio or
        /// a ratio below 0.5 in any group sets the score to 0. A partial ratio from 0.5 up to below
        /// 1 subtracts the missing share, (1 - ratio) * FullScore. For example, FullScore 2 and
        /// ratio 0.8 subtract 0.4, leaving 1.6.
        /// </summary>
        public double Score
        {
            get
            {
                var result = FullScore;
                foreach (var item in DrugGroupItems)
                {
                    if (!item.Value.FilledRatio.HasValue)
                    {
                        result = 0.0;
                        break;
                    }

                    if (item.Value.FilledRatio != 1.0)
                    {
                        if (item.Value.FilledRatio < 0.5)
                        {
                            result = 0.0;
                            break;
                        }
                        else
                        {
                            // Each partial group subtracts its own share of FullScore, so the
                            // shares add up: FullScore 2 with ratios 0.8 and 0.6 subtracts 0.4,
                            // then 0.8, leaving 0.8.
                            result -= ((1 - item.Value.FilledRatio.Value) * FullScore);
                            // Once the deductions reach or pass zero, the score is clamped to 0
                            // and the remaining groups in this loop are skipped.
                            if (result <= 0.0)
                            {
                                result = 0.0;
                                break;
                            }
                        }
                    }
                }

                // Runs even after the ordinary loop broke with 0. A null or low special ratio
                // keeps 0, and a partial one subtracts and clamps again at 0.
                foreach (var item in SpecialDrugGroupItems)
                {
                    if (item.Value.FilledRatio == null)
                    {
                        result = 0.0;
                        break;
                    }

                    if (item.Value.FilledRatio != 1.0)
                    {
                        if (item.Value.FilledRatio < 0.5)
                        {
                            result = 0.0;
                            break;
                        }
                        else
                        {
                            result -= ((1 - item.Value.FilledRatio.Value) * FullScore);
                            if (result <= 0.0)
                            {
                                result = 0.0;
                                break;
                            }
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// 扣分值
        /// </summary>
        public double DeductScore
        {
            // FullScore 2 and Score 1.6 give 0.4.
            get { return FullScore - Score; }
        }

        /// <summary>
        /// 新的思路，每填写一项结果缺失，扣 0.01 分直到 本项最低 0 分的丢分值。
        /// </summary>
        public double Score2
        {
            get { return FullScore - DeductScore2; }
        }

        public double DeductScore2
        {
            get
            {
                // 37 rows give 0.37; with FullScore 2, 500 rows would give 5 but are capped at 2,
                // so Score2 stops at 0.
                return System.Math.Min(FullScore, DeductScoreRows.Count * 0.01);
            }
        }

        /// <summary>
        /// 本类的第一种计算方式。
        /// </summary>
        public bool HasError
        {
            // True as soon as any group lowers Score; with both dictionaries empty, Score equals
            // FullScore and this is false.
            get { return Score < FullScore; }
        }

        /// <summary>
        /// 本类的第二种计算方式。
        /// </summary>
        public bool HasError2
        {
            // With FullScore above 0, this is true exactly when DeductScoreRows has at least one
            // row.
            get { return Score2 < FullScore; }
        }

        public string DrugGroupDescriptoin { get; set; }

        public string SpecialDrugGroupDescriptoin { get; set; }

        /// <summary>
        /// Only the row count is read here, by DeductScore2.
        /// </summary>
        public List<DataRow> DeductScoreRows { get; set; } = new List<DataRow>();
        
        /// <summary>
        /// Score and GetDeductScoreCauses read only the values, in the dictionary's enumeration
        /// order, which decides which groups are reached before a break.
        /// </summary>
        public IDictionary<string, ShangHaiOrganismDrugGroupItemAnalyzeResult> DrugGroupItems { get; set; } = new Dictionary<string, ShangHaiOrganismDrugGroupItemAnalyzeResult>();

        public IDictionary<string, ShangHaiOrganismDrugGroupItemAnalyzeResult> SpecialDrugGroupItems { get; set; } = new Dictionary<string, ShangHaiOrganismDrugGroupItemAnalyzeResult>();
    }
}
