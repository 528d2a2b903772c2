/*
 * Gathers what was found while checking one data file: row and column tallies, deletion
 * breakdowns, pass and fix counts, file- and data-level logs, per-indicator detection statistics,
 * a step timeline and per-row analysis extensions. Six properties build an empty instance in their
 * getter on first read, so reading them never yields null, even after null was assigned. FileLog
 * and DataLog have no such default and must be set before GetCountByLogType is called. Rates and
 * totals are recomputed from the stored counts on every read, and row extensions are found or
 * created by row hash code through GetOrAutoCreateDataRowEx.
 */
using Elledex.Convention.Models;
using Elledex.Convention.Models.Log;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 文件校验报告
    /// </summary>
    public class FileAnalyzeReport
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public FileAnalyzeReport()
        {
            // Created eagerly, unlike the lazily built properties, because
            // GetOrAutoCreateDataRowEx indexes it directly; since the property is JsonIgnore, a
            // report restored from JSON still gets an empty dictionary from this parameterless
            // constructor.
            DataRowAnalyzeEx = new Dictionary<int, DataRowAnalyzeExtension>();
        }

        /// <summary>
        /// 文件编号
        /// </summary>
        public Guid? FileId { get; set; }

        /// <summary>
        /// 原始文件全名（完整的名号）
        /// 格式：
        /// </summary>
        public string FullFileName { get; set; }

        /// <summary>
        /// 原始文件名（Report.CARSS.20101261.xls）
        /// </summary>
        public string FileName => string.IsNullOrEmpty(FullFileName) ? null : System.IO.Path.GetFileName(FullFileName);

        /// <summary>
        /// 原始文件格式
        /// </summary>
        public DataFileFormat FileType { get; set; }

        /// <summary>
        /// 如果为核对时的报告，此条记录表示这次核对的WorkSpace编号
        /// 当此为空时，表示尚未进行WorkSpace制作
        /// 不为空时，表示按照此编号创建WorkSpace目录及WSTEMP目录
        /// </summary>
        public Guid? WorkSpaceCode { get; set; }

        /// <summary>
        /// WhoNet文件名
        /// 为空时按系统默认规则生成：系统默认生成规则为[机构名称]WHONET数据_[制作日期]
        /// </summary>
        public string WorkSpaceName { get; set; }

        /// <summary>
        /// WhoNet作者
        /// </summary>
        public string WorkSpaceAuthor { get; set; }

        /// <summary>
        /// WhoNet机构
        /// </summary>
        public string WorkSpaceOrgan { get; set; }

        /// <summary>
        /// 进行了高级核对
        /// </summary>
        public bool DeepAnalyze { get; set; }

        /// <summary>
        /// 使用了指南编号
        /// </summary>
        public string GuideLine { get; set; }

        /// <summary>
        /// 指南详情
        /// </summary>
        public string GuideLineDescribe { get; set; }

        /// <summary>
        /// 指示菌对应的检出率
        /// </summary>
        public IDictionary<long, SdrStatResult> SdrStatResultList
        {
            get
            {
                // Null-coalescing assignment keeps the first dictionary created, so entries added
                // through the getter land in the stored instance; assigning null through the
                // setter only makes the next read start a new empty dictionary.
                _SdrStatResultList = _SdrStatResultList ?? new Dictionary<long, SdrStatResult>();
                return _SdrStatResultList;
            }
            set
            {
                _SdrStatResultList = value;
            }
        }

        /// <summary>
        /// 在进行主要菌重复剔除时，采用的剔除策略
        /// </summary>
        public ExcludeRepetitiveOrganismOption? EroOption { get; set; }

        /// <summary>
        /// 错误日志总数信息（总录入错误数、不是总错误日志数）
        /// </summary>
        public IDictionary<long, ValidationClassModel> LogSummary
        {
            get
            {
                // Same lazy pattern as SdrStatResultList; SetLogSummary writes the same backing
                // field, so either path replaces what this getter returns.
                _LogSummary = _LogSummary ?? new Dictionary<long, ValidationClassModel>();
                return _LogSummary;
            }
            set
            {
                _LogSummary = value;
            }
        }

        /// <summary>
        /// 文件级别日志
        /// </summary>
        public WhoFileLogCollection FileLog { get; set; }

        /// <summary>
        /// 数据级别日志
        /// </summary>
        public WhoDataLogCollection DataLog { get; set; }

        /// <summary>
        /// 原始文件数据概要
        /// </summary>
        public WhoDataSummary DataSummary
        {
            get
            {
                // Built on first read so members of the summary can be set through this property
                // without a null check.
                if (_DataSummary == null)
                {
                    _DataSummary = new WhoDataSummary();
                }

                return _DataSummary;
            }
            set
            {
                _DataSummary = value;
            }
        }

        /// <summary>
        /// 时间线：记录了全部步骤预计所消耗的时间
        /// </summary>
        public IList<TimeLineItem> TimeLine
        {
            get
            {
                if (_TimeLine == null)
                {
                    // Lazily created list; items appended through the getter persist because the
                    // same stored instance is returned each time.
                    _TimeLine = new List<TimeLineItem>();
                }
                return _TimeLine;
            }
            set
            {
                _TimeLine = value;
            }
        }

        #region 之前的场景不能展示filelog和datalog

        /// <summary>
        /// 文件错误总数
        /// </summary>
        public int GetCountByLogType(WhoLogType aLogType)
        {
            // Both log collections must already be assigned, as neither has a lazy default; the
            // result adds the file-level and data-level counts for the same log type.
            int lTotalCount = FileLog.GetCountByLogType(aLogType) + DataLog.GetCountByLogType(aLogType);       //允许整型溢出
            return lTotalCount;
        }
        #endregion

        #region 原始文件数据总概要

        /// <summary>
        /// 原始文件总行数
        /// </summary>
        [Display(Name = "原始文件总行数")]
        public int OriginalRowCount { get; set; }

        /// <summary>
        /// 删除行概要：记录了原始数据中被删除数据的统计情况
        /// </summary>
        public IDictionary<DeleteRowType, long> DeleteRowSummary
        {
            get
            {
                if (_DeleteRowSummary == null)
                {
                    // On first read all four deletion categories are seeded at zero, so each has
                    // an entry and DeleteRowCount is 0 before anything is deleted. Example: Empty
                    // 3 and Qc 2 give DeleteRowCount 5, and with OriginalRowCount 100
                    // SurplusOriginalRowCount is 95 and RowAdoptionRate 0.95. A dictionary
                    // assigned through the setter is used as given, without this seeding.
                    _DeleteRowSummary = new Dictionary<DeleteRowType, long>();
                    _DeleteRowSummary.Add(DeleteRowType.Empty, 0);
                    _DeleteRowSummary.Add(DeleteRowType.NoTestResult, 0);
                    _DeleteRowSummary.Add(DeleteRowType.Qc, 0);
                    _DeleteRowSummary.Add(DeleteRowType.NotSupportOrgType, 0);
                }
                return _DeleteRowSummary;
            }
            set
            {
                _DeleteRowSummary = value;
            }
        }

        /// <summary>
        /// 删除行的总数
        /// </summary>
        [Display(Name = "校验记录总数")]
        public long DeleteRowCount => DeleteRowSummary.Sum(x => x.Value);

        /// <summary>
        /// WHONET有效数据中，非重复主要菌标记的个数
        /// </summary>
        public int EroRowCount { get; set; }

        /// <summary>
        /// WHONET有效数据中，非重复主要菌标记的占比
        /// </summary>
        public double EroRowRate => EroRowCount * 1.0 / SurplusOriginalRowCount;

        /// <summary>
        /// WHONET有效数据中，非重复主要菌标记的占比
        /// </summary>
        public string EroRowRateString => EroRowRate.ToString("P");

        /// <summary>
        /// 剩余原始记录总个数
        /// </summary>
        [Display(Name = "剩余原始记录总数")]
        public long SurplusOriginalRowCount => OriginalRowCount - DeleteRowCount;

        /// <summary>
        /// 标记为无效的行
        /// 不计算空行和无检测结果的行
        /// </summary>
        public double RowAdoptionRate =>
            SurplusOriginalRowCount * 1.0 / OriginalRowCount;

        /// <summary>
        /// 标记为无效的行
        /// 不计算空行和无检测结果的行
        /// </summary>
        public string RowAdoptionRateString => RowAdoptionRate.ToString("P");

        /// <summary>
        /// 有效数据的总行数（除去被删除的行数）
        /// </summary>
        [Display(Name = "校验记录总数")]
        public long ValidRowCount => SurplusOriginalRowCount;

        /// <summary>
        /// 校验通过数据的行数
        /// </summary>
        [Display(Name = "标记为校验通过记录总数")]
        public int PassedRowCount { get; set; }

        /// <summary>
        /// 校验未通过的行数
        /// </summary>
        [Display(Name = "未校验通过记录总数")]
        public int NotPassRowCount { get; set; }

        /// <summary>
        /// 校验通过率
        /// </summary>
        public double RowPassRatio
        {
            get
            {
                // Returns 0 instead of dividing when either count is zero, so the rate is never
                // NaN from 0/0 or infinite from a zero ValidRowCount.
                if (PassedRowCount == 0 || ValidRowCount == 0)
                {
                    return 0;
                }
                // ValidRowCount is OriginalRowCount minus all deleted rows; for example, 90 passed
                // of 95 valid rows gives about 0.947, which RowPassRatioString shows as a
                // percentage.
                return PassedRowCount * 1.0 / ValidRowCount;
            }
        }
        /// <summary>
        /// 校验通过率字符串
        /// </summary>
        public string RowPassRatioString => RowPassRatio.ToString("P");
        /// <summary>
        /// 原始文件总列数
        /// </summary>
        [Display(Name = "原始文件总列数")]
        public int OriginalColCount { get; set; }

        /// <summary>
        /// 删除列的信息
        /// key：原始列名
        /// value：类别（原因）
        /// </summary>
        public IDictionary<string, string> DeleteColSummary
        {
            get
            {
                if (_DeleteColSummary == null)
                {
                    // Lazily created; each key is one deleted column, so DeleteColCount is the
                    // entry count and a column name recorded twice counts once. Example:
                    // OriginalColCount 40 with 4 entries gives SurplusOriginalColCount 36 and
                    // ColAdoptionRate 0.9.
                    _DeleteColSummary = new Dictionary<string, string>();
                }
                return _DeleteColSummary;
            }
            set
            {
                _DeleteColSummary = value;
            }
        }

        /// <summary>
        /// 删除的总列数
        /// </summary>
        [Display(Name = "删除的总列数")]
        public int DeleteColCount => DeleteColSummary.Count();

        /// <summary>
        /// 剩余列数
        /// </summary>
        public int SurplusOriginalColCount =>
            OriginalColCount - DeleteColCount;

        /// <summary>
        /// 剩余列数
        /// </summary>
        public double ColAdoptionRate =>
            SurplusOriginalColCount * 1.0 / OriginalColCount;

        /// <summary>
        /// 字符串表示的剩余列数
        /// </summary>
        public string ColAdoptionRateString => ColAdoptionRate.ToString("P");

        /// <summary>
        /// 过滤处理后，有效列数
        /// </summary>
        [Display(Name = "过滤处理后总列数")]
        public int ValidColCount { get; set; }

        /// <summary>
        /// 当前文件报告是否可用于制作WhoNet文件
        /// 当校验通过的行大于0时，可用于制作文件
        /// </summary>
        public bool IsValid =>
            PassedRowCount > 0 || (ValidRowCount > 0 && NotPassRowCount == 0);

        /// <summary>
        /// 已纠正条目数
        /// </summary>
        public int FixedItemCount { get; set; }

        /// <summary>
        /// 未纠正条目数
        /// </summary>
        public int NotFixedItemCount { get; set; }

        /// <summary>
        /// 未纠正疾病抗性条目数
        /// </summary>
        public int NotFixedDrItemCount { get; set; }
        /// <summary>
        /// 未纠正格式条目数
        /// </summary>
        public int NotFixedFormatItemCount => NotFixedItemCount - NotFixedDrItemCount;

        /// <summary>
        /// 总数据项数
        /// </summary>
        public int ItemCount => FixedItemCount + NotFixedItemCount;

        #endregion

        #region 行内部的分析扩展信息

        /// <summary>
        /// 行的HASHCODE与行剖析结果的字典
        /// </summary>
        [JsonIgnore()]
        public IDictionary<int, DataRowAnalyzeExtension> DataRowAnalyzeEx { get; set; }

        /// <summary>
        /// 获取指定HASHCODE的行剖析结果
        /// 自动创建
        /// </summary>
        public DataRowAnalyzeExtension GetOrAutoCreateDataRowEx(int rowHashCode)
        {
            // When the hash is already present, the stored extension is returned, so repeated
            // calls for one row share an instance and rows with equal hash codes share one entry.
            if (DataRowAnalyzeEx.ContainsKey(rowHashCode))
            {
                return DataRowAnalyzeEx[rowHashCode];
            }
            else
            {
                // The new extension carries the hash so it can be matched back to its row, and it
                // is stored before returning so the next call for that hash finds it.
                DataRowAnalyzeExtension lModel =
                    new DataRowAnalyzeExtension { RowHashCode = rowHashCode };
                DataRowAnalyzeEx[rowHashCode] = lModel;
                return lModel;
            }
        }

        /// <summary>
        /// 空行总数量
        /// </summary>
        public int EmptyRowCount { get; set; }

        /// <summary>
        /// 无结果行总数量
        /// </summary>
        public int NoTestResultRowCount { get; set; }

        #endregion

        //日志汇总信息
        private IDictionary<long, ValidationClassModel> _LogSummary;
        /// <summary>
        /// Backing fields for the lazy properties above; a null here means the getter builds a
        /// fresh default on its next read.
        /// </summary>
        private IDictionary<string, string> _DeleteColSummary;
        private IList<TimeLineItem> _TimeLine;

        /// <summary>
        /// 原始文件数据概要
        /// </summary>
        private WhoDataSummary _DataSummary;

        /// <summary>
        /// 删除行概要：记录了原始数据中被删除数据的统计情况
        /// </summary>
        private IDictionary<DeleteRowType, long> _DeleteRowSummary;        


        #region 菌来源

		/// <summary>
		/// 对每一个指示菌的同类菌检出率进行计算
		/// 记录当前指示菌检出率
		/// </summary>
		private IDictionary<long, SdrStatResult> _SdrStatResultList;

        /// <summary>
        /// 设置错误日志汇总信息
        /// </summary>
        public void SetLogSummary(IDictionary<long, ValidationClassModel> aLogSummary)
        {
            // Writes the backing field directly, with the same effect as the LogSummary setter;
            // passing null makes the next LogSummary read return a new empty dictionary.
            _LogSummary = aLogSummary;
        }

        #endregion

    }

}
