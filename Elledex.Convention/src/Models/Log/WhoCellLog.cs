/*
 * Groups cell-level validation messages by log type and message code, each group holding one entry
 * per occurrence. Add builds the key, creates the group the first time that key appears, and then
 * appends the row, column, original and fixed values with the message parameters. The message text
 * comes from the provider only when the group is created. Later calls with the same type and code
 * reuse it. GetCountByLogType counts occurrences across matching groups rather than counting
 * groups.
 */
using Elledex.Convention.Services.DataProvider;
using System.Collections.Generic;
using System.Linq;

namespace Elledex.Convention.Models.Log
{
    public class WhoCellLog : BaseWhoLog
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        public WhoLogType LogType { get; set; }

        /// <summary>
        /// One entry per Add call for this group; the collection creates it empty with the group,
        /// so it is never null for groups built by Add.
        /// </summary>
        public List<WhoCellLogData> LogData { get; set; }
    }

    public class WhoCellLogCollection : Dictionary<string, WhoCellLog>
    {
        /// <summary>
        /// Kept protected so WhoDataLogCollection can hand the same provider to its per-column
        /// collections.
        /// </summary>
        protected IValidationMessageProvider _validationMessageProvider;

        public WhoCellLogCollection(IValidationMessageProvider aValidationMessageProvider) : base()
        {
            this._validationMessageProvider = aValidationMessageProvider;
        }

        /// <summary>
        /// 添加验证并记录日志
        /// </summary>
        /// <param name="aRowNumber">行号</param>
        /// <param name="aColumnName">列名</param>
        /// <param name="aMessageCode">因为某行的某列而出的消息的代码</param>
        public virtual void Add(int aRowNumber, string aColumnName, WhoLogType aLogType, string aColumnDisplayName, object aOriginalValue, object aFixedValue, string aMessageCode, params object[] aMessageParams)
        {
            // Info, Warning and Error become a one-letter prefix, e.g. Error with code "101" gives
            // key "e101"; the same code under another type lands in a separate group.
            string key = BuildKey(aLogType, aMessageCode);

            WhoCellLog log = null;

            if (!TryGetValue(key, out log))
            {
                // Called once per new key; every later occurrence reuses the Message and
                // GeneralMessage stored here.
                var msgInfo = _validationMessageProvider.GetMessageByCode(aMessageCode);

                log = new WhoCellLog()
                {
                    LogType = aLogType,
                    Code = aMessageCode,
                    Message = msgInfo.Message,
                    GeneralMessage = msgInfo.GeneralMessage,
                    LogData = new List<WhoCellLogData>()
                };

                // Uses the same prefixes as BuildKey, so for the three main types Code ends up
                // equal to the dictionary key.
                switch (aLogType)
                {
                    case WhoLogType.Error:
                        log.Code = "e" + aMessageCode;
                        break;
                    case WhoLogType.Warning:
                        log.Code = "w" + aMessageCode;
                        break;
                    case WhoLogType.Info:
                        log.Code = "i" + aMessageCode;
                        break;
                    default:
                        log.Code = aMessageCode;
                        break;
                }

                // Resolves to the dictionary's Add(key, value), not to this class's Add overload.
                this.Add(key, log);
            }

            // Runs for new and existing groups alike, so the first occurrence is recorded too.
            log.LogData.Add(new WhoCellLogData() { RowNumber = aRowNumber, ColumnName = aColumnName, ColumnDisplayName = aColumnDisplayName, OriginalValue = aOriginalValue, FixedValue = aFixedValue, MessageParams = aMessageParams });
        }

        public int GetCountByLogType(WhoLogType aLogType)
        {
            // Sums LogData sizes over groups whose type has no bits outside aLogType, so passing a
            // combined value counts several types at once.
            return this.Where(w => (w.Value.LogType & aLogType) == w.Value.LogType).Sum(w => w.Value.LogData.Count);
        }

        protected virtual string BuildKey(WhoLogType aLogType, string aMessageCode)
        {
            switch (aLogType)
            {
                case WhoLogType.Info:
                    return "i" + aMessageCode;
                case WhoLogType.Warning:
                    return "w" + aMessageCode;
                case WhoLogType.Error:
                    return "e" + aMessageCode;
            }

            // Any other type falls back to code plus the numeric type, e.g. "101_8" for a type
            // whose value is 8.
            return aMessageCode + "_" + ((int)aLogType).ToString();
        }
    }

    /// <summary>
    /// 因为某行的某列而出的一条消息
    /// </summary>
    public class WhoCellLogData
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int RowNumber { get; set; }

        public string ColumnName { get; set; }

        public string ColumnDisplayName { get; set; }

        /// <summary>
        /// 用于填充消息占位符的参数
        /// </summary>
        public object[] MessageParams { get; set; }

        /// <summary>
        /// 源值
        /// </summary>
        public object OriginalValue { get; set; }

        /// <summary>
        /// 由于验证失败,故填空了数据值
        /// </summary>
        public object FixedValue { get; set; }
    }
}
