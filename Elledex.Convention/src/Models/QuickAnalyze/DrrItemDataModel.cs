/*
 * Holds plain models for a quick analysis. DrrItemDataModel takes counts set by other code and
 * derives every ratio and percent string from them on each read, with a zero denominator giving 0.
 * DrrTemplateModel maps keys to DrrTemplateItemModel entries, and gathers each entry's enabled
 * disk, MIC and Etest column names into one column list. SdrrDataModel derives result counts and
 * nullable ratios, SdrRuleModel answers column and drug membership, and SummaryOverviewModel
 * derives the share removed by repeat exclusion.
 */
using Elledex.Convention.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Elledex.Convention.Models.QuickAnalyze
{
    /// <summary>
    /// Only the counts are stored; every ratio returns 0 rather than null when its denominator is
    /// 0, unlike the nullable ratios of SdrrDataModel.
    /// </summary>
    public class DrrItemDataModel
    {
        public string Code { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Reads the values of UsedBreakPoints afresh on each enumeration, so breakpoints added
        /// later still appear.
        /// </summary>
        public IEnumerable<BreakPointModel> UsedBreakPointList { get { return UsedBreakPoints.Select(w => w.Value); } }

        /// <summary>
        /// Text forms come from BreakPointModel.ToString and ToShortString, one string per
        /// breakpoint.
        /// </summary>
        public IEnumerable<string> UsedBreakPointListComment { get { return UsedBreakPointList.Select(w => w.ToString()); } }

        public IEnumerable<string> UsedBreakPointListShortComment { get { return UsedBreakPointList.Select(w => w.ToShortString()); } }

        public int Total { get; set; }

        public int FilledTotal { get; set; }

        /// <summary>
        /// Share of Total that has a value, e.g. 80 of 100 gives 0.8.
        /// </summary>
        public double FilledRatio { get { return Total == 0 ? 0d : FilledTotal * 1d / Total; } }

        /// <summary>
        /// The "P" format multiplies by 100 and uses the current culture's percent pattern, e.g.
        /// 0.8 gives "80.00%" under an English culture.
        /// </summary>
        public string FilledRatioStr { get { return FilledRatio.ToString("P"); } }

        public int FilledResultTotal { get; set; }

        public int RTotal { get; set; }

        public double RRatio { get { return FilledTotal == 0 ? 0d : RTotal * 1d / FilledTotal; } }

        public string RRatioStr { get { return RRatio.ToString("P"); } }

        public int ITotal { get; set; }

        public string IRatioStr { get { return IRatio.ToString("P"); } }

        public double IRatio { get { return FilledTotal == 0 ? 0d : ITotal * 1d / FilledTotal; } }

        public int STotal { get; set; }

        public double SRatio { get { return FilledTotal == 0 ? 0d : STotal * 1d / FilledTotal; } }

        public string SRatioStr { get { return SRatio.ToString("P"); } }

        public int ValidTotal { get { return RTotal + ITotal + STotal; } }

        public double ValidRRatio { get { return ValidTotal == 0 ? 0d : RTotal * 1d / ValidTotal; } }

        public string ValidRRatioStr { get { return ValidRRatio.ToString("P"); } }

        public double ValidSRatio { get { return ValidTotal == 0 ? 0d : STotal * 1d / ValidTotal; } }

        public string ValidSRatioStr { get { return ValidSRatio.ToString("P"); } }

        public double ValidIRatio { get { return ValidTotal == 0 ? 0d : ITotal * 1d / ValidTotal; } }

        public string ValidIRatioStr { get { return ValidIRatio.ToString("P"); } }

        public int SUnknownNRTotal { get; set; }

        public double SUnknownNRRatio { get { return FilledTotal == 0 ? 0d : SUnknownNRTotal * 1d / FilledTotal; } }

        public string SUnknownNRRatioStr { get { return SUnknownNRRatio.ToString("P"); } }

        public int SUnknownTotal { get; set; }

        public double SUnknownRatio { get { return FilledTotal == 0 ? 0d : SUnknownTotal * 1d / FilledTotal; } }

        public string SUnknownRatioStr { get { return SUnknownRatio.ToString("P"); } }

        public int RUnknownNSTotal { get; set; }

        public double RUnknownNSRatio { get { return FilledTotal == 0 ? 0d : RUnknownNSTotal * 1d / FilledTotal; } }

        public string RUnknownNSRatioStr { get { return RUnknownNSRatio.ToString("P"); } }

        public int RUnknownTotal { get; set; }

        public double RUnknownRatio { get { return FilledTotal == 0 ? 0d : RUnknownTotal * 1d / FilledTotal; } }

        public string RUnknownRatioStr { get { return RUnknownRatio.ToString("P"); } }

        public int UnknownTotal { get; set; }

        public double UnknownRatio { get { return FilledTotal == 0 ? 0d : UnknownTotal * 1d / FilledTotal; } }

        public string UnknownRatioStr { get { return UnknownRatio.ToString("P"); } }

        public int ErrorTotal { get; set; }

        public double ErrorRatio { get { return FilledTotal == 0 ? 0d : ErrorTotal * 1d / FilledTotal; } }

        public string ErrorRatioStr { get { return ErrorRatio.ToString("P"); } }

        public int InvalidTotal { get { return FilledTotal - ValidTotal; } }

        public double InvalidRatio { get { return FilledTotal == 0 ? 0d : InvalidTotal * 1d / FilledTotal; } }

        public string InvalidRatioStr { get { return InvalidRatio.ToString("P"); } }

        /// <summary>
        /// Sums the five unknown counts; ErrorTotal stays apart and is added only in
        /// AllUnknownAndErrorTotal.
        /// </summary>
        public int AllUnknownTotal { get { return SUnknownTotal + SUnknownNRTotal + RUnknownTotal + RUnknownNSTotal + UnknownTotal; } }

        public double AllUnknownRatio { get { return FilledTotal == 0 ? 0d : AllUnknownTotal * 1d / FilledTotal; } }

        public string AllUnknownRatioStr { get { return AllUnknownRatio.ToString("P"); } }

        public int AllUnknownAndErrorTotal { get { return AllUnknownTotal + ErrorTotal; } }

        public double AllUnknownAndErrorRatio { get { return FilledTotal == 0 ? 0d : AllUnknownAndErrorTotal * 1d / FilledTotal; } }

        public string AllUnknownAndErrorRatioStr { get { return AllUnknownAndErrorRatio.ToString("P"); } }

        public int DisplayOrder { get; set; }

        /// <summary>
        /// Left out of JSON, where the list properties above stand in for it; starts as an empty
        /// dictionary.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public IDictionary<string, BreakPointModel> UsedBreakPoints { get; set; } = new Dictionary<string, BreakPointModel>();
    }

    /// <summary>
    /// Flat export row whose counts and ratio strings are set by callers; it derives nothing
    /// itself.
    /// </summary>
    public class DrrItemExportDataModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public int Total { get; set; }
        public int RTotal { get; set; }
        public string RRatioStr { get; set; }
        public int ITotal { get; set; }
        public string IRatioStr { get; set; }
        public int STotal { get; set; }
        public string SRatioStr { get; set; }
        public int UTotal { get; set; }
        public string URatioStr { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// One template entry with up to three result columns, each enabled by its own flag.
    /// </summary>
    public class DrrTemplateItemModel
    {
        public string DrugCode { get; set; }

        public string EnName { get; set; }

        public string CnName { get; set; }

        //是否启用k-B法
        public bool HasDisk { get; set; }

        //k-B法列名称
        public string DiskColumnName { get; set; }

        //是否启用MIC法
        public bool HasMic { get; set; }

        //Mic法列名称
        public string MicColumnName { get; set; }

        //是否启用ETest法
        public bool HasEtest { get; set; }

        //ETest法列名称
        public string EtestColumnName { get; set; }

        public int DisplayOrder { get; set; }

        /// <summary>
        /// True when at least one of the three column kinds is enabled.
        /// </summary>
        public bool HasColumn { get { return HasDisk || HasMic || HasEtest; } }

        public IEnumerable<string> ColumnNames
        {
            get
            {
                // Builds a new list on each read in the order Etest, MIC, disk; with only HasMic
                // and HasDisk set it yields MicColumnName and then DiskColumnName. A name is added
                // whenever its flag is set, even if that name is empty or null.
                List<string> names = new List<string>();

                if (HasEtest)
                    names.Add(EtestColumnName);

                if (HasMic)
                    names.Add(MicColumnName);

                if (HasDisk)
                    names.Add(DiskColumnName);

                return names;
            }
        }
    }

    public class DrrTemplateModel
    {
        public int TmplId { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Comment { get; set; }

        public string Organisms { get; set; }

        public string ExcludedOrganisms { get; set; }

        public string SpecTypes { get; set; }

        public string ExcludedSpecTypes { get; set; }

        //计算优先级
        public int CalculatePriority { get; set; }

        public int RisDisplayOrder { get; set; }

        //不计算无法判读（nd）的标本
        public string ExcludeUnknown { get; set; }

        /// <summary>
        /// 数字越大越靠后
        /// </summary>
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Y;N
        /// </summary>
        public string IsDefault { get; set; }

        /// <summary>
        /// 是否可共享 Y;N
        /// </summary>
        public string Shared { get; set; }

        public DateTime? SharedOn { get; set; }

        /// <summary>
        /// 自定义SQL
        /// </summary>
        public string Sql { get; set; }

        /// <summary>
        /// 是否禁用 Y;N
        /// </summary>
        public string Disabled { get; set; }

        public DateTime? DisabledOn { get; set; }

        public IEnumerable<string> ColumnNames
        {
            get
            {
                // Null only when Items was set to null; an empty template gives an empty list.
                if (Items == null)
                    return null;

                List<string> names = new List<string>();
                // Concatenates each entry's columns in dictionary enumeration order without
                // removing duplicates, so a column shared by two entries is listed twice.
                foreach (var x in Items)
                    names.AddRange(x.Value.ColumnNames);
                return names;
            }
        }

        public IEnumerable<string> GetDrugCodes()
        {
            if (Items == null)
                return null;

            // Evaluated lazily, so keys added to this dictionary before the result is enumerated
            // are included.
            return Items.Select(w => w.Key);
        }

        /// <summary>
        /// Its keys are what GetDrugCodes returns; starts empty.
        /// </summary>
        public IDictionary<string, DrrTemplateItemModel> Items { get; set; } = new Dictionary<string, DrrTemplateItemModel>();
    }

    /// <summary>
    /// Serialized under the lower-case JSON names in the attributes; the defaults are scale 2.5,
    /// width 1000 and constr "Chart".
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class PhantomjsOptions
    {
        [Newtonsoft.Json.JsonProperty("infile")]
        public string Infile { get; set; }

        [Newtonsoft.Json.JsonProperty("outfile")]
        public string Outfile { get; set; }

        /// <summary>
        /// 缩放
        /// </summary>
        [Newtonsoft.Json.JsonProperty("scale")]
        public double Scale { get; set; } = 2.5d;

        /// <summary>
        /// 宽度
        /// </summary>
        [Newtonsoft.Json.JsonProperty("width")]
        public int Width { get; set; } = 1000;

        [Newtonsoft.Json.JsonProperty("constr")]
        public string Constr { get; set; } = "Chart";
    }

    public class SdrrDataModel
    {
        /// <summary>
        /// Left out of JSON; DisplayCode is the code that gets serialized.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Code { get; set; }

        public string DisplayCode { get; set; }

        public string DisplayName { get; set; }

        public string ComputeType { get; set; }

        public string Comment { get; set; }

        //结果总数
        public int OrganismNumber { get; set; }

        //#NC1
        public int HasResultNumber { get; set; }

        /// <summary>
        /// #NC3
        /// 无结果
        /// </summary>
        public int NoResultNumber { get { return OrganismNumber - HasResultNumber; } }

        /// <summary>
        /// #NC2
        /// </summary>
        public double? HasResultRatio
        {
            get
            {
                // Null rather than 0 when there are no organisms, so HasResultRatioStr shows an
                // empty string; 45 with results out of 60 gives 0.75.
                if (OrganismNumber == 0)
                    return null;

                return HasResultNumber * 1d / OrganismNumber;
            }
        }

        public string HasResultRatioStr
        {
            get
            {
                if (HasResultRatio == null)
                    return "";

                return HasResultRatio.Value.ToString("P");
            }
        }

        //(按规则计算后的)结果总数
        public int ExpectedResultNumber { get; set; }

        public double? ExpectedResultRatio
        {
            get
            {
                // Measured against HasResultNumber, not OrganismNumber: 30 expected out of 45 with
                // results gives about 0.667, and the ratio is null when none had results.
                if (HasResultNumber == 0)
                    return null;

                return ExpectedResultNumber * 1d / HasResultNumber;
            }
        }

        public string ExpectedResultRatioStr
        {
            get
            {
                if (ExpectedResultRatio == null)
                    return "";

                return ExpectedResultRatio.Value.ToString("P");
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public IDictionary<string, BreakPointModel> BreakPoints { get; set; }

        public IEnumerable<BreakPointModel> BreakPointList
        {
            get
            {
                // BreakPoints has no initializer, so it must be assigned before this list is read.
                return this.BreakPoints.Values;
            }
        }

        public double? NationAvg { get; set; }

        public double? ProvinceAvg { get; set; }

        /// <summary>
        /// Left out of JSON along with BreakPoints; only the derived values and the list are
        /// serialized.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public DataTable DataSource { get; set; }
    }

    public class SdrRuleModel
    {
        public int Id { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// 用于SQL模板构建的(病原菌) Tag_To_Organism
        /// </summary>
        public int SdrrOrganismId { get; set; }

        public string EnAbbr { get; set; }

        public string CnFullName { get; set; }

        public string DisplayName { get; set; }

        public string RuleName { get; set; }

        public string Comment { get; set; }

        public int DisplayOrder { get; set; }

        public string RuleType { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public IList<string> Columns { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public IList<string> Drugs { get; set; }

        public string SpecTypes { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public IList<string> ExcludedSpecTypes { get; set; }

        public bool IsSingleOrganism { get; set; }

        public bool ContainsColumn(string aColumnNamne)
        {
            // A null list matches no column; otherwise the check relies on the list's Contains,
            // which for a List<string> is an exact, case-sensitive match.
            if (this.Columns == null)
                return false;

            return this.Columns.Contains(aColumnNamne);
        }

        public bool ContainsDrug(string aDrugCode)
        {
            // Same null rule as ContainsColumn, applied to drug codes.
            if (this.Drugs == null)
                return false;

            return this.Drugs.Contains(aDrugCode);
        }
    }

    public class SummaryOverviewModel
    {
        public string EroOptionName { get; set; }

        public string GuidelineName { get; set; }

        public string[] Labortories { get; set; }

        public DateTime? StartSpecDate { get; set; }

        public DateTime? EndSpecDate { get; set; }

        public int OrganismTotal { get; set; }

        public int ExcludeRepetitionAfterOrgannismTotal { get; set; }

        /// <summary>
        /// One minus the remaining count over the total, e.g. 1000 before and 850 after gives 0.15;
        /// 0 when OrganismTotal is 0.
        /// </summary>
        public double RepetitionRatio { get { return OrganismTotal == 0 ? 0d : 1d - (ExcludeRepetitionAfterOrgannismTotal * 1d / OrganismTotal); } }
    }
}
