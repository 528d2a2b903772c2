/*
 * Collects file-level messages grouped by log type and message code. Each call appends one
 * parameter array to its group, and the message text is fetched from the provider only when a
 * group is first created. Info, Error and Warning are shortcuts for Add. HasError reports whether
 * any error was ever added, using a flag together with the current count.
 */
using Elledex.Convention.Services.DataProvider;
using System.Collections.Generic;
using System.Linq;

namespace Elledex.Convention.Models.Log
{
    /// <summary>
    /// 因为某行的某列而出的一条消息
    /// </summary>
    public class WhoFileLog : WhoLog
    {
    }

    public class WhoFileLogCollection : Dictionary<string, WhoFileLog>
    {
        /// <summary>
        /// Set when the first Error group is created and never cleared, so HasError stays true even
        /// after Clear or Remove.
        /// </summary>
        private bool _hasError;
        private IValidationMessageProvider _validationMessageProvider;

        public WhoFileLogCollection(IValidationMessageProvider aValidationMessageProvider) : base()
        {
            this._validationMessageProvider = aValidationMessageProvider;
        }

        /// <summary>
        /// 添加验证并记录日志
        /// </summary>
        /// <param name="aCode">代码</param>
        public void Add(WhoLogType aLogType, string aCode, params object[] aParams)
        {
            // Same key scheme as the cell logs, e.g. Warning with code "12" gives "w12".
            string key = BuildKey(aLogType, aCode);

            WhoFileLog log = null;

            if (!this.TryGetValue(key, out log))
            {
                // Called once per new key; repeat codes reuse the stored text.
                var msgInfo = _validationMessageProvider.GetMessageByCode(aCode);

                log = new WhoFileLog()
                {
                    LogType = aLogType,
                    Message = msgInfo.Message,
                    GeneralMessage = msgInfo.GeneralMessage,
                    ParamsList = new List<object[]>()
                };

                switch (aLogType)
                {
                    case WhoLogType.Error:
                        // Only the creation of a new Error group sets the flag; later errors with
                        // the same code find the group and skip this.
                        _hasError = true;
                        log.Code = "e" + aCode;
                        break;
                    case WhoLogType.Warning:
                        log.Code = "w" + aCode;
                        break;
                    case WhoLogType.Info:
                        log.Code = "i" + aCode;
                        break;
                    default:
                        log.Code = aCode;
                        break;
                }

                // Resolves to the dictionary's Add(key, value), not to this overload.
                this.Add(key, log);
            }

            // Runs for new and existing groups, so every call adds exactly one parameter array.
            log.ParamsList.Add(aParams);
        }

        public void Info(string aCode, params object[] aParams)
        {
            Add(WhoLogType.Info, aCode, aParams);
        }

        public void Error(string aCode, params object[] aParams)
        {
            Add(WhoLogType.Error, aCode, aParams);
        }

        public void Warning(string aCode, params object[] aParams)
        {
            Add(WhoLogType.Warning, aCode, aParams);
        }

        public int GetCountByLogType(WhoLogType aLogType)
        {
            // Counts parameter arrays, one per Add call, over groups whose type has no bits
            // outside aLogType.
            return this.Where(w => (w.Value.LogType & aLogType) == w.Value.LogType).Sum(w => w.Value.ParamsList.Count);
        }

        public bool HasError()
        {
            // The flag covers errors whose groups were later removed; the count covers groups
            // added straight through the dictionary.
            return _hasError || this.GetCountByLogType(WhoLogType.Error) > 0;
        }

        private string BuildKey(WhoLogType aLogType, string aMessageCode)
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

            // Types other than Info, Warning and Error use code plus the numeric type, e.g.
            // "12_8".
            return aMessageCode + "_" + ((int)aLogType).ToString();
        }
    }
}
