/*
 * Combines the parts of a hospital's score: drug-group scores from per-group analysis results, and
 * weighted resistance scores measured against a table of reference averages. It also adds banded
 * scores for the share of non-isolated and blood specimens, and a banded score for the cleaned
 * organism count. The constructor loads the 2020 reference table into SdrrStandardList, which
 * SdrrScoreList looks up by each key of SdrrResultList. Every score is computed on read from the
 * stored counts and dictionaries, so callers fill those first and then read a total. Each total
 * has a level 2 and a level 3 form, and each of those has a second form that uses Score2 in place
 * of Score.
 */
using System.Collections.Generic;
using System.Linq;

namespace Elledex.Convention.Models
{
    public class ShangHaiScoreModel
    {
        public ShangHaiScoreModel()
        {
            // Each Init method assigns a new dictionary, so calling another one replaces the whole
            // table rather than merging into it.
            InitAvgSdrr2020();
        }

        public string Name { get; set; }

        /// <summary>
        /// 国家标准，关键字为SDRR.Code
        /// </summary>
        public IDictionary<string, ShangHaiSdrrStandard> SdrrStandardList { get; private set; }

        public IDictionary<string, ShangHaiOrganismDrugGroupAnalyzeResult> OrganismDrugGroupAnalyzeResultList { get; set; } = new Dictionary<string, ShangHaiOrganismDrugGroupAnalyzeResult>();

        /// <summary>
        /// Each key must also be a key of SdrrStandardList, matched case-sensitively, or
        /// SdrrScoreList throws KeyNotFoundException.
        /// </summary>
        public IDictionary<string, SdrrSummaryResult> SdrrResultList { get; set; } = new Dictionary<string, SdrrSummaryResult>();

        public int RawOrganismCount { get; set; }

        /// <summary>
        /// Denominator of both specimen ratios; if it is 0, the double division gives infinity or
        /// NaN, no threshold matches, and each of those scores is 5.
        /// </summary>
        public int ClearedOrganismCount { get; set; }

        public int OutOrganismCount { get; set; }

        public int BloodOrganismCount { get; set; }

        /// <summary>
        /// 管理分项得分
        /// </summary>
        public double DrugGroupScore
        {
            get
            {
                // Sum of each group's Score; 0 when no groups are stored.
                return OrganismDrugGroupAnalyzeResultList.Sum(w => w.Value.Score);
            }
        }

        /// <summary>
        /// 扣分分项得分
        /// </summary>
        public double DrugGroupScore2
        {
            get
            {
                return OrganismDrugGroupAnalyzeResultList.Sum(w => w.Value.Score2);
            }
        }

        /// <summary>
        /// 耐药检出表
        /// </summary>
        public IDictionary<string, double> SdrrScoreList
        {
            get
            {
                // Each item's full score is 100 times its weight. The six weighted entries sum to
                // 0.50, so the resistance part tops out at 50, and entries with weight 0 always
                // score 0.
                const int totalSdrrFullScore = 100;
                var result = new Dictionary<string, double>();

                foreach (var w in SdrrResultList)
                {
                    var sdrr = SdrrStandardList[w.Key];
                    // A null ratio scores 0. A ratio of 0 scores full only when some organisms had
                    // results, so an empty sample earns nothing.
                    if (w.Value.Ratio == null) result[w.Key] = 0.0;
                    else if (w.Value.Ratio == 0.0)
                    {
                        if (w.Value.HasResultOrganismCount == 0)
                        {
                            result[w.Key] = 0.0;
                        }
                        else
                        {
                            result[w.Key] = sdrr.GetFullScore(totalSdrrFullScore);
                        }
                    }
                    else if (w.Value.Ratio <= sdrr.Average)
                    {
                        // At or below the reference average, the item gets its full weighted
                        // score.
                        result[w.Key] = sdrr.GetFullScore(totalSdrrFullScore);
                    }
                    else
                    {
                        var ff = sdrr.GetFullScore(totalSdrrFullScore);
                        // The score drops by the relative excess over the average. MRSA in 2020
                        // has average 44.9 and weight 0.09, so its full score is 9; a ratio of
                        // 53.88 gives an excess of 0.2 and a score of 7.2. A ratio above twice the
                        // average gives a negative item score, which is kept in the sum.
                        var rr = (w.Value.Ratio.Value - sdrr.Average) / sdrr.Average;

                        // A zero reference average has no relative excess, so the item scores 0.
                        result[w.Key] = sdrr.Average == 0.0 ? 0.0 : ff - ff * rr;
                    }
                }

                return result;
            }
        }

