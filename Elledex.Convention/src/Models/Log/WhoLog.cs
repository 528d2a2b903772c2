/*
 * Adds a log type to the base message, plus one parameter array per occurrence to fill the message
 * placeholders.
 */
using System.Collections.Generic;

namespace Elledex.Convention.Models.Log
{
    public class WhoLog : BaseWhoLog
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        public WhoLogType LogType { get; set; }

        /// <summary>
        /// 用于填充消息占位符的参数
        /// </summary>
        public List<object[]> ParamsList { get; set; }
    }
}
