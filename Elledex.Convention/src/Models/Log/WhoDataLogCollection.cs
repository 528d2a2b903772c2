/*
 * Extends the cell message collection so that each message is recorded twice. It goes once into
 * the overall groups and once into the log of its column. Column logs live in ColumnLog, keyed by
 * column name.
 */
using Elledex.Convention.Services.DataProvider;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Elledex.Convention.Models.Log
{
    public class WhoDataLogCollection : WhoCellLogCollection
    {
        private Dictionary<string, WhoColumnLog> _ColumnLog;

        public WhoDataLogCollection(IValidationMessageProvider aInfoProvider) : base(aInfoProvider)
        {

        }

        /// <summary>
        /// Created empty on first access; callers must add an entry for a column before Add is used
        /// with it.
        /// </summary>
        [JsonProperty]
        public Dictionary<string, WhoColumnLog> ColumnLog { get { _ColumnLog = _ColumnLog ?? new Dictionary<string, WhoColumnLog>(); return _ColumnLog; } set { _ColumnLog = value; } }

        /// <summary>
        /// 添加验证并记录日志
        /// </summary>
        /// <param name="aRowNumber">行号</param>
        /// <param name="aColumnName">列名</param>
        /// <param name="aMessageCode">因为某行的某列而出的消息的代码</param>
        public override void Add(int aRowNumber, string aColumnName, WhoLogType aLogType, string aColumnDisplayName, object aOriginalValue, object aFixedValue, string aMessageCode, params object[] aMessageParams)
        {
            base.Add(aRowNumber, aColumnName, aLogType, aColumnDisplayName, aOriginalValue, aFixedValue, aMessageCode, aMessageParams);

            // The indexer throws KeyNotFoundException for an unknown column, after the overall log
            // has already recorded the message.
            var colLogInfo = ColumnLog[aColumnName];
            // Built on demand with the same provider, so column messages carry the same text as
            // the overall ones.
            if (colLogInfo.Logs == null)
                colLogInfo.Logs = new WhoCellLogCollection(this._validationMessageProvider);
            colLogInfo.Logs.Add(aRowNumber, aColumnName, aLogType, aColumnDisplayName, aOriginalValue, aFixedValue, aMessageCode, aMessageParams);
        }
    }
}