        public double SdrrTotalScore
        {
            get
            {
                // Only the sum is rounded, to two decimals; the item values in SdrrScoreList stay
                // unrounded.
                return System.Math.Round(SdrrScoreList.Sum(w => w.Value), 2);
            }
        }

        /// <summary>
        /// 标本分离百分比
        /// </summary>
        public double OutOrganismScore
        {
            get
            {
                //标本不分离菌株比例 = 百分比吧分离菌株总数 / 标本菌株总数
                var ratio = (OutOrganismCount * 1.0) / ClearedOrganismCount;
                // The bands include their top edge: 40 of 500 is 0.08 and scores 1, 0.05 or less
                // scores 0, and anything above 0.15 scores 5.
                if (ratio <= 0.05) return 0.0;
                if (ratio <= 0.10) return 1.0;
                if (ratio <= 0.15) return 3.0;
                return 5.0;
            }
        }

        /// <summary>
        /// 血样百分比
        /// </summary>
        public double BloodOrganismScore
        {
            get
            {
                //血标本菌株比例 = 血标本分离菌株总数 / 标本菌株总数
                var ratio = (BloodOrganismCount * 1.0) / ClearedOrganismCount;
                // Same bands as OutOrganismScore: 90 blood organisms of 600 give 0.15, which
                // scores 3.
                if (ratio <= 0.05) return 0.0;
                if (ratio <= 0.10) return 1.0;
                if (ratio <= 0.15) return 3.0;
                return 5.0;
            }
        }

        /// <summary>
        /// 医院 = 二级
        /// </summary>
        public double HospitalLevel2OrganismCountScore
        {
            get
            {
                // Lower bounds are inclusive: 299 scores 3, 300 scores 5, and 1500 or more scores
                // 10.
                if (ClearedOrganismCount < 100) return 0.0;

                if (ClearedOrganismCount < 300) return 3.0;

                if (ClearedOrganismCount < 800) return 5.0;

                if (ClearedOrganismCount < 1500) return 7.0;

                return 10.0;
            }
        }

        /// <summary>
        /// 医院 = 三级
        /// </summary>
        public double HospitalLevel3OrganismCountScore
        {
            get
            {
                // Higher cut points than level 2: 2500 organisms score 7 here but 10 at level 2.
                if (ClearedOrganismCount < 300) return 0.0;

                if (ClearedOrganismCount < 1000) return 3.0;

                if (ClearedOrganismCount < 2000) return 5.0;

                if (ClearedOrganismCount < 4000) return 7.0;

                return 10.0;
            }
        }

        /// <summary>
        /// 管理分项得分
        /// </summary>
        public double HospitalLevel2TotalScore
        {
            get
            {
                // Each total adds five parts. The level 2 and level 3 totals differ only in the
                // organism count score, and the forms ending in 2 differ only in using
                // DrugGroupScore2.
                return OutOrganismScore + BloodOrganismScore + HospitalLevel2OrganismCountScore + DrugGroupScore + SdrrTotalScore;
            }
        }

        public double HospitalLevel2TotalScore2
        {
            get
            {
                return OutOrganismScore + BloodOrganismScore + HospitalLevel2OrganismCountScore + DrugGroupScore2 + SdrrTotalScore;
            }
        }

