/*
 * Holds one drug's susceptibility counts and derives every rate from them on each read, so callers
 * set only the Total fields and rates never go stale. Counts are split into R, I, S, Nr, Ns, U and
 * E, and NsEnabled decides whether Ns joins the valid side (R+I+S+Ns) or the invalid and unknown
 * tally. Per-result rates divide by FilledTotal, while ValidRRate, ValidIRate and ValidSRate
 * divide by ValidTotal. Rows judged invalid are collected in InvalidDataRows. The file also holds
 * option flags, a ranking entry with a percent string, and rule containers whose validation result
 * counts as valid while its description list is null or empty.
 */
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;

namespace Elledex.Convention.Models.Statistic
{
    /// <summary>
    /// 药敏分布结果子项
    /// </summary>
    public class DrrResultItem
    {
        /// <summary>
        /// 无效数据行
        /// </summary>
        public readonly List<DataRow> InvalidDataRows;

        /// <summary>
        /// The list is created once and the field is readonly, so callers can add rows but not
        /// replace the list. Rows are stored by reference, not copied.
        /// </summary>
        public DrrResultItem()
        {
            this.InvalidDataRows = new List<DataRow>();
        }

        /// <summary>
        /// 追加无效数据行
        /// </summary>
        /// <param name="row">数据行</param>
        public void AddInvalidDataRow(DataRow row)
        {
            // Appends with no check, so null rows and repeated rows are both kept.
            InvalidDataRows.Add(row);
        }

        /// <summary>
        /// 构建无效数据集合(过渡函数)
        /// </summary>
        private DataTable BuildInvalidDataTable()
        {
            // Returns an empty table with a long DataId column and a string DrugCode column
            // limited to three characters. No rows are added, and the DataTable would reject a
            // longer DrugCode value.
            var table = new DataTable
            {
                Columns =
                {
                    new DataColumn{ColumnName = "DataId",DataType = typeof(long)},
                    new DataColumn{ColumnName = "DrugCode",DataType = typeof(string),MaxLength = 3}
                }
            };
            return table;
        }

        /// <summary>
        /// 药敏编码分组(可能存在的该字段)
        /// </summary>
        public IDictionary<string, BreakPointModel> UsedBreakPoints { get; set; } = new Dictionary<string, BreakPointModel>();

        #region 重构Test-NDM(2021-04-26)

