/*
 * Holds the validation statistics of one column. Other code sets the counts, and the ratio
 * properties are recomputed from them on each read. Passed compares PassRatio with RequiredRatio,
 * which is given as a percentage. The per-cell messages and the list of value corrections hang off
 * the column, and both are created on demand.
 */
using Elledex.Convention.Services.DataProvider;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Elledex.Convention.Models.Log
{
    public class WhoColumnLog
    {
        /// <summary>
        /// Backing field for ValueCorrectLogs, created on first read.
        /// </summary>
        private IList<CellValueCorrect> _ValueCorrectLogs;

        /// <summary>
        /// 列名
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// 显示名
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 列类型
        /// </summary>
        public string ColumnType { get; set; }

        /// <summary>
        /// 是否必填
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// 已验证的数量(当前列的并且未被过滤掉的总行数)
        /// </summary>
        public int ValidatedCount { get; set; }

        /// <summary>
        /// 进入本程序的数据源中有值的记录
        /// </summary>
        public int InRecordCount { get; set; }

        /// <summary>
        /// 进入本程序的数据源中有值的详细信息
        /// </summary>
        public int InFillOutCount { get; set; }

        /// <summary>
        /// 来自whonet的源头即出数据源文件中有值的记录(导出为whonet格式时才有)
        /// </summary>
        public int OutRecordCount { get; set; }

        /// <summary>
        /// 来自whonet的源头即出数据源文件中有值的详细信息(导出为whonet格式时才有)
        /// </summary>
        public int OutFillOutCount { get; set; }

        /// <summary>
        /// 进入、流出个别规则丢失(INDETEMINATE、UNKNOWN、-、(NO DATA)、空值、带操作标记的空值  都属于丢失)
        /// </summary>
        public int InOutUnknownRecordCount { get; set; }

        /// <summary>
        /// 进入、流出个别规则丢失的详细信息
        /// </summary>
        public int InOutUnknownFillOutCount { get; set; }

        /// <summary>
        /// 未通过数
        /// </summary>
        public int NotPassCount { get; set; }

        /// <summary>
        /// 填充度(填充的数量)
        /// </summary>
        public int FillOutCount { get; set; }

        /// <summary>
        /// 记录总数
        /// </summary>
        public int RecordCount { get; set; }

        /// <summary>
        /// 填充度
        /// </summary>
        [JsonIgnore]
        public float? FilloutRatio
        {
            get
            {
                // Null when nothing is filled, so an empty column shows no ratio instead of 0;
                // FillOutCount 30 over RecordCount 40 gives 0.75.
                if (FillOutCount == 0) return null;
                return (float)(FillOutCount * 1d / RecordCount);
            }
        }

        /// <summary>
        /// 正常比率
        /// </summary>
        [JsonIgnore]
        public float? PassRatio
        {
            get
            {
                // Null when nothing was validated, which Passed treats as a pass.
                if (ValidatedCount == 0)
                    return null;
                // With 200 validated and 10 not passed: 1 - 10/200 = 0.95.
                return (float)(1d - NotPassCount * 1d / ValidatedCount);
            }
        }

        /// <summary>
        /// 是否通过
        /// </summary>
        [JsonIgnore]
        public bool Passed
        {
            get
            {
                // A column with no validated rows always passes, whatever RequiredRatio is.
                if (PassRatio == null) return true;
                // RequiredRatio is a percentage: 90 means PassRatio must reach 0.9, so 0.95 passes
                // and 0.85 fails.
                return PassRatio.GetValueOrDefault() >= (this.RequiredRatio / 100f);
            }
        }

        /// <summary>
        /// 必填所输入至少多少百分比才为通过
        /// </summary>
        public float RequiredRatio { get; set; }

        /// <summary>
        /// 被修正的值的数量
        /// </summary>
        public int CorrectValueCount { get; set; }

        /// <summary>
        /// 被删除的值的数量
        /// </summary>
        public int DeleteValueCount { get; set; }

        /// <summary>
        /// Per-column cell messages; WhoDataLogCollection.Add creates this when the first message
        /// for the column arrives.
        /// </summary>
        public WhoCellLogCollection Logs { get; set; }

        /// <summary>
        /// Left out of JSON; the getter never returns null, because it creates an empty list on
        /// first read.
        /// </summary>
        [JsonIgnore]
        public IList<CellValueCorrect> ValueCorrectLogs { get { _ValueCorrectLogs = _ValueCorrectLogs ?? new List<CellValueCorrect>(); return _ValueCorrectLogs; } set { _ValueCorrectLogs = value; } }
    }
}
