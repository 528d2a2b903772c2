/*
 * Adds the source file's info to a connector result; Items views Data as a string-keyed dictionary
 * and is null for any other payload, and Success builds a result with Result 0.
 */
using System.Collections.Generic;

namespace Elledex.InstrumentConnector.Models
{
    public class InstrumentConnectorDataResolveResult : InstrumentConnectorResult
    {
        public DataFileInfoModel DataFileInfo { get; set; }
        public IDictionary<string, object> Items => Data as IDictionary<string, object>;

        public static InstrumentConnectorDataResolveResult Success(object data = null, string message = "成功！")
        {
            return new InstrumentConnectorDataResolveResult()
            {
                Result = 0,
                Message = message,
                Data = data,
            };
        }
    }
}
