/*
 * Decides how a Myla data file is parsed and hands it to the matching resolver. The incoming item
 * becomes a file path through ToString. An empty path, a missing file or an empty first line each
 * end early with their own failure code. Otherwise the first line picks the parser: an XML
 * declaration sends the file to XmlFileDataResolver, and anything else goes to
 * Rs232FileDataResolver. The parser's result is then wrapped in a success result.
 */
using System;
using System.IO;
using Elledex.InstrumentConnector.Models;
using Newtonsoft.Json;

namespace Elledex.InstrumentConnector.BioMerieux.MylaFTP
{
    public class MylaDataResolver : IInstrumentDataResolver
    {
        protected static DateTime DictInitTime = DateTime.Now;

        public MylaDataResolver()
        {
        }

        public InstrumentConnectorDataResolveResult Resolve(object instrumentDataItem)
        {
            var dataFileName = instrumentDataItem.ToString();
            if (string.IsNullOrEmpty(dataFileName))
            {
                return new InstrumentConnectorDataResolveResult()
                {
                    Result = (int)DataResolveResult.DataItemInvalid,
                    Message = "数据为空！"
                };
            }
            if (!File.Exists(dataFileName))
            {
                return new InstrumentConnectorDataResolveResult()
                {
                    Result = (int)DataResolveResult.DataFileNotExisting,
                    Message = "数据文件不存在！"
                };
            }
            string firstLine = "";
            // Only the first line is read here, and the reader is closed before either resolver
            // opens the file again by its path.
            using (System.IO.StreamReader sr = System.IO.File.OpenText(dataFileName))
            {
                firstLine = sr.ReadLine();
            }
            if (string.IsNullOrEmpty(firstLine))
            {
                return new InstrumentConnectorDataResolveResult()
                {
                    Result = (int)DataResolveResult.DataFileEmpty,
                    Message = "数据文件中没有数据！"
                };
            }

            InstrumentConnectorDataResolveResult resolveResult = null;

            // The prefix test is exact, so a first line such as " <?xml" with a leading space goes
            // to the RS232 branch.
            if (firstLine.StartsWith("<?xml"))
            {
                XmlFileDataResolver xmlDataResolver = new XmlFileDataResolver();
                resolveResult = xmlDataResolver.Resolve(dataFileName);
            }
            else
            {
                Rs232FileDataResolver rs232DataResolver = new Rs232FileDataResolver();
                resolveResult = rs232DataResolver.Resolve(dataFileName);
            }
            return InstrumentConnectorDataResolveResult.Success(resolveResult, "成功！");
        }
    }
}
