/*
 * Validates an instrument data item as a path to a data file and reports the outcome as a numeric
 * result code with a message.
 */
using Elledex.InstrumentConnector.Models;
using System.IO;

namespace Elledex.InstrumentConnector
{
    /// <summary>
    /// EpiCenter 数据解析器
    /// </summary>
    public class EpiCenterDataResolver : IInstrumentDataResolver
    {
        public InstrumentConnectorDataResolveResult Resolve(object instrumentDataItem)
        {
            // The item must be non-null, since ToString is called before any check; its text is
            // taken as the file path.
            string dataFile = instrumentDataItem.ToString();
            if (string.IsNullOrEmpty(dataFile))
            {
                return new InstrumentConnectorDataResolveResult
                {
                    Result = 1,
                    Message = "数据为空！"
                };
            }
            if (!File.Exists(dataFile))
            {
                return new InstrumentConnectorDataResolveResult
                {
                    Result = 2,
                    Message = "数据文件不存在！"
                };
            }
            string data = "";
            using (StreamReader sr = File.OpenText(dataFile))
            {
                // Only the first line is read, so a file whose first line is empty gives result 3
                // even if later lines hold text.
                data = sr.ReadLine();
                sr.Close();
            }
            if (string.IsNullOrEmpty(data))
            {
                return new InstrumentConnectorDataResolveResult
                {
                    Result = 3,
                    Message = "数据文件中没有数据！"
                };
            }
            // Result 0 means success, yet Data and DataFileInfo stay null, so callers get no
            // parsed content.
            return new InstrumentConnectorDataResolveResult
            {
                DataFileInfo = null,
                Result = 0,  //解析结果
                Message = "成功！",
                Data = null
            };
        }

    }
}
