/*
 * Checks that the collected item names an existing data file whose first line is not empty, and
 * reports the outcome as a numbered result code: 1 for an empty name, 2 for a missing file, 3 for
 * an empty first line and 0 for success, with no file info or data attached.
 */
using Elledex.InstrumentConnector.Models;
using Newtonsoft.Json;
using System.IO;

namespace Elledex.InstrumentConnector.Mr
{
    /// <summary>
    /// MR数据解析器
    /// </summary>
    public class MrAstDataResolver : Elledex.InstrumentConnector.IInstrumentDataResolver
    {
        /// <summary>
        /// 向测试单发送时解析方法
        /// </summary>
        /// <param name="instrumentDataItem">采集到的前端数据</param>
        /// <returns>解析后的数据</returns>
        public InstrumentConnectorDataResolveResult Resolve(object instrumentDataItem)
        {
            // The item is used as a file path through its string form.
            string dataFileName = instrumentDataItem.ToString();
            if (string.IsNullOrEmpty(dataFileName))
            {
                return new InstrumentConnectorDataResolveResult()
                {
                    Result = 1,
                    Message = "数据为空！",
                };
            }

            if (!File.Exists(dataFileName))
            {
                return new InstrumentConnectorDataResolveResult()
                {
                    Result = 2,
                    Message = "数据文件不存在！",
                };
            }

            //读取数据文件第一行，判断是否有数据
            string json = "";
            // Only the first line is read, so a file whose first line is blank gives code 3 even
            // if later lines hold text; an empty file also gives code 3, since ReadLine then
            // returns null.
            using (StreamReader reader = File.OpenText(dataFileName))
            {
                json = reader.ReadLine();
                reader.Close();
            }

            if (string.IsNullOrEmpty(json))
            {
                return new InstrumentConnectorDataResolveResult()
                {
                    Result = 3,
                    Message = "数据文件中没有数据！",
                };
            }
            else
            {
                DataFileInfoModel dataFileInfo = null;

                return new InstrumentConnectorDataResolveResult()
                {
                    DataFileInfo = dataFileInfo,
                    Result = 0,
                    Message = "成功！",
                    Data = null,
                };
            }
        }
    }
}