        /// <summary>
        /// 管理分项得分
        /// </summary>
        public double HospitalLevel3TotalScore
        {
            get
            {
                return OutOrganismScore + BloodOrganismScore + HospitalLevel3OrganismCountScore + DrugGroupScore + SdrrTotalScore;
            }
        }

        public double HospitalLevel3TotalScore2
        {
            get
            {
                return OutOrganismScore + BloodOrganismScore + HospitalLevel3OrganismCountScore  + DrugGroupScore2 + SdrrTotalScore;
            }
        }

        private void InitAvgSdrr2018()
        {
            // Add throws on a repeated key, so each code appears once: thirteen codes per year, of
            // which six carry weight. The years differ only in Year and in the averages.
            SdrrStandardList = new Dictionary<string, ShangHaiSdrrStandard>();

            SdrrStandardList.Add("MRSA", new ShangHaiSdrrStandard { Year = 2018, Code = "MRSA", Average = 46.8, Weight = 0.09 });
            SdrrStandardList.Add("VREFM", new ShangHaiSdrrStandard { Year = 2018, Code = "VREFM", Average = 1.3, Weight = 0.04 });
            SdrrStandardList.Add("CtxCroREco", new ShangHaiSdrrStandard { Year = 2018, Code = "CtxCroREco", Average = 57.5, Weight = 0.08 });
            SdrrStandardList.Add("CRKPN", new ShangHaiSdrrStandard { Year = 2018, Code = "CRKPN", Average = 27.1, Weight = 0.12 });
            SdrrStandardList.Add("CRPAE", new ShangHaiSdrrStandard { Year = 2018, Code = "CRPAE", Average = 30.2, Weight = 0.08 });
            SdrrStandardList.Add("CRABA", new ShangHaiSdrrStandard { Year = 2018, Code = "CRABA", Average = 60.1, Weight = 0.09 });
            SdrrStandardList.Add("MRCNS", new ShangHaiSdrrStandard { Year = 2018, Code = "MRCNS", Average = 78.4, Weight = 0.00 });
            SdrrStandardList.Add("VREFA", new ShangHaiSdrrStandard { Year = 2018, Code = "VREFA", Average = 1.3, Weight = 0.00 });
            SdrrStandardList.Add("CRECO", new ShangHaiSdrrStandard { Year = 2018, Code = "CRECO", Average = 2.7, Weight = 0.00 });
            SdrrStandardList.Add("QnREco", new ShangHaiSdrrStandard { Year = 2018, Code = "QnREco", Average = 55.3, Weight = 0.00 });
            SdrrStandardList.Add("CtxCroRKpn", new ShangHaiSdrrStandard { Year = 2018, Code = "CtxCroRKpn", Average = 49.3, Weight = 0.00 });
            SdrrStandardList.Add("PRSP", new ShangHaiSdrrStandard { Year = 2018, Code = "PRSP", Average = 7.1, Weight = 0.00 });
            SdrrStandardList.Add("ERSP", new ShangHaiSdrrStandard { Year = 2018, Code = "ERSP", Average = 97.1, Weight = 0.00 });
        }

