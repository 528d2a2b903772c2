/*
 * Pulls susceptibility-test results from the instrument's MySQL database, parses them into sample
 * and isolate models, and stores them in a local SQLite result database. Start runs RetrieveData
 * and then ResolveData. Retrieval reads a cut-off time from the JSON config, then counts and
 * fetches the joined application and result rows newer than it. It splits the pipe- and
 * comma-delimited result columns into models and dumps the raw table to XML. Resolution maps
 * instrument codes through dictionaries and, inside one transaction, upserts a master row and
 * detail rows per isolate; it then saves the newest seen date as the next cut-off and stamps the
 * fetched samples as read in MySQL. _sampleList, _rawData and _dataFileName carry data from the
 * first step to the second, and _state holds the stage reported through the progress callback.
 */
using Elledex.InstrumentConnector.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using Elledex.InstrumentConnector.Zalrerel.Models;
using Newtonsoft.Json;
using System.Data.Common;
using System.Data.SQLite;
using MySqlConnector;
using Elledex.Sqlite;
using System.Linq;
using Elledex.Whonet;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using Elledex.Utils;
using Elledex.Plugins.Core;

namespace Elledex.InstrumentConnector.Zalrerel
{
    /// <summary>
    /// 珠海迪尔数据库连接器
    /// </summary>
    public class ZalrerelDbConnector : BaseInstrumentConnector
    {
        /// <summary>
        /// Character class matching one decimal digit; WriteIsolateToMasterRow removes every match
        /// from the age text so that only the unit letters remain, so "35y" becomes "y".
        /// </summary>
        private const string _AGE_NUMBERS = "[0123456789]";
        /// <summary>
        /// Character class of the age unit letters h, d, w, m and y; removing every match leaves
        /// the number, so "35y" becomes "35". The match is case-sensitive, so an upper-case unit
        /// stays in the text and the later int.TryParse fails.
        /// </summary>
        private const string _AGE_UNIT = "[hdwmy]";

        /// <summary>
        /// 当前状态。
        /// </summary>
        private InstrumentConnectorState _state;
        /// <summary>
        /// Source of the antibiotic, organism and specimen code maps; it is created once in the
        /// constructor from the dictionary file named in the plugin config and queried again on
        /// each ResolveData run.
        /// </summary>
        private readonly IInstrumentDictionaryProvider _dlDictProvider;
        /// <summary>
        /// Maps an instrument drug or phenotype code to a CAMS antibiotic; it is loaded at the
        /// start of ResolveData and read by the two detail writers, and it is null until the first
        /// resolve.
        /// </summary>
        private IDictionary<string, InstrumentCamsAntiMapItem> _dlAntiMapItems;
        /// <summary>
        /// Maps an instrument organism code to a CAMS organism; a missing key makes
        /// WriteIsolateToMasterRow return false, which WriteIsolateToDatabase reports as code 8.
        /// </summary>
        private IDictionary<string, InstrumentCamsOrganismMapItem> _dlOrganismMapItems;
        /// <summary>
        /// Looked up either by the raw specimen name or by the lower-cased SpecCode, depending on
        /// which of the two the sample carries.
        /// </summary>
        private IDictionary<string, InstrumentCamsSpecimenMapItem> _dlSpecimenMapItems;
        /// <summary>
        /// Raw joined rows from the last fetch; reset to null once the connection opens, and
        /// written to disk by DumpData.
        /// </summary>
        private DataTable _rawData;
        /// <summary>
        /// Parsed samples from the last fetch, one per raw row; RetrieveData fills it, and
        /// ResolveData, WriteFileInfoToDataTable and WriteCarssReadTime read it. It stays null when
        /// nothing newer was found, which makes ResolveData return at once.
        /// </summary>
        private IList<ZalrerelSampleModel> _sampleList;
        /// <summary>
        /// Full path of the XML data file written by DumpData; ResolveData stores its name, size
        /// and hash in the file table.
        /// </summary>
        private string _dataFileName;
        /// <summary>
        /// Cut-off the MySQL queries fall back to when they are given a null time.
        /// </summary>
        private readonly DateTime _defaultStartDate = new DateTime(2022, 10, 1);

        /// <summary>
        /// 构造器。
        /// </summary>
        public ZalrerelDbConnector() : base()
        {
            // _registerInfo is a base-class field; it is filled here from the sealed override
            // below.
            _registerInfo = this.BuildRegisterInfoInstance();
            // The provider is bound to the dictionary file path from the plugin config; the maps
            // themselves are fetched later, in ResolveData.
            _dlDictProvider = new ZalrerelDictionaryProvider(PluginConfig.DictFileName);
        }

        /// <summary>
        /// Supplies this connector's fixed identity: the GUID, code, names, publish date and
        /// version are constants, and only CheckNum is computed.
        /// </summary>
        protected override sealed InstrumentConnectorRegisterInfo BuildRegisterInfoInstance()
        {
            // 生成GUID的方式：
            // 使用“Tools -> GUID 生成器”。
            Guid guid = new Guid("5F5EB0C4-3F27-4172-B64A-1BD31D5CAAE7");

            var registerInfo = new InstrumentConnectorRegisterInfo
            {
                Id = guid,
                Code = "Zalrerel",
                Name = "珠海迪尔药敏系统连接器",
                InstrumentName = "珠海迪尔药敏系统",
                Provider = "Contoso Labware",
                PublishDate = new DateTime(2025, 06, 06),
                Version = "1.4.26.5",
            };

            // BuildCheckNum receives the populated instance, so it is called only after every
            // other field has been assigned.
            registerInfo.CheckNum = this.BuildCheckNum(registerInfo);

            return registerInfo;
        }

        /// <summary>
        /// 获取当前状态。
        /// </summary>
        /// <returns></returns>
        public override InstrumentConnectorState GetState()
        {
            // Returns the stage last set by RetrieveData, ResolveData or Close; between runs it
            // still shows how the previous run ended.
            return _state;
        }

        /// <summary>
        /// 开始抓取数据，当产生日志时引发<see cref="WriteLogEvent"/>事件，通知上位机写入日志内容。
        /// 当发生进度变更时引发<see cref="InstrumentConnectorProgressEvent"/>事件，通知上位机更新进度信息。
        /// </summary>
        /// <returns></returns>
        public override InstrumentConnectorResult Start(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // 第1步，抓取数据
            try
            {
                // Any exception from step 1 ends Start with Result 1 and the exception in Data;
                // step 2 does not run.
                this.RetrieveData(writeLogEvent, progressEvent);
            }
            catch (Exception exc)
            {
                writeLogEvent("错误", $"从珠海迪尔药敏仪器主机获取数据的过程中发生错误！", -1, -1, null);
                // Result codes: 1 is a retrieval failure, 3 is a resolve failure, and 0 means both
                // steps finished, which includes the case where no new rows were found.
                return new InstrumentConnectorResult { Result = 1, Message = exc.Message, Data = exc };
            }

            // 第2步，转换数据为标准格式
            try
            {
                // Step 2 writes the parsed samples into the local SQLite database. It returns at
                // once when step 1 found nothing, and it has already rolled back its transaction
                // before any exception gets here.
                this.ResolveData(writeLogEvent, progressEvent);
                writeLogEvent("成功", $"- OK - 所有数据解析完毕。", -1, -1, null);
            }
            catch (Exception exc)
            {
                writeLogEvent("错误", $"解析数据的过程中发生错误！原因：" + exc.Message, -1, -1, null);
                return new InstrumentConnectorResult { Result = 3, Message = exc.Message, Data = exc };
            }

            return new InstrumentConnectorResult { Result = 0 };
        }

        /// <summary>
        /// 关闭连接器。
        /// </summary>
        /// <returns></returns>
        public override InstrumentConnectorResult Close(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // Close only resets the stage and notifies the host; the MySQL and SQLite connections
            // are opened and disposed inside each step, so none is held between calls.
            _state = InstrumentConnectorState.Idle;

            writeLogEvent("提示", "连接器已经关闭。", -1, -1, null);
            progressEvent(_state, 1, 1);

            return new InstrumentConnectorResult { Result = 0 };
        }

        /// <summary>
        /// 读取连接器配置。
        /// </summary>
        /// <returns></returns>
        public override InstrumentConnectorConfig ReadConfig()
        {
            // The JSON config is deserialized into ZalrerelConfigInfo and flattened to a key/value
            // dictionary for the host.
            string jsonContent = File.ReadAllText(PluginConfig.ConfigFileName);
            var info = JsonConvert.DeserializeObject<ZalrerelConfigInfo>(jsonContent);

            return new InstrumentConnectorConfig { Items = info.GetKeyValueDictionary() };
        }

        /// <summary>
        /// 写入连接器配置。
        /// </summary>
        /// <param name="config"></param>
        public override void WriteConfig(InstrumentConnectorConfig config)
        {
            string fileName = PluginConfig.ConfigFileName;
            // Starts from the stored config rather than a new object and applies the host's items
            // onto it before writing it back indented. The same file also holds StartingTime,
            // which WriteLastUpdateTimeToConfig updates after each run.
            string jsonContent = File.ReadAllText(fileName);
            var info = JsonConvert.DeserializeObject<ZalrerelConfigInfo>(jsonContent);

            info.SetFromKeyValueDictionary(config.Items);
            File.WriteAllText(fileName, JsonConvert.SerializeObject(info, Formatting.Indented));
        }

        /// <summary>
        /// 依据JSON文件中的配置创建并获取新的MySQL连接实例。
        /// </summary>
        /// <returns></returns>
        private MySqlConnection BuildSqlClientInstanceFromJsonConfigFile(ZalrerelConfigInfo config)
        {
            // Each call builds a new, unopened connection; the caller opens and disposes it, so
            // RetrieveData and WriteCarssReadTime each use their own.
            return new MySqlConnection(config.DbServer.GetDbConnectionString());
        }