        /// <summary>
        /// 主键
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 含敏感度统计
        /// </summary>
        public bool NsEnabled { get; set; }
        /// <summary>
        /// 总数
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// 已填写总数
        /// </summary>
        public int FilledTotal { get; set; }
        /// <summary>
        /// 已填检出率
        /// </summary>
        public double FilledRate
        {
            get
            {
                // Only FilledTotal is checked before dividing. The 1.0d factor forces
                // floating-point division: 8 filled of 10 gives 0.8 rather than integer 0.
                if (FilledTotal == 0)
                    return 0;
                return FilledTotal * 1.0d / Total;
            }
        }
        /// <summary>
        /// R总数
        /// </summary>
        public int RTotal { get; set; }
        /// <summary>
        /// R比率
        /// </summary>
        public double RRate
        {
            get
            {
                // Each single-result rate divides by FilledTotal, not Total, and is 0 when nothing
                // is filled. For example, RTotal 3 of FilledTotal 12 gives 0.25.
                if (FilledTotal == 0)
                    return 0;
                return RTotal * 1.0d / FilledTotal;
            }
        }
        /// <summary>
        /// I总数
        /// </summary>
        public int ITotal { get; set; }
        /// <summary>
        /// I比率
        /// </summary>
        public double IRate
        {
            get
            {
                if (FilledTotal == 0)
                    return 0;
                return ITotal * 1.0d / FilledTotal;
            }
        }
        /// <summary>
        /// S总数
        /// </summary>
        public int STotal { get; set; }
        /// <summary>
        /// S比率
        /// </summary>
        public double SRate
        {
            get
            {
                if (FilledTotal == 0)
                    return 0;
                return STotal * 1.0d / FilledTotal;
            }
        }
        /// <summary>
        /// Nr总数
        /// </summary>
        public int NrTotal { get; set; }
        /// <summary>
        /// Nr比率
        /// </summary>
        public double NrRate
        {
            get
            {
                if (FilledTotal == 0)
                    return 0;
                // The Nr, Ns, U and E shares use the same FilledTotal denominator, so all seven
                // shares sum to 1 only when FilledTotal equals their combined count.
                return NrTotal * 1.0d / FilledTotal;
            }
        }
        /// <summary>
        /// Ns总数
        /// </summary>
        public int NsTotal { get; set; }
        /// <summary>
        /// Ns比率
        /// </summary>
        public double NsRate
        {
            get
            {
                if (FilledTotal == 0)
                    return 0;
                return NsTotal * 1.0d / FilledTotal;
            }
        }
        /// <summary>
        /// U总数
        /// </summary>
        public int UTotal { get; set; }
        /// <summary>
        /// U比率
        /// </summary>
        public double URate
        {
            get
            {
                if (FilledTotal == 0)
                    return 0;
                return UTotal * 1.0d / FilledTotal;
            }
        }
        /// <summary>
        /// E总数
        /// </summary>
        public int ETotal { get; set; }
        /// <summary>
        /// E比率
        /// </summary>
        public double ERate
        {
            get
            {
                if (FilledTotal == 0)
                    return 0;
                return ETotal * 1.0d / FilledTotal;
            }
        }
        /// <summary>
        /// 未知总数
        /// </summary>
        public int AllUnknownTotal
        {
            get
            {
                // With NsEnabled, Ns counts as a valid result and stays out of this tally;
                // otherwise Ns is folded in with Nr, U and E. Case for case, this equals
                // InvalidTotal.
                if (NsEnabled)
                    return NrTotal + UTotal + ETotal;
                else
                    return NrTotal + NsTotal + UTotal + ETotal;
            }
        }
        /// <summary>
        /// 未知比率
        /// </summary>
        public double AllUnknownRate
        {
            get
            {
                if (FilledTotal == 0)
                    return 0;
                return AllUnknownTotal * 1.0 / FilledTotal;
            }
        }
        /// <summary>
        /// 参与药敏率统计的总数,包含RISE和NS
        /// </summary>
        public int ValidTotal
        {
            get
            {
                // Mirrors AllUnknownTotal: Ns moves to the valid side only when NsEnabled, so
                // ValidTotal plus InvalidTotal always equals R+I+S+Ns+Nr+U+E. For R2 I1 S5 Ns2 Nr1
                // U1 E0, enabled gives 10 valid and 2 invalid, disabled gives 8 and 4.
                if (NsEnabled)
                    return RTotal + ITotal + STotal + NsTotal;
                else
                    return RTotal + ITotal + STotal;
            }
        }
        /// <summary>
        /// 药敏率统计的有效比率
        /// </summary>
        public double ValidRate
        {
            get
            {
                // Returns 0 when either count is zero; otherwise it gives the valid share of
                // filled results, so 10 valid of 12 filled gives about 0.833.
                if (ValidTotal == 0 || FilledTotal == 0)
                    return 0;
                return ValidTotal * 1.0 / FilledTotal;
            }
        }