        private void InitAvgSdrr2019()
        {
            SdrrStandardList = new Dictionary<string, ShangHaiSdrrStandard>();

            SdrrStandardList.Add("MRSA", new ShangHaiSdrrStandard { Year = 2019, Code = "MRSA", Average = 45.0, Weight = 0.09 });
            SdrrStandardList.Add("VREFM", new ShangHaiSdrrStandard { Year = 2019, Code = "VREFM", Average = 0.2, Weight = 0.04 });
            SdrrStandardList.Add("CtxCroREco", new ShangHaiSdrrStandard { Year = 2019, Code = "CtxCroREco", Average = 55.1, Weight = 0.08 });
            SdrrStandardList.Add("CRKPN", new ShangHaiSdrrStandard { Year = 2019, Code = "CRKPN", Average = 28.7, Weight = 0.12 });
            SdrrStandardList.Add("CRPAE", new ShangHaiSdrrStandard { Year = 2019, Code = "CRPAE", Average = 28.8, Weight = 0.08 });
            SdrrStandardList.Add("CRABA", new ShangHaiSdrrStandard { Year = 2019, Code = "CRABA", Average = 60.1, Weight = 0.09 });
            SdrrStandardList.Add("MRCNS", new ShangHaiSdrrStandard { Year = 2019, Code = "MRCNS", Average = 79.5, Weight = 0.00 });
            SdrrStandardList.Add("VREFA", new ShangHaiSdrrStandard { Year = 2019, Code = "VREFA", Average = 0.0, Weight = 0.00 });
            SdrrStandardList.Add("CRECO", new ShangHaiSdrrStandard { Year = 2019, Code = "CRECO", Average = 2.5, Weight = 0.00 });
            SdrrStandardList.Add("QnREco", new ShangHaiSdrrStandard { Year = 2019, Code = "QnREco", Average = 54.8, Weight = 0.00 });

            SdrrStandardList.Add("CtxCroRKpn", new ShangHaiSdrrStandard { Year = 2019, Code = "CtxCroRKpn", Average = 48.0, Weight = 0.00 });
            SdrrStandardList.Add("PRSP", new ShangHaiSdrrStandard { Year = 2019, Code = "PRSP", Average = 1.9, Weight = 0.00 });
            SdrrStandardList.Add("ERSP", new ShangHaiSdrrStandard { Year = 2019, Code = "ERSP", Average = 96.3, Weight = 0.00 });
        }

        private void InitAvgSdrr2020()
        {
            SdrrStandardList = new Dictionary<string, ShangHaiSdrrStandard>();

            SdrrStandardList.Add("MRSA", new ShangHaiSdrrStandard { Year = 2020, Code = "MRSA", Average = 44.9, Weight = 0.09 });
            SdrrStandardList.Add("VREFM", new ShangHaiSdrrStandard { Year = 2020, Code = "VREFM", Average = 0.3, Weight = 0.04 });
            SdrrStandardList.Add("CtxCroREco", new ShangHaiSdrrStandard { Year = 2020, Code = "CtxCroREco", Average = 53.9, Weight = 0.08 });
            SdrrStandardList.Add("CRKPN", new ShangHaiSdrrStandard { Year = 2020, Code = "CRKPN", Average = 27.4, Weight = 0.12 });
            SdrrStandardList.Add("CRPAE", new ShangHaiSdrrStandard { Year = 2020, Code = "CRPAE", Average = 26.0, Weight = 0.08 });
            SdrrStandardList.Add("CRABA", new ShangHaiSdrrStandard { Year = 2020, Code = "CRABA", Average = 58.8, Weight = 0.09 });
            SdrrStandardList.Add("MRCNS", new ShangHaiSdrrStandard { Year = 2020, Code = "MRCNS", Average = 78.9, Weight = 0.00 });
            // An average of 0 makes any positive ratio score 0 through the guard in SdrrScoreList;
            // the weight here is 0 in any case.
            SdrrStandardList.Add("VREFA", new ShangHaiSdrrStandard { Year = 2020, Code = "VREFA", Average = 0.0, Weight = 0.00 });
            SdrrStandardList.Add("CRECO", new ShangHaiSdrrStandard { Year = 2020, Code = "CRECO", Average = 2.4, Weight = 0.00 });
            SdrrStandardList.Add("QnREco", new ShangHaiSdrrStandard { Year = 2020, Code = "QnREco", Average = 61.0, Weight = 0.00 });

            SdrrStandardList.Add("CtxCroRKpn", new ShangHaiSdrrStandard { Year = 2020, Code = "CtxCroRKpn", Average = 46.8, Weight = 0.00 });
            SdrrStandardList.Add("PRSP", new ShangHaiSdrrStandard { Year = 2020, Code = "PRSP", Average = 1.2, Weight = 0 });
            SdrrStandardList.Add("ERSP", new ShangHaiSdrrStandard { Year = 2020, Code = "ERSP", Average = 93.2, Weight = 0 });
        }
    }
}