        /// <summary>
        /// 第1步，抓取数据
        /// </summary>
        /// <param name="writeLogEvent"></param>
        /// <param name="progressEvent"></param>
        private void RetrieveData(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // 通知状态改变
            _state = InstrumentConnectorState.Connecting;
            // Connecting is announced before the config is read and the connection opened, so the
            // host sees the attempt even if either of them fails.
            progressEvent(_state, 1, 1);

            // The config is reread on every run, so a StartingTime saved by the previous run
            // becomes this run's cut-off.
            var jsonFileContent = File.ReadAllText(PluginConfig.ConfigFileName);
            var info = JsonConvert.DeserializeObject<ZalrerelConfigInfo>(jsonFileContent);

            // 通过连接方式创建连接
            using (MySqlConnection ifcConn = this.BuildSqlClientInstanceFromJsonConfigFile(info))
            {
                try
                {
                    ifcConn.Open();
                    // Earlier results are discarded only after Open succeeds; if Open throws, the
                    // fields still hold the last run's data.
                    _rawData = null;
                    _sampleList?.Clear();
                    _sampleList = null;

                    // 通知状态改变
                    _state = InstrumentConnectorState.Retrieving;
                    progressEvent(_state, 1, 1);
                }
                catch (Exception exc)
                {
                    _state = InstrumentConnectorState.DataException;
                    writeLogEvent("错误", $"无法连接珠海迪尔药敏系统主机！", -1, -1, null);
                    progressEvent(_state, 1, 1);

                    // A connect failure sets DataException and is rethrown wrapped with server,
                    // port and user ID; the password appears only as a mask, and the port and
                    // timeout parts are left out when they are not positive.
                    throw new Exception($"无法连接珠海迪尔药敏系统主机: {info.DbServer.Server}{(info.DbServer.Port > 0 ? (":" + info.DbServer.Port) : "")} " +
                        $",凭据:{info.DbServer.UserID}|******{(((info.DbServer.ConnectionTimeout == null) || (info.DbServer.ConnectionTimeout <= 0)) ? "" : string.Format("，ConnectionTimeout参数:{0}秒", info.DbServer.ConnectionTimeout))}", exc);
                }

                try
                {
                    writeLogEvent("提示", "连接成功...", -1, -1, null);

                    _state = InstrumentConnectorState.Resolving;
                    writeLogEvent("提示", "正在评估需要抓取的细菌数据量...", -1, -1, null);
                    progressEvent(_state, 1, 1);

                    // The count and the fetch use the same cut-off and the same WHERE clause, so
                    // dataCount equals the fetched row count unless rows change in between.
                    DateTime lastTime = GetIncrementDataTime(info);
                    long dataCount = GetRawDataCount(lastTime, ifcConn);

                    // When nothing is newer than the cut-off, _sampleList stays null and no XML
                    // file is written, so ResolveData later returns without touching the local
                    // database or the config.
                    if (dataCount == 0)
                    {
                        writeLogEvent("提示", "未发现任何需要抓取的数据。", -1, -1, null);
                    }
                    else
                    {
                        writeLogEvent("提示", $"共发现 {dataCount} 个样本数据，正在抓取样本数据...", -1, -1, null);
                        progressEvent(_state, 1, 1);

                        try
                        {
                            // The query with the SpecCode column is tried first; any exception,
                            // such as an unknown column on a server without it, falls back to the
                            // standard query, and the table itself then shows whether the column
                            // is there.
                            _rawData = GetRawDataWithSpecCode(lastTime, ifcConn);
                        }
                        catch
                        {
                            writeLogEvent("警告", "按照带 SpecCode 字段的规则获取样本数据失败，正在按照标准规则获取样本数据...", -1, -1, null);
                            _rawData = GetRawData(lastTime, ifcConn);
                        }

                        writeLogEvent("成功", $"{dataCount} 个样本数据已经抓取完成...", -1, -1, null);

                        // 转换数据
                        writeLogEvent("提示", "正在解析关联的鉴定结果和药敏试验数据...", -1, -1, null);
                        progressEvent(_state, 1, 1);

                        // Parsing reads only the DataTable, although it runs while the MySQL
                        // connection is still open.
                        _sampleList = this.ConvertRawDataToSampleList(_rawData, ifcConn, writeLogEvent);

                        // Only isolates that were built are counted; drug results whose organism
                        // code matches no identification never become isolates and are not
                        // included.
                        var isolateTotal = _sampleList.Sum(w => w.Isolates.Count);
                        writeLogEvent("成功", $"{dataCount} 个样本数据已经解析完成，共发现 {isolateTotal} 株细菌的药敏数据...", -1, -1, null);

                        // 缓存数据文件。
                        writeLogEvent("提示", "正在缓存原始药敏数据...", -1, -1, null);
                        progressEvent(_state, 1, 1);

                        // The raw table is dumped only after parsing succeeds; the returned path
                        // is the file ResolveData hashes and registers in the file table.
                        _dataFileName = this.DumpData();

                        writeLogEvent("成功", $"本次数据抓取完成，共涉及 {_sampleList.Count} 个样本的 {isolateTotal} 株细菌的药敏数据。", -1, -1, null);
                        progressEvent(_state, 1, 1);
                    }

                    // 关闭连接
                    ifcConn.Close();

                    // Disconnected marks the normal end of step 1; the using block disposes the
                    // connection as well.
                    _state = InstrumentConnectorState.Disconnected;

                    writeLogEvent("成功", "与珠海迪尔药敏系统主机的连接已成功断开。", -1, -1, null);
                    progressEvent(_state, 1, 1);
                }
                catch
                {
                    // Any failure while counting, fetching, parsing or dumping sets DataException
                    // and rethrows the original exception, which Start turns into Result 1.
                    _state = InstrumentConnectorState.DataException;

                    writeLogEvent("错误", "抓取数据的过程中发生错误！", -1, -1, null);
                    progressEvent(_state, 1, 1);

                    throw;
                }
            }
        }

        /// <summary>
        /// 转换原始数据为模型实例列表
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        private IList<ZalrerelSampleModel> ConvertRawDataToSampleList(DataTable rawData, MySqlConnection sqlConn, WriteLogEvent writeLogEvent)
        {
            // One sample model per raw row, kept in the query's ORDER BY order of application
            // update, result update, send date and sample index.
            var result = new List<ZalrerelSampleModel>();
            // Column presence is checked once per table rather than per row: ignoreMsResult skips
            // copying MSResult into the sample, and hasSpecCodeColumn tells whether the SpecCode
            // query or the fallback produced the table.
            var ignoreMsResult = !(rawData.Columns.Contains("MsResult"));
            var hasSpecCodeColumn = rawData.Columns.Contains("SpecCode");

            for (int i = 0; i < rawData.Rows.Count; i++)
            {
                DataRow row = rawData.Rows[i];
                // Each row is converted on its own, but an exception in any row aborts the whole
                // list and with it step 1.
                result.Add(this.ConvertRawDataToSampleList(row, ignoreMsResult, hasSpecCodeColumn, writeLogEvent));
            }

            return result;
        }

        /// <summary>
        /// 转换样本数据。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="hasSpecCodeColumn">是否具有“SpecCode（特殊标本类型代码）”字段</param>
        /// <returns></returns>
        private ZalrerelSampleModel ConvertRawDataToSampleList(DataRow row, bool ignoreMsResult, bool hasSpecCodeColumn, WriteLogEvent writeLogEvent)
        {
            // Sample fields are written first because the isolate step logs SpecNum, PatientId and
            // PatientNo, which WriteSampleInfo sets.
            ZalrerelSampleModel result = new ZalrerelSampleModel();

            this.WriteSampleInfo(result, row, ignoreMsResult, hasSpecCodeColumn, writeLogEvent);
            this.WriteIsolateInfo(result, row, writeLogEvent);

            return result;
        }

        /// <summary>
        /// Copies one raw row's scalar columns into the model by the aliases the SELECT gives them.
        /// SampleIndex and ResultId go through Convert.ToInt64, so they must be numeric and not
        /// null; the other columns go through the row helpers.
        /// </summary>
        private void WriteSampleInfo(ZalrerelSampleModel result, DataRow row, bool ignoreMsResult, bool hasSpecCodeColumn, WriteLogEvent writeLogEvent)
        {
            result.SampleIndex = Convert.ToInt64(row["SampleIndex"]);
            result.SampleResultIndex = Convert.ToInt64(row["ResultId"]);
            result.SpecNum = row.GetStringValueFromDataRow("SpecNum");
            result.BtBarCode = row.GetStringValueFromDataRow("BtBarCode");
            result.AstBarCode = row.GetStringValueFromDataRow("AstBarCode");
            result.PatientId = row.GetStringValueFromDataRow("PatientId");
            result.PatientNo = row.GetStringValueFromDataRow("PatientNo");
            result.FullName = row.GetStringValueFromDataRow("FullName");
            result.LastName = row.GetStringValueFromDataRow("LastName");
            result.FirstName = row.GetStringValueFromDataRow("FirstName");
            result.Birth = row.GetStringValueFromDataRow("Birth");
            result.Age = row.GetStringValueFromDataRow("Age");
            result.Sex = row.GetStringValueFromDataRow("Sex");
            result.Purpose = row.GetStringValueFromDataRow("Purpose");
            result.Ward = row.GetStringValueFromDataRow("Ward");
            // SpecCode is read only when the SpecCode query succeeded; otherwise the model keeps
            // its default, and the specimen is then mapped by name.
            if (hasSpecCodeColumn)
            {
                result.SpecCode = row.GetStringValueFromDataRow("SpecCode");
            }
            result.Specimen = row.GetStringValueFromDataRow("Specimen");
            result.BedNo = row.GetStringValueFromDataRow("BedNo");
            result.Diagnosis = row.GetStringValueFromDataRow("Diagnosis");
            result.SpRequest = row.GetStringValueFromDataRow("SpRequest");
            result.Medication = row.GetStringValueFromDataRow("Medication");
            result.SuspectedBact = row.GetStringValueFromDataRow("SuspectedBact");
            result.Doctor = row.GetStringValueFromDataRow("Doctor");
            result.AdviceNo = row.GetStringValueFromDataRow("AdviceNo");
            result.ApplyDate = row.GetStringValueFromDataRow("ApplyDate");
            result.SendDate = row.GetStringValueFromDataRow("SendDate");
            result.Collector = row.GetStringValueFromDataRow("Collector");
            result.SpecDate = row.GetStringValueFromDataRow("SpecDate");
            result.ReceivedDate = row.GetStringValueFromDataRow("ReceivedDate");
            result.CollectPosition = row.GetStringValueFromDataRow("CollectPosition");
            // A null Updated value becomes 0.
            result.Updated = row.GetInt32ValueFromDataRow("Updated").GetValueOrDefault(0);
            result.UpdateDate = row.GetStringValueFromDataRow("UpdateDate");
            result.SampleDataUpdateDate = row.GetStringValueFromDataRow("SampleDataUpdateDate");
            result.CarssReadDate = row.GetStringValueFromDataRow("CarssReadDate");
            result.StructVersion = row.GetStringValueFromDataRow("StructVersion");
            result.Prereport = row.GetStringValueFromDataRow("Prereport");
            // The result table's Remark column is stored as SampleRemark, kept apart from any
            // application remark.
            result.SampleRemark = row.GetStringValueFromDataRow("Remark");
            result.BtResult = row.GetStringValueFromDataRow("BtResult");
            result.IdResult = row.GetStringValueFromDataRow("IdResult");
            if (!ignoreMsResult)
            {
                result.MSResult = row.GetStringValueFromDataRow("MSResult");
            }
            result.NoBactResult = row.GetStringValueFromDataRow("NoBactResult");
            result.AstDrugResult = row.GetStringValueFromDataRow("AstDrugResult");
            result.AstPhenoResult = row.GetStringValueFromDataRow("AstPhenoResult");
            result.AstAdvice = row.GetStringValueFromDataRow("AstAdvice");
            result.UuResult = row.GetStringValueFromDataRow("UuResult");
            result.BgroupResult = row.GetStringValueFromDataRow("BgroupResult");
            result.VaginResult = row.GetStringValueFromDataRow("VaginResult");
            result.ImmuneResult = row.GetStringValueFromDataRow("ImmuneResult");
            // Only the report date part of DateData is kept; see GetReportDate for how it is
            // picked.
            var dlDateData = row.GetStringValueFromDataRow("DateData");
            result.DateData = this.GetReportDate(dlDateData);
        }