        /// <summary>
        /// 参与无效率统计的总数
        /// </summary>
        public int InvalidTotal
        {
            get
            {
                // Same sum as AllUnknownTotal, so InvalidRate always equals AllUnknownRate.
                if (NsEnabled)
                    return NrTotal + UTotal + ETotal;
                else
                    return NsTotal + NrTotal + UTotal + ETotal;
            }
        }
        /// <summary>
        /// 药敏率统计无效检出率
        /// </summary>
        public double InvalidRate
        {
            get
            {
                if (InvalidTotal == 0 || FilledTotal == 0)
                    return 0;
                return InvalidTotal * 1.0 / FilledTotal;
            }
        }
        /// <summary>
        /// 参与未知药敏率统计的总UE数
        /// </summary>
        public int UeTotal
        {
            get
            {
                // U plus E regardless of NsEnabled, so it is the part of InvalidTotal that
                // excludes Nr and, when NsEnabled is off, Ns.
                return (UTotal + ETotal);
            }
        }
        /// <summary>
        /// 未知药敏率统计UE总和
        /// </summary>
        public double UeRate
        {
            get
            {
                if (UeTotal == 0 || FilledTotal == 0)
                    return 0;
                return UeTotal * 1.0 / FilledTotal;
            }
        }
        /// <summary>
        /// 参与RISE的耐药率统计有效百分比-RValidRate(Rs+Ri+Rr)
        /// </summary>
        public double ValidRRate
        {
            get
            {
                if (ValidTotal == 0)
                    return 0;
                return RTotal * 1.0 / ValidTotal;
            }
        }
        /// <summary>
        /// 参与RISE的中介率统计有效百分比-IValidRate(Is+Ii+Ir)
        /// </summary>
        public double ValidIRate
        {
            get
            {
                if (ValidTotal == 0)
                    return 0;
                return ITotal * 1.0 / ValidTotal;
            }
        }
        /// <summary>
        /// 参与RISE的敏感率统计有效百分比-SValidRate(R+I+S)
        /// </summary>
        public double ValidSRate
        {
            get
            {
                if (ValidTotal == 0)
                    return 0;
                return STotal * 1.0 / ValidTotal;
            }
        }
        /// <summary>
        /// 排序
        /// </summary>
        public int Order { get; set; }
        /// <summary>
        /// 后端导出数据
        /// </summary>
        public string Export { get; set; }

        #endregion
    }

    /// <summary>
    /// 药敏统计选项
    /// </summary>
    public class DrStatOptions
    {
        /// <summary>
        /// 是否启用分组
        /// </summary>
        public bool IsGroup { get; set; }
        /// <summary>
        /// 特殊细菌
        /// </summary>
        public bool HasSpecialOrganism { get; set; }
        /// <summary>
        /// 特殊标本
        /// </summary>
        public bool HasSpecialSpecimen { get; set; }
    }

    /// <summary>
    /// 预测菌排名
    /// </summary>
    public class PredictOrganismRanking
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 总数
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// 占比
        /// </summary>
        public double ratio { get; set; }

        /// <summary>
        /// 占比百分比
        /// </summary>
        public string ratioStr => ratio.ToString("P");
    }

    /// <summary>
    /// 抗菌药物规则子项（用于药敏结果完整性校验）
    /// </summary>
    public class TsRuleItem
    {
        /// <summary>
        /// 子项编码
        /// </summary>
        public string ItemCode { get; set; }

        /// <summary>
        /// 子项名称
        /// </summary>
        public string ItemDescribe { get; set; }

        /// <summary>
        /// 规则包含的字段
        /// </summary>
        public string[] FieldList { get; set; }

        /// <summary>
        /// 规则包含的标本编码
        /// </summary>
        public HashSet<string> SpecimenCodeSet { get; set; }
    }

    /// <summary>
    /// 药敏结果完整性校验
    /// </summary>
    public class TsRuleInfo
    {
        /// <summary>
        /// 规则编码
        /// </summary>
        public string RuleCode { get; set; }
        /// <summary>
        /// 规则名称
        /// </summary>
        public string RuleName { get; set; }

        /// <summary>
        /// 规则说明
        /// </summary>
        public string RuleDescription { get; set; }

        /// <summary>
        /// 规则明细
        /// </summary>
        public IList<TsRuleItem> Items { get; set; } = new List<TsRuleItem>();
    }

    /// <summary>
    /// 药敏结果完整性校验结果
    /// </summary>
    public class TsRuleValidationResult
    {
        /// <summary>
        /// 规则对象
        /// </summary>
        public TsRuleInfo RuleInfo { get; set; }

        /// <summary>
        /// 是否通过
        /// </summary>
        public bool IsValid => InvalidDescriptions == null || InvalidDescriptions.Count == 0;

        /// <summary>
        /// 无效描述
        /// </summary>
        public List<string> InvalidDescriptions { get; set; } = new List<string>();
    }
}
