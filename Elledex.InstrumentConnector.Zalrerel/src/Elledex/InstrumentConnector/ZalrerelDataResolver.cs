/*
 * Treats the data item's string form as a file path and checks that the path is non-empty, that
 * the file exists and that its first line has text, returning Result 1, 2 or 3 for each failed
 * check, or 0 once all pass.
 */
using Elledex.InstrumentConnector.Models;

namespace Elledex.InstrumentConnector
{
    public class ZalrerelDataResolver : IInstrumentDataResolver
    {
        public InstrumentConnectorDataResolveResult Resolve(object instrumentDataItem)
        {
            // A null item throws here, because ToString is called on it directly.
            var instrumentResult = instrumentDataItem.ToString();
            if (string.IsNullOrEmpty(instrumentResult))
            {
                return new InstrumentConnectorDataResolveResult
                {
                    Result = 1,
                    Message = "数据为空！",
                };
            }
            if (!System.IO.File.Exists(instrumentResult))
            {
                return new InstrumentConnectorDataResolveResult
                {
                    Result = 2,
                    Message = $"数据文件不存在！",
                };
            }
            var dataString = "";
            using (System.IO.StreamReader file = System.IO.File.OpenText(instrumentResult))
            {
                // Only the first line is read, so a file with an empty first line gets Result 3
                // even if later lines hold text.
                dataString = file.ReadLine();
                file.Close();
            }
            if (string.IsNullOrEmpty(dataString))
            {
                return new InstrumentConnectorDataResolveResult
                {
                    Result = 3,
                    Message = $"数据文件中没有数据！",
                };
            }

            // Success returns no parsed content, since Data and DataFileInfo are both null.
            return new InstrumentConnectorDataResolveResult
            {
                DataFileInfo = null,
                Result = 0,
                Message = $"成功！",
                Data = null
            };
        }

    }
}