        /// <summary>
        /// 从珠海迪尔药敏的 DateData 属性中获取报告日期。
        /// </summary>
        /// <param name="dlDateData"></param>
        /// <returns></returns>
        private string GetReportDate(string dlDateData)
        {
            // DateData 属性方式例：2025-10-10S,接1次,10-11|药敏,001,10-09|鉴定,001,10-09|

            if (string.IsNullOrWhiteSpace(dlDateData))
            {
                return null;
            }

            // Takes the first pipe-separated part; e.g. "A,B,C|D,E|" gives the part "A,B,C", and
            // its third field C is returned unchanged if DateTime.TryParse accepts it. The raw
            // text is returned, not a reformatted date; WriteIsolateToMasterRow later reduces it
            // to yyyy-MM-dd.
            string[] mainPartArray = dlDateData.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            // RemoveEmptyEntries means text made only of separators, such as "||", yields no parts
            // and returns null.
            if (mainPartArray.Length == 0)
            {
                return null;
            }

            // 取第一部分的第3项作为报告日期
            string[] dlDateArray = mainPartArray[0].Split(new[] { ',' });
            // A first part with fewer than three comma fields, such as "A,B", gives no report
            // date.
            if (dlDateArray.Length < 3)
            {
                return null;
            }

            // TryParse uses the current culture, so which date texts count as valid depends on the
            // machine's settings.
            if (DateTime.TryParse(dlDateArray[2], out DateTime saveTime))
            {
                return dlDateArray[2];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 装填细菌资料。
        /// </summary>
        /// <param name="result"></param>
        /// <param name="row"></param>
        private void WriteIsolateInfo(ZalrerelSampleModel result, DataRow row, WriteLogEvent writeLogEvent)
        {
            // Both identification lists are built even when the text is blank; each builder then
            // returns null, and the checks further down treat null and empty alike.
            var msResult = row.IsNull("MSResult") ? null : row["MSResult"].ToString();
            result.MsResults = this.BuildMsResultList(msResult);

            var idResult = row.IsNull("IdResult") ? null : row["IdResult"].ToString();
            result.IdResults = this.BuildIdResultList(idResult);

            // AST drug and phenotype lists are assigned only from non-blank text; otherwise the
            // model keeps the list it was constructed with.
            var astDrugResult = row.IsNull("AstDrugResult") ? null : row["AstDrugResult"].ToString();
            if (!string.IsNullOrWhiteSpace(astDrugResult))
            {
                result.AstDrugResults = this.BuildAstDrugResultList(astDrugResult);
            }

            var astPhenoResult = row.IsNull("AstPhenoResult") ? null : row["AstPhenoResult"].ToString();
            if (!string.IsNullOrWhiteSpace(astPhenoResult))
            {
                result.AstPhenoResults = this.BuildAstPhenotypeResultList(result, astPhenoResult);
            }

            // 规范 ICR 药物代码的结果
            // “珠海迪尔药敏系统”在做 ESBL 试验时，对于阳性结果的 ICR 药物代码包含意义不明的附加标志，CAMS 系统无法识别，因此需要将其修改为标准代码。
            var icrResults = result.AstDrugResults.Where(w => w.DrugCode.Equals("ICR", StringComparison.CurrentCultureIgnoreCase));
            // The query is lazy, so Any and foreach each run the filter again. Matching entries
            // are changed in place, and the isolates built below share these same objects, so they
            // see the normalised values. ICR rows whose TestResult is neither marker are left as
            // they are.
            if (icrResults.Any())
            {
                foreach (var icrResult in icrResults)
                {
                    if (icrResult.TestResult.Equals("ICR", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // A positive ICR becomes a DETECT result with both value and result set to
                        // "+".
                        icrResult.TestMethod = "DETECT";
                        icrResult.TestValue = "+";
                        icrResult.TestResult = "+";
                    }
                    else if (icrResult.TestResult.Equals("无ICR", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // The negative marker becomes a DETECT result with "-" in both fields.
                        icrResult.TestMethod = "DETECT";
                        icrResult.TestValue = "-";
                        icrResult.TestResult = "-";
                    }
                }
            }

            // 将“鉴定结果”的细菌列表转为标准细菌列表
            if (result.IdResults != null && result.IdResults.Count > 0)
            {
                // Identification results take precedence: the mass-spectrometry list is used only
                // when there is no identification entry, so a sample with both gets its isolates
                // from the identifications alone.
                this.WriteIsolateInfoFromIdResult(result, writeLogEvent);
            }
            // 无鉴定结果时，将“质谱识别结果”的细菌列表转为标准细菌列表
            else if (result.MsResults != null && result.MsResults.Count > 0)
            {
                this.WriteIsolateInfoFromMsResult(result, writeLogEvent);
            }
        }

        /// <summary>
        /// Parses IdResult text: entries are separated by '|', and each holds eight comma fields in
        /// a fixed order, e.g. "b,c,cb,name,code,type,q,n" gives IdResultName "name" and
        /// IdResultCode "code". An entry with fewer than eight fields throws
        /// IndexOutOfRangeException; extra fields are ignored.
        /// </summary>
        private IList<ZalrerelIdResultModel> BuildIdResultList(string idResult)
        {
            if (string.IsNullOrWhiteSpace(idResult))
            {
                return null;
            }

            // Empty entries from doubled or trailing pipes are dropped before parsing.
            var resultArray = idResult.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (resultArray.Length == 0)
            {
                return null;
            }

            var result = new List<ZalrerelIdResultModel>();

            foreach (var item in resultArray)
            {
                var subItemArray = item.Split(new[] { ',' });
                result.Add(new ZalrerelIdResultModel
                {
                    BtBarCode = subItemArray[0],
                    CardNo = subItemArray[1],
                    CardBarCode = subItemArray[2],
                    IdResultName = subItemArray[3],
                    IdResultCode = subItemArray[4],
                    OrganismType = subItemArray[5],
                    OrganismQuality = subItemArray[6],
                    ColonyCount = subItemArray[7],
                });
            }

            return result;
        }

        /// <summary>
        /// Parses MSResult text the same way but with ten comma fields, where the name is at index
        /// 2 and the organism code at index 6; an entry with fewer than ten fields throws
        /// IndexOutOfRangeException.
        /// </summary>
        private IList<ZalrerelMsResultModel> BuildMsResultList(string msResult)
        {
            if (string.IsNullOrWhiteSpace(msResult))
            {
                return null;
            }

            var resultArray = msResult.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (resultArray.Length == 0)
            {
                return null;
            }

            var result = new List<ZalrerelMsResultModel>();

            foreach (var item in resultArray)
            {
                var subItemArray = item.Split(new[] { ',' });
                result.Add(new ZalrerelMsResultModel
                {
                    TargetCardCode = subItemArray[0],
                    TargetSpot = subItemArray[1],
                    IdResultName = subItemArray[2],
                    DeviceName = subItemArray[3],
                    Score = subItemArray[4],
                    BtBarCode = subItemArray[5],
                    IdResultCode = subItemArray[6],
                    OrganismType = subItemArray[7],
                    OrganismQuality = subItemArray[8],
                    ColonyCount = subItemArray[9],
                });
            }

            return result;
        }

        /// <summary>
        /// 解析抗生素结果。
        /// </summary>
        /// <param name="astResult"></param>
        /// <returns></returns>
        private IList<ZalrerelAstDrugResultModel> BuildAstDrugResultList(string astResult)
        {
            if (string.IsNullOrWhiteSpace(astResult))
            {
                return null;
            }

            // Each '|' entry holds ten comma fields: DrugCode at index 4, TestValue at 5,
            // TestResult at 7 and the raw breakpoint text at 8. DrugName is not set by this
            // parser.
            var resultArray = astResult.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (resultArray.Length == 0)
            {
                return null;
            }

            var result = new List<ZalrerelAstDrugResultModel>();

            foreach (var item in resultArray)
            {
                var subItemArray = item.Split(new[] { ',' });
                var astDrugResultItem = new ZalrerelAstDrugResultModel
                {
                    CardNo = subItemArray[0],
                    CardBarCode = subItemArray[1],
                    CardType = subItemArray[2],
                    OrganismCode = subItemArray[3],
                    DrugCode = subItemArray[4],
                    TestValue = subItemArray[5],
                    ClsiGroup = subItemArray[6],
                    TestResult = subItemArray[7],
                    BreakPointRaw = subItemArray[8],
                    Report = subItemArray[9],
                };

                // Breakpoints are split on '&' and kept only when there are exactly three parts,
                // e.g. "2&4&8" gives S=2, I=4, R=8; "2&8" leaves all three unset, while
                // BreakPointRaw still holds the text.
                var clinicBreakPointArray = string.IsNullOrWhiteSpace(subItemArray[8]) ? null : subItemArray[8].Split(new[] { '&' });
                if (clinicBreakPointArray != null && clinicBreakPointArray.Length == 3)
                {
                    astDrugResultItem.BreakPointS = clinicBreakPointArray[0];
                    astDrugResultItem.BreakPointI = clinicBreakPointArray[1];
                    astDrugResultItem.BreakPointR = clinicBreakPointArray[2];
                }

                result.Add(astDrugResultItem);
            }

            return result;
        }

        /// <summary>
        /// 解析药敏表型。
        /// </summary>
        /// <param name="phenotypeResult"></param>
        private IList<ZalrerelAstPhenoResultModel> BuildAstPhenotypeResultList(ZalrerelSampleModel sample, string phenotypeResult)
        {
            if (string.IsNullOrWhiteSpace(phenotypeResult))
            {
                return null;
            }

            var resultArray = phenotypeResult.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (resultArray.Length == 0)
            {
                return null;
            }

            // Whether phenotype codes carry a leading organism code depends on the sample's
            // identification count, so IdResults must be built first, as WriteIsolateInfo does.
            // With two or more identifications, "c,cb,ORG&P1&P2" gives OrganismCode ORG and the
            // codes [P1, P2].
            var includeOrgCode = (sample.IdResults?.Count ?? 0) > 1;
            var result = new List<ZalrerelAstPhenoResultModel>();

            foreach (var item in resultArray)
            {
                var subItemArray = item.Split(new[] { ',' });
                // Field index 2 holds the '&'-joined codes, and empty text gives null codes; each
                // entry needs at least three comma fields or indexing throws.
                var phenoCodeArray = string.IsNullOrEmpty(subItemArray[2]) ? null : subItemArray[2].Split(new[] { '&' });

                // 如果样本中包含多个菌株，则每条药敏表型前包含细菌的代码
                if (includeOrgCode && phenoCodeArray != null)
                {
                    // The leading organism code is stripped off; a field holding only "ORG" leaves
                    // an empty code array, which WritePhenotypeToDataTable reports as
                    // unrecognised.
                    var tmpArray = new string[phenoCodeArray.Length - 1];
                    Array.Copy(phenoCodeArray, 1, tmpArray, 0, phenoCodeArray.Length - 1);

                    var astPhenoResult = new ZalrerelAstPhenoResultModel
                    {
                        CardNo = subItemArray[0],
                        CardBarCode = subItemArray[1],
                        OrganismCode = phenoCodeArray[0],
                        PhenoCodes = tmpArray,
                    };
                    result.Add(astPhenoResult);
                }
                // 如果样本中只有 1 个菌株，则每条药敏表型前不包含细菌的代码，细菌代码取第一个鉴定结果的代码
                // An empty phenotype field also lands here, as an entry without codes.
                else
                {
                    var astPhenoResult = new ZalrerelAstPhenoResultModel
                    {
                        CardNo = subItemArray[0],
                        CardBarCode = subItemArray[1],
                        PhenoCodes = phenoCodeArray,
                    };
                    // A sample with one identification ties every phenotype to that
                    // identification's code; with no identifications OrganismCode stays unset and
                    // the phenotype matches no isolate.
                    if (sample.IdResults != null && sample.IdResults.Count > 0)
                    {
                        astPhenoResult.OrganismCode = sample.IdResults[0].IdResultCode;
                    }
                    result.Add(astPhenoResult);
                }
            }

            return result;
        }

        /// <summary>
        /// 转换“质谱识别结果”。
        /// </summary>
        /// <param name="sample"></param>
        /// <param name="writeLogEvent"></param>
        private void WriteIsolateInfoFromMsResult(ZalrerelSampleModel sample, WriteLogEvent writeLogEvent)
        {
            // Isolates are derived from the distinct organism codes in the drug results, not from
            // the MS list, so an MS organism without drug results gets no isolate; Distinct keeps
            // the order in which codes first appear.
            var orgCodeList = sample.AstDrugResults.Select(w => w.OrganismCode).Distinct().ToList();
            var isolateList = sample.Isolates;
            // IsolateNo counts only matched codes, so the numbering stays consecutive when a code
            // is skipped.
            int isolateNo = 1;

            foreach (var orgCode in orgCodeList)
            {
                // The first MS entry with that code supplies the name and type; the same name
                // fills both the local and the English organism name.
                var org = sample.MsResults.FirstOrDefault(w => w.IdResultCode == orgCode);
                if (org == null)
                {
                    writeLogEvent("错误", $"未在鉴定结果中发现已经做过药敏的细菌代码“{orgCode}”，样本号：{sample.SpecNum}，病历号：{sample.PatientId ?? sample.PatientNo}！", -1, -1, null);
                    continue;
                }

                var isolate = new ZalrerelIsolateModel
                {
                    IsolateNo = isolateNo++,
                    SpecNum = sample.SpecNum,
                    OrganismCode = orgCode,
                    OrganismName = org.IdResultName,
                    OrganismEnName = org.IdResultName,
                    OrganismType = org.OrganismType,
                    AstResults = sample.AstDrugResults.Where(w => w.OrganismCode == orgCode).ToList(),
                    AstPhenoResults = sample.AstPhenoResults.Where(w => w.OrganismCode == orgCode).ToList(),
                };
                isolateList.Add(isolate);
            }
        }

        /// <summary>
        /// 转换菌鉴定结果。
        /// </summary>
        /// <param name="sample"></param>
        /// <param name="writeLogEvent"></param>
        private void WriteIsolateInfoFromIdResult(ZalrerelSampleModel sample, WriteLogEvent writeLogEvent)
        {
            // Same grouping, matched against identification results; e.g. drug rows with codes A,
            // A, B, C and identifications for A and C give isolate 1 for A and isolate 2 for C,
            // while B is logged as unknown and dropped.
            var orgCodeList = sample.AstDrugResults.Select(w => w.OrganismCode).Distinct().ToList();
            var isolateList = sample.Isolates;
            int isolateNo = 1;

            foreach (var orgCode in orgCodeList)
            {
                var org = sample.IdResults.FirstOrDefault(w => w.IdResultCode == orgCode);
                if (org == null)
                {
                    writeLogEvent("错误", $"发现未知的细菌代码“{orgCode}”，样本号：{sample.SpecNum}，病历号：{sample.PatientId ?? sample.PatientNo}！", -1, -1, null);
                    continue;
                }

                var isolate = new ZalrerelIsolateModel
                {
                    IsolateNo = isolateNo++,
                    SpecNum = sample.SpecNum,
                    OrganismCode = orgCode,
                    OrganismName = org.IdResultName,
                    OrganismEnName = org.IdResultName,
                    OrganismType = org.OrganismType,
                    AstResults = sample.AstDrugResults.Where(w => w.OrganismCode == orgCode).ToList(),
                    AstPhenoResults = sample.AstPhenoResults.Where(w => w.OrganismCode == orgCode).ToList(),
                };
                isolateList.Add(isolate);
            }
        }

        /// <summary>
        /// 缓存已经抓取的原始数据。
        /// </summary>
        private string DumpData()
        {
            // 组织应用程序数据目录。
            DateTime now = DateTime.Now;
            // The day folder and the timestamp come from a single DateTime.Now read, so they
            // always agree; a run at 14:05:09 writes dl_schema_<day>_140509.xml and
            // dl_<day>_140509.xml under RawData\<day>\, with <day> as yyyyMMdd.
            string nowDate = now.ToString("yyyyMMdd");

            string timestamp = now.ToString("yyyyMMdd_HHmmss");
            // PluginPath is joined by plain concatenation, so it has to end with a path separator.
            string rawyDataCacheFolder = PluginConfig.PluginPath + "RawData\\" + nowDate + "\\";
            string schemaFileName = rawyDataCacheFolder + "dl_schema_" + timestamp + ".xml";
            string dataFileName = rawyDataCacheFolder + "dl_" + timestamp + ".xml";

            // 若数据目录不存在则创建。
            Directory.CreateDirectory(rawyDataCacheFolder);

            // 转储数据集和架构到文件。
            _rawData.WriteXmlSchema(schemaFileName);
            // Schema and data go to separate files, and reading the data back as a typed table
            // needs both; only the data file's path is returned.
            _rawData.WriteXml(dataFileName);

            return dataFileName;
        }

        /// <summary>
        /// 获取上次读取截止时间。
        /// </summary>
        /// <param name="configInfo"></param>
        /// <returns></returns>
        private DateTime GetIncrementDataTime(ZalrerelConfigInfo configInfo)
        {
            // Order of choice: the StartingTime saved by the last run, then DefaultStartingTime,
            // then this built-in literal.
            string lastTimeStr = "2022-10-01";

            if (!string.IsNullOrEmpty(configInfo.StartingTime))
            {
                lastTimeStr = configInfo.StartingTime;
            }
            else if (!string.IsNullOrEmpty(configInfo.DefaultStartingTime))
            {
                lastTimeStr = configInfo.DefaultStartingTime;
            }

            // If the chosen text does not parse, DateTime.Parse runs on the same text and throws
            // FormatException; RetrieveData then sets DataException before any count runs.
            if (DateTime.TryParse(lastTimeStr, out DateTime lastTime))
            {
                return lastTime;
            }
            else
            {
                return DateTime.Parse(lastTimeStr);
            }
        }

        /// <summary>
        /// 获取 MySQL 数据库指定时间以后的数据结果记录数。
        /// </summary>
        /// <param name="time">指定时间，如果为 NULL，则使用默认起始时间。</param>
        private long GetRawDataCount(DateTime? time, MySqlConnection sqlConn)
        {
            // Counts joined rows, so a sample with several result rows is counted once per result
            // row. The comparison is strict, so rows stamped exactly at the cut-off are not
            // counted.
            var sqlCmd = new MySqlCommand
            {
                CommandText = @"SELECT COUNT(*) AS Total FROM lis_application AS a INNER JOIN lis_result AS r ON a.SampleIndex = r.SampleIndex AND (a.SendDate > @lastReadTime OR a.UpdateDate > @lastReadTime OR r.UpdateDate > @lastReadTime)",
                Connection = sqlConn,
            };
            // A null time falls back to _defaultStartDate; RetrieveData always passes a value.
            sqlCmd.Parameters.Add("@lastReadTime", MySqlDbType.DateTime).Value = time.GetValueOrDefault(this._defaultStartDate);

            // COUNT(*) comes back as a boxed integer, which Convert.ToInt64 unboxes.
            return Convert.ToInt64(sqlCmd.ExecuteScalar());
        }

        /// <summary>
        /// 从 MySQL 数据库获取原始数据。
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private DataTable GetRawData(DateTime? time, MySqlConnection sqlConn)
        {
            // Same filter as the count, with a fixed order. The column aliases are the names
            // WriteSampleInfo reads, so renaming an alias needs the matching change there and in
            // the SpecCode query.
            var sqlCmd = new MySqlCommand
            {
                CommandText = @"SELECT
	a.SampleIndex, 
	a.SPEC_NUM AS SpecNum, 
	a.BTBarcode AS BtBarcode, 
	a.ASTBarcode AS AstBarcode, 
	a.PATIENT_ID AS PatientId, 
	a.PatientNo, 
	a.FULL_NAME AS FullName, 
	a.FIRST_NAME AS FirstName, 
	a.LAST_NAME AS LastName, 
	a.Birth, 
	a.AGE AS Age, 
	a.SEX AS Sex, 
	a.Purpose, 
	a.WARD AS Ward, 
	a.Specimen, 
	a.BedNo, 
	a.Diagnosis, 
	a.SpRequest, 
	a.Medication, 
	a.SuspectedBact, 
	a.Doctor, 
	a.AdviceNo, 
	a.ApplyDate, 
	a.SendDate, 
	a.Collector, 
	a.SPEC_DATE AS SpecDate, 
    a.ReceivedDate, 
	a.CollectPosition, 
	a.Updated, 
	a.UpdateDate, 
	a.CARSS_ReadDate AS CarssReadDate, 
	r.ID AS ResultId, 
	r.Prereport, 
	r.Remark, 
	r.BtResult, 
	r.IdResult, 
	r.MSResult, 
	r.AstDrugResult, 
	r.AstPhenoResult, 
	r.AstAdvice, 
	r.UuResult, 
	r.BgroupResult, 
	r.VaginResult, 
	r.ImmuneResult, 
	r.DATE_DATA AS DateData,
	r.NoBactResult,
	r.LIS_ReadDate AS SampleLisReadDate,
	r.CARSS_ReadDate AS SampleCarssReadDate,
	r.Updated AS SampleDataUpdated,
	r.UpdateDate AS SampleDataUpdateDate
 FROM lis_application AS a, lis_result AS r
WHERE a.SampleIndex = r.SampleIndex AND (a.SendDate > @lastReadTime OR a.UpdateDate > @lastReadTime OR r.UpdateDate > @lastReadTime)
ORDER BY a.UpdateDate, r.UpdateDate, a.SendDate, a.SampleIndex",
                Connection = sqlConn,
            };
            sqlCmd.Parameters.Add("@lastReadTime", MySqlDbType.DateTime).Value = time.GetValueOrDefault(_defaultStartDate);

            var result = this.RetrieveDataFromSqlCmd(sqlCmd);
            // The table needs a name because DataTable.WriteXml and WriteXmlSchema in DumpData
            // refuse to serialise an unnamed table.
            result.TableName = "t_dl";

            return result;
        }

        /// <summary>
        /// 从 MySQL 数据库获取原始数据（带“SpecCode”字段）。
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private DataTable GetRawDataWithSpecCode(DateTime? time, MySqlConnection sqlConn)
        {
            // Identical to GetRawData except that it also selects a.SpecCode; on a server without
            // that column it throws, and RetrieveData then falls back to GetRawData.
            var sqlCmd = new MySqlCommand
            {
                CommandText = @"SELECT
	a.SampleIndex, 
	a.SPEC_NUM AS SpecNum, 
	a.BTBarcode AS BtBarcode, 
	a.ASTBarcode AS AstBarcode, 
	a.PATIENT_ID AS PatientId, 
	a.PatientNo, 
	a.FULL_NAME AS FullName, 
	a.FIRST_NAME AS FirstName, 
	a.LAST_NAME AS LastName, 
	a.Birth, 
	a.AGE AS Age, 
	a.SEX AS Sex, 
	a.Purpose, 
	a.WARD AS Ward, 
    a.SpecCode,
    a.Specimen, 
	a.BedNo, 
	a.Diagnosis, 
	a.SpRequest, 
	a.Medication, 
	a.SuspectedBact, 
	a.Doctor, 
	a.AdviceNo, 
	a.ApplyDate, 
	a.SendDate, 
	a.Collector, 
	a.SPEC_DATE AS SpecDate, 
    a.ReceivedDate, 	
    a.CollectPosition, 
	a.Updated, 
	a.UpdateDate, 
	a.CARSS_ReadDate AS CarssReadDate, 
	r.ID AS ResultId, 
	r.Prereport, 
	r.Remark, 
	r.BtResult, 
	r.IdResult, 
	r.MSResult, 
	r.AstDrugResult, 
	r.AstPhenoResult, 
	r.AstAdvice, 
	r.UuResult, 
	r.BgroupResult, 
	r.VaginResult, 
	r.ImmuneResult, 
	r.DATE_DATA AS DateData,
	r.NoBactResult,
	r.LIS_ReadDate AS SampleLisReadDate,
	r.CARSS_ReadDate AS SampleCarssReadDate,
	r.Updated AS SampleDataUpdated,
	r.UpdateDate AS SampleDataUpdateDate
 FROM lis_application AS a, lis_result AS r
WHERE a.SampleIndex = r.SampleIndex AND (a.SendDate > @lastReadTime OR a.UpdateDate > @lastReadTime OR r.UpdateDate > @lastReadTime)
ORDER BY a.UpdateDate, r.UpdateDate, a.SendDate, a.SampleIndex",
                Connection = sqlConn,
            };
            sqlCmd.Parameters.Add("@lastReadTime", MySqlDbType.DateTime).Value = time.GetValueOrDefault(_defaultStartDate);

            var result = this.RetrieveDataFromSqlCmd(sqlCmd);
            result.TableName = "t_dl";

            return result;
        }

        /// <summary>
        /// 从 Sql 命令对象 获取数据。
        /// </summary>
        /// <param name="sqlCmd"></param>
        /// <returns></returns>
        private DataTable RetrieveDataFromSqlCmd(MySqlCommand sqlCmd)
        {
            // Fill leaves an already open connection open, so the caller's MySQL connection can be
            // reused for further commands.
            using (var sqlDataAdapter = new MySqlDataAdapter(sqlCmd))
            {
                DataTable dataTable = new DataTable();
                sqlDataAdapter.Fill(dataTable);

                return dataTable;
            }
        }

        /// <summary>
        /// 从 Sql 文本 获取数据。
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private DataTable RetrieveDataFromSqlText(string sqlText, MySqlConnection sqlConn)
        {
            // Variant of the method above that takes SQL text and a connection instead of a
            // prepared command.
            using (var sqlDataAdapter = new MySqlDataAdapter(sqlText, sqlConn))
            {
                DataTable dataTable = new DataTable();
                sqlDataAdapter.Fill(dataTable);

                return dataTable;
            }
        }

        /// <summary>
        /// 第2步，转换抓取的数据为标准格式。
        /// </summary>
        /// <returns></returns>
        private void ResolveData(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // When nothing was fetched, no transaction is started, no file record is written, and
            // neither the cut-off nor the read times change.
            if (_sampleList == null || _sampleList.Count == 0)
            {
                return;
            }

            // 通知状态改变
            _state = InstrumentConnectorState.Transmitting;
            progressEvent(_state, 1, 1);

            int listLength;

            var resolver = new ZalrerelDataResolver();

            listLength = _sampleList.Count;
            if (listLength > 0)
            {
                // The three code maps are reloaded on each run, so edits to the dictionary file
                // take effect on the next resolve.
                _dlAntiMapItems = _dlDictProvider.GetAntibioticMapDictionary(false);
                _dlOrganismMapItems = _dlDictProvider.GetOrganismMapDictionary(false);
                _dlSpecimenMapItems = _dlDictProvider.GetSpecimenMapDictionary(false);

                writeLogEvent("提示", $"发现 {listLength} 条样本数据需要解析，开始解析...", -1, -1, null);

                // Counters for the closing summary; codes 2, 8 and 9 all count as failures.
                int failedCount = 0;
                int addedCount = 0;
                int mergedCount = 0;

                // Every write of this run shares one SQLite transaction: the file record, each
                // master row and each detail row are committed together or rolled back together.
                using (SQLiteConnection userSqlConn = OpenUserDatabase())
                {
                    SQLiteTransaction userSqlTrans = userSqlConn.BeginTransaction();

                    try
                    {
                        var timeStart = Environment.TickCount;
                        // The file record is looked up by the data file's name, so a run that
                        // produced a file of the same name would update that record rather than
                        // add a new one.
                        var fileName = Path.GetFileName(this._dataFileName);
                        var fileCmd = new SQLiteCommand("SELECT * FROM T_INSTRUMENT_DATAFILE WHERE FILE_NAME = @fileName", userSqlConn);
                        fileCmd.Parameters.Add("@fileName", DbType.String).Value = fileName;
                        DbDataAdapter fileAdapter = this.BuildDataAdapter(fileCmd);
                        DataTable fileTable = new DataTable();
                        fileAdapter.Fill(fileTable);
                        // Fills the file row with name, size, SHA-1 hash and the first sample's
                        // ids, and returns its ID, which every new master row stores as FILE_ID.
                        string fileId = this.WriteFileInfoToDataTable(fileTable);
                        fileAdapter.Update(fileTable);
                        // Starting value of the cut-off for the next run; the loop below can only
                        // raise it.
                        var lastUpdateTime = new DateTime(2022, 10, 1);

                        for (int i = 0; i < listLength; i++)
                        {
                            // The time logged for each isolate is measured from the start of its
                            // sample, so a second isolate's figure includes the work on the first.
                            var now = Environment.TickCount;
                            var sampleItem = _sampleList[i];
                            // The read watermark is the latest SendDate, UpdateDate or result
                            // UpdateDate across all fetched samples, the three columns the fetch
                            // compares. Values that fail to parse are skipped. For example,
                            // sample A has SendDate 2024-03-01 08:00 and UpdateDate 2024-03-02
                            // 10:00, and sample B has UpdateDate 2024-03-01 12:00. The watermark
                            // becomes 2024-03-02 10:00. If no date parses, it stays at the
                            // starting value 2022-10-01.
                            if (DateTime.TryParse(sampleItem.SendDate, out DateTime d1) && (d1 > lastUpdateTime))
                            {
                                lastUpdateTime = d1;
                            }
                            if (DateTime.TryParse(sampleItem.UpdateDate, out DateTime d2) && (d2 > lastUpdateTime))
                            {
                                lastUpdateTime = d2;
                            }
                            if (DateTime.TryParse(sampleItem.SampleDataUpdateDate, out DateTime d3) && (d3 > lastUpdateTime))
                            {
                                lastUpdateTime = d3;
                            }

                            foreach (var isolateItem in sampleItem.Isolates)
                            {
                                // The sample's position i + 1 is passed as the series number used
                                // in specimen warnings; the call returns 0 for inserted, 1 for
                                // merged, 8 for an unknown organism and 9 for an unknown drug.
                                var result = this.WriteIsolateToDatabase(userSqlConn, userSqlTrans, fileId, sampleItem, isolateItem, i + 1, writeLogEvent, progressEvent);
                                var timeLen = Environment.TickCount - now;
                                // Thread.Sleep(0) gives the rest of the time slice to other ready
                                // threads.
                                Thread.Sleep(0);

                                // The log label prefers the patient id over the patient number,
                                // the same choice WriteIsolateToMasterRow makes for PATIENT_ID.
                                string pid = "";
                                if (!string.IsNullOrEmpty(sampleItem.PatientId))
                                {
                                    pid = "| 病历号：" + sampleItem.PatientId + " ";
                                }
                                else if (!string.IsNullOrEmpty(sampleItem.PatientNo))
                                {
                                    pid = "| 门诊号：" + sampleItem.PatientNo + " ";
                                }

                                var resultInfo = "样本号:" + sampleItem.SpecNum + " | 流水号:" + isolateItem.OrganismNo + " " + pid;
                                if (result == 0)
                                {
                                    addedCount++;
                                    writeLogEvent("成功", $"序号:{i + 1} - 耗时: {timeLen} 毫秒, {resultInfo}成功插入。", -1, -1, null);
                                }
                                else if (result == 1)
                                {
                                    mergedCount++;
                                    writeLogEvent("警告", $"序号:{i + 1} - 耗时: {timeLen} 毫秒, {resultInfo}成功合并。", -1, -1, null);
                                }
                                else if (result == 2)
                                {
                                    failedCount++;
                                    writeLogEvent("警告", $"序号:{i + 1} - 耗时: {timeLen} 毫秒, {resultInfo}无药敏结果，忽略！", -1, -1, null);
                                }
                                else if (result == 8)
                                {
                                    failedCount++;
                                    writeLogEvent("错误", $"[序号:{i + 1} - 耗时: {timeLen} 毫秒,无法识别细菌:{isolateItem.OrganismCode}-{isolateItem.OrganismName}！{resultInfo}！", -1, -1, null);
                                }
                                else if (result == 9)
                                {
                                    failedCount++;
                                    writeLogEvent("错误", $"[序号:{i + 1} - 耗时: {timeLen} 毫秒,个别抗生素无法识别！{resultInfo}！", -1, -1, null);
                                }
                            }

                            // 通知：完成状态变更。
                            progressEvent(InstrumentConnectorState.Transmitting, i + 1, listLength);

                            Thread.Sleep(0);
                        }

                        // The commit comes before the cut-off and read-time updates, so those
                        // happen only once the local rows are stored.
                        userSqlTrans.Commit();

                        // The saved value becomes the next run's StartingTime; because the fetch
                        // compares with '>', rows carrying exactly this time are not fetched
                        // again.
                        WriteLastUpdateTimeToConfig(lastUpdateTime);
                        // Read-time stamping opens its own MySQL connection, because the fetch
                        // connection was disposed at the end of step 1.
                        WriteCarssReadTime();

                        var timeSpan = Environment.TickCount - timeStart;
                        // Total time in seconds to one decimal and the per-sample average to two;
                        // e.g. 12345 ms over 50 samples gives 12.3 s and 0.25 s per sample.
                        var seconds = Math.Round(timeSpan * 1.0 / 1000.0, 1);
                        var avgSeconds = Math.Round(timeSpan * 1.0 / listLength / 1000.0, 2);
                        writeLogEvent("成功", $"成功！总耗时: {seconds} 秒，平均 {avgSeconds} 秒/条，共解析 {listLength} 条细菌数据{(addedCount > 0 ? $"，新增 {addedCount} 株细菌" : "")}{(mergedCount > 0 ? $"，合并 {mergedCount} 株细菌" : "")}{(failedCount > 0 ? $"，忽略 {failedCount} 个无药敏结果菌株" : "")}！", -1, -1, null);
                    }
                    catch
                    {
                        // Rollback undoes every row written in this run, and the rethrow lets
                        // Start report Result 3.
                        userSqlTrans.Rollback();
                        throw;
                    }
                }
            }
            else
            {
                writeLogEvent("提示", "未发现要解析数据文件。", -1, -1, null);
            }
        }

        /// <summary>
        /// 拆分数组为指定长度的子数组。
        /// </summary>
        /// <param name="array"></param>
        /// <param name="chunkSize"></param>
        private static List<string[]> SplitArrayIntoChunks(string[] array, int chunkSize)
        {
            // Slices the array into consecutive pieces of at most chunkSize: 250 ids with size 100
            // give pieces of 100, 100 and 50, and an empty array gives an empty list. chunkSize
            // must be positive or the loop never advances.
            List<string[]> chunks = new List<string[]>();
            for (int i = 0; i < array.Length; i += chunkSize)
            {
                int length = Math.Min(chunkSize, array.Length - i);
                string[] chunk = new string[length];
                Array.Copy(array, i, chunk, 0, length);
                chunks.Add(chunk);
            }
            return chunks;
        }

        /// <summary>
        /// 数据读取完毕时间回写至 CARSS 中间件。
        /// </summary>
        private void WriteCarssReadTime()
        {
            // The config is reread for the connection settings; every fetched SampleIndex is
            // stamped, including samples whose isolates failed to map.
            var jsonFileContent = File.ReadAllText(PluginConfig.ConfigFileName);
            var info = JsonConvert.DeserializeObject<ZalrerelConfigInfo>(jsonFileContent);
            var idArray = _sampleList.Select(w => w.SampleIndex.ToString()).ToArray();
            // Ids are sent in batches, so each IN list holds at most 100 ids.
            var idChunkArray = SplitArrayIntoChunks(idArray, 100);

            using (MySqlConnection ifcConn = this.BuildSqlClientInstanceFromJsonConfigFile(info))
            {
                try
                {
                    ifcConn.Open();

                    var dbTimeCmd = new MySqlCommand("SELECT CURRENT_TIMESTAMP", ifcConn);
                    // The read time comes from the database server's clock rather than the local
                    // one, and the same value is written for every batch.
                    var dbTime = (DateTime)dbTimeCmd.ExecuteScalar();

                    foreach (var idChunk in idChunkArray)
                    {
                        // The ids are 64-bit numbers turned to text, so the IN list consists of
                        // numbers separated by commas.
                        var commaDelimitedIdArray = string.Join(",", idChunk);

                        // For each batch, the application table and the result table get the same
                        // stamp.
                        var updateCmd1 = new MySqlCommand
                        {
                            CommandText = "UPDATE lis_application SET CARSS_ReadDate = @dbTime WHERE SampleIndex IN (" + commaDelimitedIdArray + ")",
                            Connection = ifcConn,
                        };
                        // The time is bound as a string in yyyy-MM-dd HH:mm:ss form rather than as
                        // a DateTime value.
                        updateCmd1.Parameters.Add("@dbTime", MySqlDbType.String).Value = dbTime.ToString("yyyy-MM-dd HH:mm:ss");
                        updateCmd1.ExecuteNonQuery();

                        var updateCmd2 = new MySqlCommand
                        {
                            CommandText = "UPDATE lis_result SET CARSS_ReadDate = @dbTime WHERE SampleIndex IN (" + commaDelimitedIdArray + ")",
                            Connection = ifcConn,
                        };
                        updateCmd2.Parameters.Add("@dbTime", MySqlDbType.String).Value = dbTime.ToString("yyyy-MM-dd HH:mm:ss");
                        updateCmd2.ExecuteNonQuery();
                    }
                }
                catch (Exception exc)
                {
                    // Any failure is wrapped with a fixed message; batches already executed stay
                    // updated, since no MySQL transaction is used here.
                    throw new Exception("无法将CARSS中间件读取时间更新至迪尔药敏仪器", exc);
                }
            }
        }

        /// <summary>
        /// 更新截止时间至配置文件。
        /// </summary>
        /// <param name="lastUpdateTime"></param>
        private void WriteLastUpdateTimeToConfig(DateTime lastUpdateTime)
        {
            string fileName = PluginConfig.ConfigFileName;
            string jsonContent = File.ReadAllText(fileName);
            var info = JsonConvert.DeserializeObject<ZalrerelConfigInfo>(jsonContent);
            // Only StartingTime is changed; the other properties are read and written back. The
            // yyyy-MM-dd HH:mm:ss format is the text GetIncrementDataTime parses on the next run.
            info.StartingTime = lastUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");
            File.WriteAllText(fileName, JsonConvert.SerializeObject(info, Formatting.Indented));
        }

        /// <summary>
        /// 获取本地结果数据库文件名。
        /// </summary>
        /// <returns></returns>
        private string GetUserDatabaseFileName()
        {
            // 组织应用程序数据目录。
            string FILE_PATH = Application.StartupPath + "\\UserData\\LabData.cdb";
            // The local result database is UserData\LabData.cdb under the folder of the host
            // executable.
            return FILE_PATH;
        }

        /// <summary>
        /// 打开本地结果数据库连接。
        /// </summary>
        private SQLiteConnection OpenUserDatabase()
        {
            // ResolveData begins a transaction on the result at once, so SqliteHelper.Open has to
            // return an open connection; ResolveData disposes it.
            return SqliteHelper.Open(this.GetUserDatabaseFileName());
        }

        /// <summary>
        /// Upserts one isolate: it finds the master row by ID_NUM, fills or creates it, replaces
        /// this instrument's detail rows and saves both tables. Return codes are checked in order:
        /// 8 for an unmapped organism, then 9 for an unmapped drug, then 1 for a merged row or 0
        /// for a new row. An unmapped organism therefore still saves its rows but is reported as 8.
        /// </summary>
        private int WriteIsolateToDatabase(
            SQLiteConnection sqlConn,
            SQLiteTransaction sqlTrans,
            string fileId,
            ZalrerelSampleModel sample,
            ZalrerelIsolateModel isolate,
            int seriesNumber,
            WriteLogEvent writeLogEvent,
            InstrumentConnectorProgressEvent progressEvent)
        {
            string idNum = isolate.OrganismNo;
            var metaDataCmd = new SQLiteCommand("SELECT * FROM T_DATA WHERE ID_NUM = @idNum", sqlConn, sqlTrans);
            metaDataCmd.Parameters.Add("@idNum", DbType.String).Value = idNum;
            SQLiteDataAdapter metaDataAdapter = this.BuildDataAdapter(metaDataCmd);
            DataTable metaDataTable = new DataTable();
            // Fill returns the number of rows read; more than zero means an earlier run already
            // stored this isolate number.
            var fillCount = metaDataAdapter.Fill(metaDataTable);
            var metaExisted = fillCount > 0; // 记录是否已经存在
            // The master row is filled before its ID is read, because for a new isolate this call
            // is what creates the row and its GUID.
            var result = this.WriteIsolateToDataTable(sample, isolate, fileId, metaDataTable, seriesNumber, writeLogEvent);
            // When several master rows share the ID_NUM, the first one is used.
            var metaDataId = metaDataTable.Rows[0]["ID"].ToString();

            if (metaExisted)
            {
                // Only details of this instrument mode that came from the instrument are deleted,
                // so rows taken from LIS or entered by hand stay attached to the master row.
                var detailCmd = new SQLiteCommand("DELETE FROM T_DATA_DETAILS WHERE DATA_ID = @dataId AND INSTRUMENT_MODE = 'DL' AND FROM_INSTRUMENT = 1", sqlConn, sqlTrans);
                detailCmd.Parameters.Add("@dataId", DbType.String).Value = metaDataId;
                detailCmd.ExecuteNonQuery();
            }

            List<string> unknownDrugInfoList = null;
            // Details are rebuilt only when the isolate has drug or phenotype results; otherwise
            // only the master row is saved, and for an existing row its old instrument details
            // stay deleted.
            if (isolate.AstResults.Any() || isolate.AstPhenoResults.Any())
            {
                var detailSelectCmd = new SQLiteCommand("SELECT * FROM T_DATA_DETAILS WHERE DATA_ID = @dataId", sqlConn);
                detailSelectCmd.Parameters.Add("@dataId", DbType.String).Value = metaDataId;
                DbDataAdapter detailAdapter = this.BuildDataAdapter(detailSelectCmd);
                DataTable detailDataTable = new DataTable();
                // The detail table is loaded after the delete, so it holds only the remaining LIS
                // and manual rows plus the rows added next.
                detailAdapter.Fill(detailDataTable);

                unknownDrugInfoList = this.WriteDetailsToDataTable(metaDataId, sample, isolate, isolate.AstResults, isolate.AstPhenoResults, detailDataTable, writeLogEvent);

                // The master row is saved before the details, so a new master row is in T_DATA
                // before the detail rows that carry its ID are inserted.
                metaDataAdapter.Update(metaDataTable);
                detailAdapter.Update(detailDataTable);
            }
            else
            {
                metaDataAdapter.Update(metaDataTable);
            }

            if (!result)
            {
                return 8;
            }

            if (unknownDrugInfoList != null && unknownDrugInfoList.Any())
            {
                return 9;
            }

            if (metaExisted)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Loads the master rows for one isolate number within the given transaction, through an
        /// adapter that can write changes back.
        /// </summary>
        private DataTable GetMasterDataByIdNum(SQLiteConnection sqlConn, SQLiteTransaction sqlTrans, string idNum)
        {
            var metaDataCmd = new SQLiteCommand("SELECT * FROM T_DATA WHERE ID_NUM = @idNum", sqlConn, sqlTrans);
            metaDataCmd.Parameters.Add("@idNum", DbType.String).Value = idNum;
            SQLiteDataAdapter metaDataAdapter = this.BuildDataAdapter(metaDataCmd);
            DataTable metaDataTable = new DataTable();
            metaDataAdapter.Fill(metaDataTable);

            return metaDataTable;
        }

        /// <summary>
        /// 根据 SQLite SqlCommand 创建 DataAdapter 并应用 CommandBuilder。
        /// </summary>
        /// <param name="sqlCmd"></param>
        /// <returns></returns>
        private SQLiteDataAdapter BuildDataAdapter(SQLiteCommand sqlCmd)
        {
            // Creating the command builder binds it to the adapter, so Update can generate INSERT,
            // UPDATE and DELETE statements from the SELECT, and the local variable is not needed
            // afterwards. The SELECT must return the table's key column for updates and deletes to
            // be generated.
            var result = new SQLiteDataAdapter(sqlCmd);
            var cb = new SQLiteCommandBuilder(result);

            return result;
        }

        /// <summary>
        /// 根据 SQL 文本创建 DataAdapter 并应用 CommandBuilder。
        /// </summary>
        /// <param name="sqlText"></param>
        /// <param name="sqlConn"></param>
        /// <returns></returns>
        private SQLiteDataAdapter BuildDataAdapter(string sqlText, SQLiteConnection sqlConn)
        {
            var result = new SQLiteDataAdapter(sqlText, sqlConn);
            var cb = new SQLiteCommandBuilder(result);

            return result;
        }

        /// <summary>
        /// 向药敏结果数据表写入数据。
        /// </summary>
        /// <param name="sample"></param>
        /// <param name="isolate"></param>
        /// <param name="astResultList"></param>
        /// <param name="phenotypeResultList"></param>
        /// <param name="dataTable"></param>
        private List<string> WriteDetailsToDataTable(string masterId, ZalrerelSampleModel sample, ZalrerelIsolateModel isolate, IList<ZalrerelAstDrugResultModel> astResultList, IList<ZalrerelAstPhenoResultModel> phenotypeResultList, DataTable dataTable, WriteLogEvent writeLogEvent)
        {
            // Display order starts at 10. Each written row advances it by 10 inside the writer,
            // and this method adds another 10 after each call, so three drug rows get 10, 30 and
            // 50. A phenotype entry with two codes after them gets 70 and 80, and the next entry
            // starts at 100.
            int displayOrder = 10;
            var result = new List<string>();

            // 写入药物结果数据
            foreach (var astResult in astResultList)
            {
                // A drug entry with a blank test value is skipped entirely: no detail row, no
                // unknown-drug message and no change to the display order.
                if (string.IsNullOrWhiteSpace(astResult.TestValue))
                {
                    continue;
                }

                if (!this.WriteAstResultToDataTable(dataTable, masterId, sample, isolate, astResult, writeLogEvent, ref displayOrder))
                {
                    // Each unmapped drug adds one message, and a non-empty list makes
                    // WriteIsolateToDatabase return 9.
                    result.Add("代码:" + astResult.DrugCode + "|名称:" + astResult.DrugCode + "无法识别！");
                }
                displayOrder += 10;
            }

            // 写入药敏表型数据
            foreach (var phenotypeResult in phenotypeResultList)
            {
                // Only a phenotype entry without codes returns false and adds a message; unknown
                // codes inside an entry are still written, with empty CAMS fields.
                if (!this.WritePhenotypeToDataTable(dataTable, masterId, sample, isolate, phenotypeResult, ref displayOrder))
                {
                    result.Add("特殊耐药表型无法识别！");
                }
                displayOrder += 10;
            }

            return result;
        }

        /// <summary>
        /// 向数据库写入一条药敏试验结果数据。
        /// </summary>
        /// <param name="detailDataTable"></param>
        /// <param name="masterId"></param>
        /// <param name="sample"></param>
        /// <param name="isolate"></param>
        /// <param name="astResult"></param>
        private bool WriteAstResultToDataTable(DataTable detailDataTable, string masterId, ZalrerelSampleModel sample, ZalrerelIsolateModel isolate, ZalrerelAstDrugResultModel astResult, WriteLogEvent writeLogEvent, ref int displayOrder)
        {
            // The row is added to the table before it is filled, so even an unmapped drug leaves a
            // detail row with its instrument code and value but no CAMS code; the false result
            // only reports it.
            bool result = true;

            DataRow row = detailDataTable.NewRow();
            detailDataTable.Rows.Add(row);

            row["DATA_ID"] = masterId;
            row["ID_NUM"] = isolate.OrganismNo;

            row["REVIEW_FLAG"] = "否";
            row["FROM_INSTRUMENT"] = 1;
            row["FROM_LIS"] = 0;
            row["FROM_MANUAL"] = 0;

            row["CREATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            row["SPECIMEN_NUM"] = sample.SpecNum;
            row["INSTRUMENT_MODE"] = "DL";

            row["CARD_MODE"] = DBNull.Value;

            row["INSTRUCMENT_ANTI_CODE"] = astResult.DrugCode;
            row["INSTRUCMENT_ANTI_NAME"] = astResult.DrugName;

            // The unit suffix picks the method and is then removed: "12MM" is lower-cased and
            // gives DISK with value "12", and "0.5μg" gives MIC with "0.5". "0.5μg/ml" does not
            // end in "μg", so it reaches the third branch and also becomes "0.5". Any other text
            // stays MIC with its value as is.
            string testValue = astResult.TestValue;
            if (!string.IsNullOrEmpty(testValue))
            {
                testValue = testValue.Trim().ToLower();

                if (testValue.EndsWith("mm"))
                {
                    row["METHOD"] = "DISK";
                    testValue = testValue.Replace("mm", "");
                }
                else if (testValue.EndsWith("μg"))
                {
                    row["METHOD"] = "MIC";
                    testValue = testValue.Replace("μg", "");
                }
                else if (testValue.EndsWith("μg/ml"))
                {
                    row["METHOD"] = "MIC";
                    testValue = testValue.Replace("μg/ml", "");
                }
                else
                {
                    row["METHOD"] = "MIC";
                }
            }
            else
            {
                row["METHOD"] = "MIC";
            }

            // Mapped drugs get the CAMS code and name. An entry flagged IsTest becomes DETECT with
            // the bare CAMS code as its standard field, overriding the method chosen from the
            // unit.
            if (_dlAntiMapItems.ContainsKey(astResult.DrugCode))
            {
                var antiMapItem = _dlAntiMapItems[astResult.DrugCode];
                row["ANTI_CODE"] = antiMapItem.CamsCode;
                row["ANTI_NAME"] = antiMapItem.CamsCnName;

                if (antiMapItem.IsTest)
                {
                    row["STD_FIELD_CODE"] = antiMapItem.CamsCode ?? "";
                    row["STD_FIELD_NAME"] = antiMapItem.CamsCnName ?? "";
                    row["METHOD"] = "DETECT";
                }
                else
                {
                    // 依据“METHOD”设置“STD_FIELD_CODE（标准字段代码）”字段
                    var method = row["METHOD"].ToString();

                    // The standard field code is the CAMS code plus a method suffix; e.g. a CAMS
                    // code X read as MIC gives X_NM.
                    if (method == "MIC")
                    {
                        row["STD_FIELD_CODE"] = antiMapItem.CamsCode + "_NM";
                        row["STD_FIELD_NAME"] = antiMapItem.CamsCnName + "（MIC法）";
                    }
                    else if (method == "DISK")
                    {
                        // 根据CAMS代码查找“METHOD_DISK”字段以获取标准纸片法药敏代码，解决错误代码问题。
                        if (_camsAntiDict.TryGetValue(antiMapItem.CamsCode, out DataRow camsAntiDictRow))
                        {
                            // For disk results, the METHOD_DISK column of the base-class CAMS
                            // antibiotic dictionary supplies the standard code when it is there.
                            // When the dictionary row is missing or that column is null, CamsCode
                            // plus _ND is used instead. Each path logs a warning.
                            if (camsAntiDictRow.IsNull("METHOD_DISK"))
                            {
                                row["STD_FIELD_CODE"] = antiMapItem.CamsCode + "_ND";
                                writeLogEvent("警告", $"流水号:{isolate.OrganismNo}，未找【{astResult.DrugCode}-{astResult.DrugName}】标准纸片法药敏字段代码！系统将采用【{astResult.DrugCode}_ND】进行命名，请您人工干预处理！", -1, -1, null);
                            }
                            else
                            {
                                var methodDisk = camsAntiDictRow["METHOD_DISK"].ToString();
                                row["STD_FIELD_CODE"] = methodDisk;
                                writeLogEvent("警告", $"流水号:{isolate.OrganismNo}，发现纸片法结果【{antiMapItem.CamsCode}-{antiMapItem.CamsCnName}】已自动将代码修正为【{methodDisk}】！", -1, -1, null);
                            }
                        }
                        else
                        {
                            row["STD_FIELD_CODE"] = antiMapItem.CamsCode + "_ND";
                            writeLogEvent("警告", $"流水号:{isolate.OrganismNo}，未找【{astResult.DrugCode}-{astResult.DrugName}】标准纸片法药敏字段代码！系统将采用【{astResult.DrugCode}_ND】进行命名，请您人工干预处理！", -1, -1, null);
                        }

                        row["STD_FIELD_NAME"] = antiMapItem.CamsCnName + "（纸片法）";
                    }
                    else if (method == "ETEST")
                    {
                        row["STD_FIELD_CODE"] = antiMapItem.CamsCode + "_NE";
                        row["STD_FIELD_NAME"] = antiMapItem.CamsCnName + "（ETEST法）";
                    }
                }
            }
            else
            {
                result = false;
            }

            // 当"浓度编码（药敏测定值）"字段存在时，则应去除后面的“/”及以后的内容，多药联合计算结果取前面的值。
            if (testValue.IndexOf("/") >= 0)
            {
                // A combination value keeps the part before the first slash, e.g. "4/76" becomes
                // "4"; this applies to mapped and unmapped drugs alike.
                testValue = testValue.Split('/')[0];
            }
            row["TEST_VALUE"] = testValue;
            row["TEST_RESULT"] = astResult.TestResult;

            row["DEDUCE_FLAG"] = 0;
            row["RELIABLE_FLAG"] = 0;
            // Rows from the instrument are stored as not deduced, not marked reliable, and needing
            // review.
            row["NEED_REVIEW"] = 1;

            row["DISPLAY_ORDER1"] = displayOrder;
            displayOrder += 10;

            return result;
        }

        /// <summary>
        /// 向数据库写入一条药敏试验结果数据。
        /// </summary>
        /// <param name="detailDataTable"></param>
        /// <param name="masterId"></param>
        /// <param name="sample"></param>
        /// <param name="isolate"></param>
        /// <param name="phenotypeResult"></param>
        private bool WritePhenotypeToDataTable(DataTable detailDataTable, string masterId, ZalrerelSampleModel sample, ZalrerelIsolateModel isolate, ZalrerelAstPhenoResultModel phenotypeResult, ref int displayOrder)
        {
            // An entry without codes writes nothing and returns false, which the caller records as
            // an unrecognised phenotype.
            if (phenotypeResult.PhenoCodes == null || phenotypeResult.PhenoCodes.Length == 0)
            {
                return false;
            }

            foreach (var phenoCode in phenotypeResult.PhenoCodes)
            {
                // 忽略 ICR 药物，ICR 药物的结果需要单独转换。
                if (phenoCode.Equals("ICR", StringComparison.CurrentCultureIgnoreCase) || phenoCode.Equals("无ICR", StringComparison.CurrentCultureIgnoreCase))
                {
                    // ICR markers are skipped here because WriteIsolateInfo has already turned the
                    // ICR drug rows into DETECT results.
                    continue;
                }

                // Unlike drug rows, a phenotype row is added to the table only after it has been
                // filled.
                var row = detailDataTable.NewRow();

                row["DATA_ID"] = masterId;
                row["ID_NUM"] = isolate.OrganismNo;

                row["METHOD"] = "DETECT";
                row["REVIEW_FLAG"] = "否";
                row["FROM_INSTRUMENT"] = 1;
                row["FROM_LIS"] = 0;
                row["FROM_MANUAL"] = 0;

                row["CREATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                row["SPECIMEN_NUM"] = sample.SpecNum;
                row["INSTRUMENT_MODE"] = "DL";

                // A mapped code takes the instrument and CAMS names from its map entry. An unknown
                // code is written with the raw code as both instrument code and name and with
                // empty CAMS fields, and it still counts as success.
                if (_dlAntiMapItems.TryGetValue(phenoCode, out InstrumentCamsAntiMapItem mapItem))
                {
                    row["INSTRUCMENT_ANTI_CODE"] = mapItem.InstrucmentCode;
                    row["INSTRUCMENT_ANTI_NAME"] = mapItem.InstrucmentCnName;

                    row["ANTI_CODE"] = mapItem.CamsCode;
                    row["ANTI_NAME"] = mapItem.CamsCnName;

                    row["STD_FIELD_CODE"] = mapItem.CamsCode ?? "";
                    row["STD_FIELD_NAME"] = mapItem.CamsCnName ?? "";
                }
                else
                {
                    row["INSTRUCMENT_ANTI_CODE"] = phenoCode;
                    row["INSTRUCMENT_ANTI_NAME"] = phenoCode;

                    row["ANTI_CODE"] = "";
                    row["ANTI_NAME"] = "";

                    row["STD_FIELD_CODE"] = "";
                    row["STD_FIELD_NAME"] = "";
                }

                // Each phenotype code that is listed is stored as a positive DETECT result.
                row["TEST_VALUE"] = "+";
                row["TEST_RESULT"] = "+";
                row["DEDUCE_FLAG"] = 0;
                row["RELIABLE_FLAG"] = 0;
                row["NEED_REVIEW"] = 1;

                row["DISPLAY_ORDER1"] = displayOrder;
                displayOrder += 10;

                detailDataTable.Rows.Add(row);
            }

            return true;
        }

        /// <summary>
        /// 写入微生物字典信息至标准的数据结果记录。
        /// </summary>
        /// <param name="isolate"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool WriteIsolateToDataTable(ZalrerelSampleModel sample, ZalrerelIsolateModel isolate, string fileId, DataTable dataTable, int seriesNumber, WriteLogEvent writeLogEvent)
        {
            // An empty table means a new isolate: the new row gets a 32-hex-digit lower-case GUID
            // as ID, the file ID when one is given, and zero LIS and manual flags. A row that
            // already exists is updated in place.
            if (dataTable.Rows.Count == 0)
            {
                var newRow = dataTable.NewRow();
                dataTable.Rows.Add(newRow);
                newRow["ID"] = Guid.NewGuid().ToString("N").ToLower();
                if (!string.IsNullOrEmpty(fileId))
                {
                    newRow["FILE_ID"] = fileId;
                }
                newRow["FROM_LIS"] = 0;
                newRow["FROM_MANUAL"] = 0;
            }

            // When the query returned several rows, only the first is filled.
            return this.WriteIsolateToMasterRow(sample, isolate, dataTable.Rows[0], seriesNumber, writeLogEvent);
        }

        /// <summary>
        /// 向指定的数据行中写主记录。
        /// </summary>
        /// <param name="sample">样本</param>
        /// <param name="isolate">菌株</param>
        /// <param name="row">数据记录</param>
        /// <returns></returns>
        private bool WriteIsolateToMasterRow(ZalrerelSampleModel sample, ZalrerelIsolateModel isolate, DataRow row, int seriesNumber, WriteLogEvent writeLogEvent)
        {
            // Fills the master row from the sample and the isolate and returns false only when the
            // organism code has no CAMS mapping; every other field is written regardless.
            bool result = true;

            row["INSTRUMENT_MAKER_CODE"] = "DL";
            row["FROM_INSTRUMENT"] = 1;
            // A row without CREATE_TIME is treated as new and gets one; otherwise only UPDATE_TIME
            // changes, so the first creation time is kept.
            if (row.IsNull("CREATE_TIME"))
            {
                row["CREATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                row["UPDATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            // The instrument UID joins the sample index, result id and isolate number with '-', so
            // 101, 55 and X give "101-55-X".
            row["INSTRUMENT_DATA_UID"] = $"{sample.SampleIndex}-{sample.SampleResultIndex}-{isolate.OrganismNo}";

            // 菌株编号和条码类型
            row["ID_NUM"] = isolate.OrganismNo;

            // 患者病历号
            if (!string.IsNullOrEmpty(sample.PatientId))
            {
                // PatientId wins over PatientNo, and when both are empty the existing PATIENT_ID
                // stays as it was.
                row["PATIENT_ID"] = sample.PatientId;
            }
            else if (!string.IsNullOrEmpty(sample.PatientNo))
            {
                row["PATIENT_ID"] = sample.PatientNo;
            }

            // 患者出生日期
            if (!string.IsNullOrWhiteSpace(sample.Birth))
            {
                // Birth must parse as a date: Convert.ToDateTime throws otherwise, which aborts
                // ResolveData and rolls back the whole run.
                row["PATIENT_BIRTH_DATE"] = Convert.ToDateTime(sample.Birth).ToString("yyyy-MM-dd");
            }

            // 患者姓名
            if (!string.IsNullOrEmpty(sample.FullName))
            {
                row["PATIENT_FULL_NAME"] = sample.FullName;
            }
            else if (!string.IsNullOrEmpty(sample.LastName) && !string.IsNullOrEmpty(sample.FirstName))
            {
                // Last and first names are joined with no separator.
                row["PATIENT_FULL_NAME"] = sample.LastName + sample.FirstName;
            }
            else if (!string.IsNullOrEmpty(sample.LastName))
            {
                row["PATIENT_FULL_NAME"] = sample.LastName;
            }
            else if (!string.IsNullOrEmpty(sample.FirstName))
            {
                row["PATIENT_FULL_NAME"] = sample.FirstName;
            }

            // 样本号
            if (!string.IsNullOrEmpty(sample.SpecNum))
            {
                row["SPECIMEN_NUM"] = sample.SpecNum;
            }

            // 采样日期
            if (!string.IsNullOrWhiteSpace(sample.SpecDate))
            {
                // Collection and receive dates are normalised to yyyy-MM-dd HH:mm:ss and, like the
                // birth date, must parse or the run aborts.
                row["SPECIMEN_COLLECTION_DATE"] = Convert.ToDateTime(sample.SpecDate).ToString("yyyy-MM-dd HH:mm:ss");
            }

            // 接收日期
            if (!string.IsNullOrWhiteSpace(sample.ReceivedDate))
            {
                row["SPECIMEN_CHECKIN_DATE"] = Convert.ToDateTime(sample.ReceivedDate).ToString("yyyy-MM-dd HH:mm:ss");
            }

            // 患者性别
            if (!string.IsNullOrEmpty(sample.Sex))
            {
                row["PATIENT_SEX"] = sample.Sex;
            }

            // The age is computed from birth and specimen dates only when the stored age is blank
            // or a zero such as "0" or "0y" and both dates are present; otherwise the stored text
            // is split into number and unit below.
            var ageComputed = false;
            if (string.IsNullOrWhiteSpace(sample.Age) || sample.Age == "0" || sample.Age == "0y" || sample.Age == "0m" || sample.Age == "0w" || sample.Age == "0d" || sample.Age == "0h")
            {
                if (!string.IsNullOrWhiteSpace(sample.SpecDate) && !string.IsNullOrWhiteSpace(sample.Birth))
                {
                    var birthDate = Convert.ToDateTime(sample.Birth);
                    var currentDate = Convert.ToDateTime(sample.SpecDate);
                    // ageComputed stops the text parsing below from overwriting the computed age.
                    this.ComputeAndWritePatientAge(row, birthDate, currentDate);
                    ageComputed = true;
                }
            }

            if (!ageComputed && !string.IsNullOrWhiteSpace(sample.Age))
            {
                // 患者年龄单位
                var ageUnit = Regex.Replace(sample.Age, _AGE_NUMBERS, "");
                if (string.IsNullOrWhiteSpace(ageUnit))
                {
                    ageUnit = "y";
                }

                // 患者年龄
                var age = Regex.Replace(sample.Age, _AGE_UNIT, "");
                // Text that still holds other characters once the unit letters are gone, such as
                // "3Y", fails int.TryParse and writes no age. The stripped text, not the parsed
                // integer, is what gets stored.
                if (!string.IsNullOrWhiteSpace(age) && int.TryParse(age, out int i))
                {
                    row["PATIENT_AGE"] = age;
                    row["PATIENT_AGE_UNIT"] = ageUnit;
                    // Zero ages that get here because no dates were available to compute from are
                    // typed PED; every other age gets its type from AgeTypeHelper.
                    if (sample.Age == "0" || sample.Age == "00" || sample.Age == "000" || sample.Age == "0y" || sample.Age == "00y" || sample.Age == "000y" || sample.Age == "0d" || sample.Age == "00d" || sample.Age == "000d" || sample.Age == "0w" || sample.Age == "00w" || sample.Age == "000w" || sample.Age == "0m" || sample.Age == "00m" || sample.Age == "000m")
                    {
                        row["PATIENT_AGE_TYPE"] = "PED";
                    }
                    else
                    {
                        var ageType = AgeTypeHelper.GetAgeTypeByAgeValue(sample.Age);
                        row["PATIENT_AGE_TYPE"] = ageType;
                    }
                }
            }

            // 报告日期
            if (!string.IsNullOrWhiteSpace(sample.DateData) && DateTime.TryParse(sample.DateData, out DateTime dt))
            {
                // Only a report date that parses is written, reduced to yyyy-MM-dd.
                row["REPORT_DATE"] = dt.ToString("yyyy-MM-dd");
            }

            // 科室编号(科别代码)
            if (!string.IsNullOrEmpty(sample.Ward))
            {
                // The ward text fills the location code, name and local name alike.
                row["LOCATION_CODE"] = sample.Ward;
                row["LOCATION_NAME"] = sample.Ward;
                row["LOCATION_LOCALNAME"] = sample.Ward;
            }

            // 写入标本信息
            if (string.IsNullOrEmpty(sample.SpecCode))
            {
                if (!string.IsNullOrEmpty(sample.Specimen))
                {
                    // Without a SpecCode, the specimen name itself is the map key; an unmapped
                    // name is stored as both names with a warning, and SPECIMEN_CODE is left
                    // unset.
                    if (_dlSpecimenMapItems.TryGetValue(sample.Specimen, out InstrumentCamsSpecimenMapItem mapItem))
                    {
                        row["SPECIMEN_CODE"] = mapItem.CamsCode;
                        row["SPECIMEN_NAME"] = mapItem.CamsCnName;
                        row["SPECIMEN_LOCALNAME"] = mapItem.CamsEnName;
                    }
                    else
                    {
                        row["SPECIMEN_NAME"] = sample.Specimen;
                        row["SPECIMEN_LOCALNAME"] = sample.Specimen;
                        writeLogEvent("警告", $"序号:{seriesNumber} - 标本代码为空，且未找到与标本名称“{sample.Specimen}”相对应的代码。", -1, -1, null);
                    }
                }
            }
            else
            {
                // With a SpecCode, the lower-cased code is the key, and the local name prefers the
                // sample's specimen text over the CAMS name. An unmapped code is stored as it is,
                // with the specimen text as both names and no warning.
                if (_dlSpecimenMapItems.TryGetValue(sample.SpecCode.ToLower(), out InstrumentCamsSpecimenMapItem mapItem))
                {
                    row["SPECIMEN_CODE"] = mapItem.CamsCode;
                    row["SPECIMEN_NAME"] = mapItem.CamsCnName;
                    if (string.IsNullOrEmpty(sample.Specimen))
                    {
                        row["SPECIMEN_LOCALNAME"] = mapItem.CamsCnName;
                    }
                    else
                    {
                        row["SPECIMEN_LOCALNAME"] = sample.Specimen;
                    }
                }
                else
                {
                    row["SPECIMEN_CODE"] = sample.SpecCode;
                    row["SPECIMEN_NAME"] = sample.Specimen;
                    row["SPECIMEN_LOCALNAME"] = sample.Specimen;
                }
            }

            row["ORGANISM_NUM"] = isolate.OrganismNo;
            string insOrgCode = isolate.OrganismCode;
            string insOrgName = isolate.OrganismName;
            // The instrument's organism code and name are stored even when the mapping fails.
            row["INS_ORGANISM_CODE"] = insOrgCode;
            row["INS_ORGANISM_NAME"] = insOrgName;

            if (_dlOrganismMapItems.ContainsKey(insOrgCode))
            {
                var mapItem = _dlOrganismMapItems[insOrgCode];
                row["ORGANISM_CODE"] = mapItem.CamsCode;
                row["ORGANISM_NAME"] = mapItem.CamsEnName;
                row["ORGANISM_LOCALNAME"] = mapItem.CamsCnName;

                // ORGANISM_TYPE comes from the base-class CAMS organism dictionary and is set only
                // when the mapped code is found in it.
                if (_camsOrganismDict.TryGetValue(mapItem.CamsCode, out DataRow camsOrgDictRow))
                {
                    row["ORGANISM_TYPE"] = camsOrgDictRow["ORG_TYPE"];
                }
            }
            else
            {
                result = false;
            }

            // 诊断说明
            if (!string.IsNullOrEmpty(sample.Diagnosis))
            {
                row["DIAGNOSIS"] = sample.Diagnosis;
            }

            // 测试方式
            row["INSTRUMENT_MODE"] = "DL";

            row["INSTRUMENT_SERIAL_NO"] = "";

            // Card type, barcode and card number come from the isolate's first drug result; an
            // isolate without drug results leaves these fields as they were.
            if (isolate.AstResults.Count > 0)
            {
                var astResult = isolate.AstResults[0];
                // 卡片代码
                row["CARD_MODE"] = astResult.CardType;

                // 卡片条码
                row["CARD_BAR_CODE"] = astResult.CardBarCode;

                // 卡片号
                row["CARD_LOT_NUMBER"] = astResult.CardNo;
            }

            //写入唯一校验码
            string keyString = $"{row["PATIENT_ID"]}_{row["PATIENT_FULL_NAME"]}_{row["SPECIMEN_NUM"]}_{row["SPECIMEN_CHECKIN_DATE"]}_{row["SPECIMEN_CODE"]}_{row["SPECIMEN_NAME"]}_{row["ORGANISM_CODE"]}_{row["ORGANISM_NAME"]}_{row["ORGANISM_LOCALNAME"]}_{row["SPECIMEN_NUM"]}";
            // The key string joins ten fields with '_', with SPECIMEN_NUM appearing twice, and
            // null fields become empty text. Its SHA-1 is stored as 40 upper-case hex digits, so a
            // change in any of these fields changes the hash.
            string hashCode = this.GetStringHashCode(keyString);
            row["KEYDATA_HASHCODE"] = hashCode;

            return result;
        }

        /// <summary>
        /// 根据出生日期和当前日期计算患者年龄及年龄单位。
        /// </summary>
        /// <param name="row"></param>
        /// <param name="birthDate"></param>
        /// <param name="currentDate"></param>
        private void ComputeAndWritePatientAge(DataRow row, DateTime birthDate, DateTime currentDate)
        {
            // TotalDays is fractional, so a stored day count can include a fraction of a day.
            var ts = currentDate - birthDate;
            var d = ts.TotalDays;

            // Up to 28 days is typed "new" and stored in days, with a zero-day gap written as 1;
            // up to 99 days is "ped", also in days.
            if (d <= 28)
            {
                row["PATIENT_AGE"] = d == 0 ? 1 : d;
                row["PATIENT_AGE_UNIT"] = "d";
                row["PATIENT_AGE_TYPE"] = "new";
            }
            else if (d <= 99)
            {
                row["PATIENT_AGE"] = d;
                row["PATIENT_AGE_UNIT"] = "d";
                row["PATIENT_AGE_TYPE"] = "ped";
            }
            else if (birthDate.AddYears(14) > currentDate)
            {
                // Under 14 full years is "ped" in years. Past 99 days but still within the birth's
                // calendar year gives 1 year, e.g. 200 days within one year.
                if (currentDate.Year == birthDate.Year)
                {
                    row["PATIENT_AGE"] = 1;
                    row["PATIENT_AGE_UNIT"] = "y";
                    row["PATIENT_AGE_TYPE"] = "ped";
                }
                else
                {
                    // Years are the difference of calendar years, not completed years: a
                    // late-December birth and a specimen 375 days later, in early January two
                    // calendar years on, gives 2 y.
                    row["PATIENT_AGE"] = currentDate.Year - birthDate.Year;
                    row["PATIENT_AGE_UNIT"] = "y";
                    row["PATIENT_AGE_TYPE"] = "ped";
                }
            }
            else if (birthDate.AddYears(65) > currentDate)
            {
                // From 14 to under 65 full years is "adu", and 65 or more is "ger"; both store the
                // calendar-year difference.
                row["PATIENT_AGE"] = currentDate.Year - birthDate.Year;
                row["PATIENT_AGE_UNIT"] = "y";
                row["PATIENT_AGE_TYPE"] = "adu";
            }
            else
            {
                row["PATIENT_AGE"] = currentDate.Year - birthDate.Year;
                row["PATIENT_AGE_UNIT"] = "y";
                row["PATIENT_AGE_TYPE"] = "ger";
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the text with SHA-1 and returns 40 upper-case hex digits
        /// without dashes.
        /// </summary>
        private string GetStringHashCode(string value)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);

            SHA1 sha = System.Security.Cryptography.SHA1.Create();
            byte[] result2 = sha.ComputeHash(bytes);

            return BitConverter.ToString(result2).Replace("-", "");
        }

        /// <summary>
        /// 写入文件信息至标准的数据结果记录。
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns>文件 ID。</returns>
        private string WriteFileInfoToDataTable(DataTable dataTable)
        {
            // Reuses the file row found by name or adds one with a new GUID; either way, the
            // fields below are overwritten with this run's file details.
            DataRow row;

            if (dataTable.Rows.Count > 0)
            {
                row = dataTable.Rows[0];
            }
            else
            {
                row = dataTable.NewRow();
                dataTable.Rows.Add(row);
                row["ID"] = Guid.NewGuid().ToString("N").ToLower();
            }

            string fileId = row["ID"].ToString();

            // The file UID comes from the first sample alone, as SampleIndex|ResultId|SpecNum,
            // e.g. "101|55|S1"; ResolveData has already returned when the list is empty.
            var sampleItem = _sampleList[0];

            row["UID"] = $"{sampleItem.SampleIndex}|{sampleItem.SampleResultIndex}|{sampleItem.SpecNum}";

            string fileName = Path.GetFileName(_dataFileName);
            long fileSize;
            string hashCode;
            // The data file is opened once with shared read access to take both its length and its
            // SHA-1 hash.
            using (var fs = File.Open(_dataFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                fileSize = fs.Length;
                hashCode = this.GetFileHashCode(fs);
            }

            row["FILE_NAME"] = fileName;
            row["FILE_HASHCODE"] = hashCode;
            row["FILE_SIZE"] = fileSize;
            row["FILE_FORMAT"] = "XML";
            row["FILE_RECEVIE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            row["FILE_PATH"] = Path.GetFullPath(_dataFileName);
            // The file is marked as processed when it is registered, before its samples are
            // written; a rollback removes this row along with them.
            row["PROCESS_STATE"] = 1;
            row["PROCESS_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            return fileId;
        }

        private string GetFileHashCode(FileStream fs)
        {
            // Hashes the stream from its current position, which is the start, since the caller
            // has just opened the file.
            SHA1 sha = System.Security.Cryptography.SHA1.Create();
            byte[] result2 = sha.ComputeHash(fs);

            return BitConverter.ToString(result2).Replace("-", "");
        }
    }
}
