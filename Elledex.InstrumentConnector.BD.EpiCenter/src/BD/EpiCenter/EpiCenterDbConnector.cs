/*
 * Pulls new antimicrobial susceptibility data from the instrument's SQL Server database and
 * imports it into the local SQLite user database. Start runs two phases in order. RetrieveData
 * opens the server connection, counts and fetches isolates, test results and resistance-mechanism
 * results changed after a saved start time, and dumps the three tables to XML files. ResolveData
 * then maps each isolate and its results onto T_DATA and T_DATA_DETAILS rows inside one
 * transaction. The fetched DataTables, the dump file path and the mapping dictionaries are
 * instance fields shared by both phases, so ResolveData relies on RetrieveData having just run.
 * After a successful import, the newest isolate update time is written back to the config, so the
 * next run continues from that point.
 */
using Elledex.InstrumentConnector.BD.EpiCenter.Models;
using Elledex.InstrumentConnector.Models;
using Elledex.Plugins.Core;
using Elledex.Sqlite;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Elledex.InstrumentConnector.BD.EpiCenter
{
    /// <summary>
    /// Implements the base connector contract: registration, state, start, close and config access.
    /// All per-run data sits in the instance fields below; RetrieveData fills them and ResolveData
    /// consumes them.
    /// </summary>
    public class EpiCenterDbConnector : BaseInstrumentConnector
    {
        /// <summary>
        /// Current phase of the run, set at each step of RetrieveData, ResolveData and Close and
        /// passed to progressEvent; GetState returns it.
        /// </summary>
        private InstrumentConnectorState _state;
        /// <summary>
        /// Source of the antibiotic and organism mapping dictionaries, created once in the
        /// constructor from the plugin's dictionary file.
        /// </summary>
        private IInstrumentDictionaryProvider _dictProvider;

        /// <summary>
        /// Maps an instrument antibiotic or resistance-mechanism code to its local code and names.
        /// It is reloaded at the start of each ResolveData, and both MIC and DETECT detail rows
        /// look up their instrument code here.
        /// </summary>
        private IDictionary<string, InstrumentCamsAntiMapItem> _antiMapItems;
        /// <summary>
        /// Maps an instrument organism code to the local organism. An isolate whose OrganismCode
        /// has no entry is still saved, but is reported with status 8.
        /// </summary>
        private IDictionary<string, InstrumentCamsOrganismMapItem> _organismMapItems;

        /// <summary>
        /// Isolate rows fetched in LastUpdateDT order. ResolveData walks them in that order and
        /// takes the last row's time as the next start time.
        /// </summary>
        private DataTable _isolateData;
        /// <summary>
        /// Test result rows for the fetched time window; ResolveData picks out each isolate's rows
        /// by IsolateCd.
        /// </summary>
        private DataTable _isolateTestResultData;
        /// <summary>
        /// Resistance-mechanism rows for the same window, matched to isolates by IsolateCd and
        /// written as DETECT details.
        /// </summary>
        private DataTable _isolateSpecialTestResultData;

        /// <summary>
        /// Full path of the isolate XML written by DumpData. ResolveData records its file name,
        /// size and SHA-1 hash as the source file of the import.
        /// </summary>
        private string _dataFileName;

        /// <summary>
        /// Mechanism codes in this set are stored with a negative '-' result; every other mapped
        /// mechanism code is stored as '+'.
        /// </summary>
        private HashSet<string> _negativeSpecialTestResultCodes = new HashSet<string>(
            new string[] { "RM_NEG_ESBL", "RM_NEG_GP_BL" }
        );

        private HashSet<string> _carbapenemSpecialTestResultCodes = new HashSet<string>(
            new string[] { "RM_CP", "RM_MBL", "RM_CACP", "RM_CBCP", "RM_CDCP" }
        );

        /// <summary>
        /// Antibiotic codes in this set are skipped without being counted as unrecognised, so they
        /// add no detail row and never cause status 9.
        /// </summary>
        private HashSet<string> _ignoreAntiCodes = new HashSet<string>(
            new string[] { "AXC" }
        );

        /// <summary>
        /// Builds the registration info and the dictionary provider up front; the mapping
        /// dictionaries themselves are only read later, in ResolveData.
        /// </summary>
        public EpiCenterDbConnector() : base()
        {
            _registerInfo = BuildRegisterInfoInstance();

            _dictProvider = new EpiCenterDictionaryProvider(PluginConfig.DictFileName);
        }

        /// <summary>
        /// 初始化自定义型式的连接器注册信息。
        /// </summary>
        /// <returns></returns>
        protected override InstrumentConnectorRegisterInfo BuildRegisterInfoInstance()
        {
            // CheckNum is derived from the other registration fields, so it is computed only after
            // all of them are set.
            InstrumentConnectorRegisterInfo registerInfo = new InstrumentConnectorRegisterInfo
            {
                Id = new Guid("AA0CBF18-B953-4792-A567-D5F03955B60C"),
                Code = "BD.EpiCenter",
                Name = "BD-EpiCenter药敏系统连接器",
                InstrumentName = "BD-EpiCenter",
                Provider = "Contoso Lab Systems",
                PublishDate = new DateTime(2023, 7, 20),
                Version = "1.0.3.0"
            };

            registerInfo.CheckNum = BuildCheckNum(registerInfo);

            return registerInfo;
        }

        /// <summary>
        /// Returns the phase last set; before the first Start it holds the enum's default value.
        /// </summary>
        public override InstrumentConnectorState GetState()
        {
            return _state;
        }

        /// <summary>
        /// 启动连接器程序。
        /// </summary>
        /// <param name="writeLogEvent">日志书写回调函数。</param>
        /// <param name="progressEvent">进度回馈回调函数。</param>
        /// <returns></returns>
        public override InstrumentConnectorResult Start(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // Retrieval and import have separate try blocks so callers can tell the failures
            // apart. Result 1 means fetching from the host failed, Result 3 means the import
            // failed, and Result 0 means both phases finished, including a run that found nothing
            // new.
            try
            {
                RetrieveData(writeLogEvent, progressEvent);
            }
            catch (Exception ex)
            {
                // Only a generic message is logged here; the exception text is carried in the
                // returned Message, and the exception itself in Data.
                writeLogEvent.Invoke(
                    "错误", 
                    "从 BD EpiCenter 主机获取数据的过程中发生错误！", 
                    -1,
                    -1);

                return new InstrumentConnectorResult { Result = 1, Message = ex.Message, Data = ex };
            }

            try
            {
                // ResolveData runs only after a successful retrieval, so the tables and dump file
                // it reads all come from this run.
                ResolveData(writeLogEvent, progressEvent);
                writeLogEvent.Invoke(
                    "成功", 
                    "- OK - 所有数据解析完毕。",
                    -1, 
                    -1);
            }
            catch (Exception ex)
            {
                writeLogEvent.Invoke(
                    "错误", 
                    "解析数据的过程中发生错误！原因：" + ex.Message, 
                    -1, 
                    -1);

                return new InstrumentConnectorResult { Result = 3, Message = ex.Message, Data = ex };
            }

            return new InstrumentConnectorResult { Result = 0 };
        }

        public override InstrumentConnectorResult Close(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // Only the state changes here. The server and SQLite connections are opened and
            // disposed inside RetrieveData and ResolveData, so no connection stays open between
            // calls.
            _state = InstrumentConnectorState.Closed;
            writeLogEvent.Invoke("提示", "连接器已经关闭。", -1, -1);
            progressEvent.Invoke(_state, 1, 1);

            return new InstrumentConnectorResult { Result = 0 };
        }

        public override InstrumentConnectorConfig ReadConfig()
        {
            // The JSON is read from disk on each call. Changes written by WriteConfig, or by a
            // finished import through WriteLastUpdateTimeToConfig, are therefore seen at once.
            string jsonText = File.ReadAllText(PluginConfig.ConfigFileName);
            EpiCenterConfigInfo cfgInfo = JsonConvert.DeserializeObject<EpiCenterConfigInfo>(jsonText);

            var config = new InstrumentConnectorConfig
            {
                Items = cfgInfo.GetKeyValueDictionary()
            };

            return config;
        }

        public override void WriteConfig(InstrumentConnectorConfig config)
        {
            string configFileName = PluginConfig.ConfigFileName;
            // The current file is loaded first so the edited items are applied onto its existing
            // contents before the whole file is rewritten, indented.
            string jsonText = File.ReadAllText(configFileName);
            EpiCenterConfigInfo cfgInfo = JsonConvert.DeserializeObject<EpiCenterConfigInfo>(jsonText);
            cfgInfo.SetFromKeyValueDictionary(config.Items);

            jsonText = JsonConvert.SerializeObject(cfgInfo, Formatting.Indented);

            File.WriteAllText(configFileName, jsonText);
        }

        /// <summary>
        /// Creates the connection without opening it. RetrieveData opens it inside its own try
        /// block so a connection failure can be reported together with the target host.
        /// </summary>
        private SqlConnection BuildSqlClientInstanceFromJsonConfigFile(EpiCenterConfigInfo config)
        {
            string connectionString = config.DbServer.GetDbConnectionString();
            var sqlConn = new SqlConnection(connectionString);

            return sqlConn;
        }

        /// <summary>
        /// 从 BD EpiCenter 主机抓取药敏相关数据。
        /// </summary>
        /// <param name="writeLogEvent"></param>
        /// <param name="progressEvent"></param>
        private void RetrieveData(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // The config file is read after this point, so a missing or unreadable config also
            // reaches Start as a retrieval failure with Result 1.
            _state = InstrumentConnectorState.Waitting;
            progressEvent.Invoke(_state, 1, 1);

            // The config is parsed here for the server settings and the saved start time,
            // separately from ReadConfig.
            string jsonText = File.ReadAllText(PluginConfig.ConfigFileName);
            EpiCenterConfigInfo configInfo = JsonConvert.DeserializeObject<EpiCenterConfigInfo>(jsonText);

            // The using block disposes the connection on every path, including both rethrows
            // below.
            using (SqlConnection sqlConnection = BuildSqlClientInstanceFromJsonConfigFile(configInfo))
            {
                try
                {
                    sqlConnection.Open();

                    // The tables are cleared before fetching. A run that finds no isolates
                    // therefore leaves _isolateData null, and ResolveData returns at once instead
                    // of importing the previous run's rows again.
                    _isolateData = null;
                    _isolateTestResultData = null;
                    _isolateSpecialTestResultData = null;

                    _state = InstrumentConnectorState.Connected;
                    progressEvent.Invoke(_state, 1, 1);
                }
                catch (Exception ex)
                {
                    _state = InstrumentConnectorState.Disconnected;
                    writeLogEvent.Invoke("错误", "无法连接 EpiCenter 主机！", -1, -1);
                    progressEvent.Invoke(_state, 1, 1);

                    // The message includes the host, adds the port only when it is positive and
                    // the timeout only when it is set and positive, and always masks the password
                    // with asterisks. For example, host db01 with port 1433 and no timeout gives
                    // 'db01:1433 ,凭据:user|******'. The original exception is kept as the inner
                    // exception.
                    throw new Exception(
                        "无法连接 EpiCenter 主机: " +
                        configInfo.DbServer.Host +
                        (configInfo.DbServer.Port <= 0 ? "" : ":" + configInfo.DbServer.Port.ToString()) +
                        " ,凭据:" +
                        configInfo.DbServer.Username +
                        "|" +
                        "******" +
                        (configInfo.DbServer.Timeout == null || configInfo.DbServer.Timeout <= 0 ? "" : $"，Timeout参数:{configInfo.DbServer.Timeout}秒"), ex);
                }

                try
                {
                    writeLogEvent.Invoke("提示", "连接成功...", -1, -1);

                    // 开始抓取数据
                    _state = InstrumentConnectorState.Grabbing;
                    writeLogEvent.Invoke("提示", "正在评估需要抓取的细菌数据量...", -1, -1);
                    progressEvent.Invoke(_state, 1, 1);

                    // All six queries below take this same time, so the logged counts and the
                    // three fetched tables cover the same update window.
                    DateTime time = GetIncrementDataTime(configInfo);
                    long isolateCount = GetIsolateCount(time, sqlConnection);
                    long isolateTestResultCount = 0;
                    long isolateSpecialTestResultCount = 0;

                    // With no isolates nothing is fetched or dumped and _dataFileName keeps its
                    // earlier value; ResolveData stops at its empty-data check before it would use
                    // that value.
                    if (isolateCount == 0)
                    {
                        writeLogEvent.Invoke("提示", "未发现任何需要抓取的数据。", -1, -1);
                    }
                    else
                    {
                        writeLogEvent.Invoke("提示", $"共发现 {isolateCount} 株细菌基本信息，正在抓取...", -1, -1);
                        progressEvent.Invoke(_state, 1, 1);

                        // The isolate list is fetched before the results, but the result queries
                        // filter by time on their own and do not depend on this table.
                        _isolateData = GetIsolateList(time, sqlConnection);

                        writeLogEvent.Invoke("成功", $"{isolateCount} 株细菌基本信息已经抓取完成。", -1, -1);
                        writeLogEvent.Invoke("提示", "正在评估需要抓取的相关药敏试验结果数据量...", -1, -1);
                        progressEvent.Invoke(_state, 1, 1);

                        isolateTestResultCount = GetIsolateResultCount(time, sqlConnection);

                        writeLogEvent.Invoke("提示", $"共发现 {isolateCount} 株细菌的 {isolateTestResultCount} 个药敏试验结果，正在抓取...", -1, -1);
                        progressEvent.Invoke(_state, 1, 1);

                        // 抓取药敏结果
                        _isolateTestResultData = GetIsolateResultList(time, sqlConnection);

                        writeLogEvent.Invoke("成功", $"{isolateTestResultCount} 个药敏试验结果已经抓取完成。", -1, -1);

                        progressEvent.Invoke(_state, 1, 1);

                        writeLogEvent.Invoke("提示", "正在评估需要抓取的药敏试验结果数据量...", -1, -1);

                        isolateSpecialTestResultCount = GetIsolateSpecialTestResultCount(time, sqlConnection);

                        writeLogEvent.Invoke("提示", $"共发现 {isolateCount} 株细菌的 {isolateSpecialTestResultCount} 个特殊药敏试验（耐药表型）结果，正在抓取...", -1, -1);
                        writeLogEvent.Invoke("成功", $"{isolateCount} 条药敏试验结果数据已经抓取完成...", -1, -1);
                        progressEvent.Invoke(_state, 1, 1);

                        _isolateSpecialTestResultData = GetIsolateSpecialTestResultList(time, sqlConnection);

                        writeLogEvent.Invoke("提示", "正在将原始数据缓存至本地磁盘...", -1, -1);
                        progressEvent.Invoke(_state, 1, 1);

                        // The dump is written here, before ResolveData, because the import stores
                        // the isolate XML's name, size and hash in T_INSTRUMENT_DATAFILE.
                        _dataFileName = DumpData();

                        // The special-result part of the summary is added only when at least one
                        // mechanism row was counted.
                        string stext = isolateSpecialTestResultCount > 0 ? $"和 {isolateSpecialTestResultCount} 个特殊药敏试验（耐药表型）结果" : "";

                        writeLogEvent.Invoke("成功", $"数据抓取完成！共 {isolateCount} 株细菌基本信息，{isolateTestResultCount} 个药敏试验结果{stext}。", -1, -1);
                        progressEvent.Invoke(_state, 1, 1);
                    }

                    // The connection is closed explicitly so the disconnect can be logged and
                    // reported; disposal at the end of the using block then has nothing left to
                    // do.
                    sqlConnection.Close();
                    // 抓取数据完毕
                    _state = InstrumentConnectorState.Disconnected;
                    writeLogEvent.Invoke("成功", $"与 EpiCenter 主机的连接已成功断开。", -1, -1);
                    progressEvent.Invoke(_state, 1, 1);
                }
                catch
                {
                    // Any failure while counting, fetching or dumping resets the state to
                    // Disconnected, logs it and rethrows, so Start returns Result 1.
                    _state = InstrumentConnectorState.Disconnected;
                    writeLogEvent.Invoke("错误", $"抓取数据的过程中发生错误！", -1, -1);
                    progressEvent.Invoke(_state, 1, 1);

                    throw;
                }
            }
        }

        /// <summary>
        /// Writes each fetched table to its own XML file with the schema included, so the file can
        /// be read back with its column types. All three go under RawData\&lt;yyyyMMdd&gt;\ in the
        /// plugin folder and share one timestamp suffix: a run at 14:05:09 gives
        /// isolate_&lt;yyyyMMdd&gt;_140509.xml and the matching isolate_test_result_ and
        /// isolate_special_test_result_ files. Only the isolate file's path is returned.
        /// </summary>
        private string DumpData()
        {
            // The clock is read once so the folder and all three file names agree even if a second
            // boundary passes during the dump.
            DateTime now = DateTime.Now;
            string datePath = now.ToString("yyyyMMdd");
            string timePath = now.ToString("yyyyMMdd_HHmmss");
            // PluginPath is joined by plain concatenation, so it is expected to end with a path
            // separator.
            string dataPath = PluginConfig.PluginPath + @"RawData\" + datePath + @"\";
            // CreateDirectory does nothing when the folder already exists, so several runs on the
            // same day share one folder.
            Directory.CreateDirectory(dataPath);

            string fileName = dataPath + @"isolate_" + timePath + @".xml";
            _isolateData.WriteXml(fileName, XmlWriteMode.WriteSchema);

            string fileName2 = dataPath + @"isolate_test_result_" + timePath + @".xml";
            _isolateTestResultData.WriteXml(fileName2, XmlWriteMode.WriteSchema);

            string fileName3 = dataPath + @"isolate_special_test_result_" + timePath + @".xml";
            _isolateSpecialTestResultData.WriteXml(fileName3, XmlWriteMode.WriteSchema);

            return fileName;
        }

        /// <summary>
        /// Chooses the incremental start time in this order: the StartingTime saved after the last
        /// successful import, then the configured DefaultStartingTime, then the built-in default. A
        /// value that is set but cannot be parsed does not fall through to the next option; it goes
        /// straight to the built-in default.
        /// </summary>
        private DateTime GetIncrementDataTime(EpiCenterConfigInfo configInfo)
        {
            string timeStr = "2022-10-01"; // 默认查询数据的起始时间

            // 自动保存的数据查询起始时间优先级高于从配置文件读取
            if (!string.IsNullOrEmpty(configInfo.StartingTime))
            {
                timeStr = configInfo.StartingTime;
            }
            else if(!string.IsNullOrEmpty(configInfo.DefaultStartingTime))
            {
                timeStr = configInfo.DefaultStartingTime;
            }

            // A saved StartingTime is in the yyyy-MM-dd HH:mm:ss form written by
            // WriteLastUpdateTimeToConfig.
            if(DateTime.TryParse(timeStr, out DateTime time))
            {
                return time;
            }

            return DateTime.Parse("2022-10-01");
        }

        /// <summary>
        /// 获得符合条件的细菌数量
        /// </summary>
        /// <param name="time"></param>
        /// <param name="sqlConn"></param>
        /// <returns></returns>
        private long GetIsolateCount(DateTime? time, SqlConnection sqlConn)
        {
            // Uses the same joins and WHERE clause as GetIsolateList so the logged figure matches
            // the rows fetched next. An isolate is counted only if it has at least one row in
            // tblIsolateResults and was updated strictly after the given time. UNIORG organisms
            // and isolates without a specimen are dropped by the inner joins, while a missing
            // patient or ward still leaves the row in.
            string sqlText =
                @"SELECT COUNT(*)
  FROM tblIsolate AS Iso
 INNER JOIN tblOrganism AS Org ON Org.OrganismCd = Iso.OrganismCd AND Org.OrganismCodeTxt NOT IN ('UNIORG')
 INNER JOIN tblSpecimen AS Specimen ON Iso.SpecimenCd = Specimen.SpecimenCd
  LEFT JOIN tblPatient AS Patient ON Patient.PatientCd = Specimen.PatientCd
  LEFT JOIN tblHospitalService AS Ward ON Specimen.HospServiceCd = Ward.HospServiceCd
 WHERE IsolateCd IN (SELECT DISTINCT IsolateCd FROM tblIsolateResults) AND Iso.LastUpdateDT > @LastUpdateTime";
            
            SqlCommand sqlCmd = new SqlCommand(sqlText, sqlConn);

            // A null time falls back to a fixed early date; RetrieveData always passes a value.
            sqlCmd.Parameters.Add("@LastUpdateTime", SqlDbType.DateTime).Value = time == null ? DateTime.Parse("2013-1-1") : time.Value;

            // ExecuteScalar returns the COUNT(*) value, converted to long for the log and for
            // RetrieveData's zero check.
            return Convert.ToInt64(sqlCmd.ExecuteScalar());
        }

        /// <summary>
        /// 获得符合条件的细菌信息列表
        /// </summary>
        /// <param name="time"></param>
        /// <param name="sqlConn"></param>
        /// <returns></returns>
        private DataTable GetIsolateList(DateTime? time, SqlConnection sqlConn)
        {
            // IsolateNum is the specimen accession number, a hyphen and the isolate number;
            // accession S1001 with isolate 2 gives S1001-2. It becomes ID_NUM, the key used to
            // find an existing T_DATA row. ResolveData relies on ORDER BY Iso.LastUpdateDT when it
            // saves the last row's time as the next start.
            string sqlText =
                @"SELECT -- 基本信息
        Patient.[PatientCd]
       ,Patient.[PatientIDTxt]
       ,Patient.[PatientSexCd] -- 1 U 未指定、2 M 男、3 F 女
       ,Patient.[NameTxt]
       ,Patient.[BirthDayDT]
       -- 标本信息
       ,Specimen.[SpecimenCd]
       ,Specimen.[PrelimFinalCd]
       ,Specimen.[CultureStateVal]
       ,Specimen.[AdmissionDT]
       ,Specimen.[CollectionDT] AS SpecimenCollectionDT
       ,Specimen.[ReceiptDT] AS SpecimenReceiptDT
       ,Specimen.[LastUpdateDT] AS SpecimenLastUpdateDT
       ,Specimen.[AccessNoTxt] AS SpecimenNum
       -- 科室信息
       ,Specimen.[HospServiceCd]
       ,Ward.LISCodeMne AS WardLisCode
       ,Ward.AbbreviationMne AS WardSimpleCode
       ,Ward.HospServiceTxt AS WardName
       -- 菌种信息
       ,Iso.[IsolateCd]
       ,Iso.[IsolateNumVal]
       ,Specimen.[AccessNoTxt] + '-' + Convert(varchar, IsolateNumVal) AS IsolateNum
       ,Iso.[OrganismCd]
       ,Iso.[ExcludeFrmStatFg]
       ,Iso.[LastUpdateDT]
       ,Iso.[IsolateConflictVal]
       ,Iso.[LISStateVal]
       ,Iso.[FinalizedDT] AS IsolateFinalizedDT
       ,Iso.[CriticalFg]
       ,Iso.[SuppressLISFg]
       ,Org.[OrganismCodeTxt] AS OrganismCode
       ,Org.[OrganismTxt] AS OrganismName
       ,Org.[OrganismShortTxt] AS OrganismShortName
       ,Org.[AbbreviationMne] AS OrganismCode2
       ,Org.[LISCodeMne] AS OrganismLisCode
  FROM tblIsolate AS Iso
 INNER JOIN tblOrganism AS Org ON Org.OrganismCd = Iso.OrganismCd AND Org.OrganismCodeTxt NOT IN ('UNIORG')
 INNER JOIN tblSpecimen AS Specimen ON Iso.SpecimenCd = Specimen.SpecimenCd
  LEFT JOIN tblPatient AS Patient ON Patient.PatientCd = Specimen.PatientCd
  LEFT JOIN tblHospitalService AS Ward ON Specimen.HospServiceCd = Ward.HospServiceCd
 WHERE IsolateCd IN (SELECT DISTINCT IsolateCd FROM tblIsolateResults) AND Iso.LastUpdateDT > @LastUpdateTime
 ORDER BY Iso.LastUpdateDT";

            SqlCommand sqlCmd = new SqlCommand(sqlText, sqlConn);
            sqlCmd.Parameters.Add("@LastUpdateTime", SqlDbType.DateTime).Value = time == null ? DateTime.Parse("2013-1-1") : time.Value;

            DataTable dataTable = RetrieveDataFromSqlCmd(sqlCmd);
            // WriteXml in DumpData needs a named table; these names also become the element names
            // in the dump.
            dataTable.TableName = "tblIsolate";

            return dataTable;
        }

        /// <summary>
        /// 获得符合条件的药敏试验结果数量
        /// </summary>
        /// <param name="time"></param>
        /// <param name="sqlConn"></param>
        /// <returns></returns>
        private long GetIsolateResultCount(DateTime? time, SqlConnection sqlConn)
        {
            // Uses the same filters as GetIsolateResultList: isolates updated after the time, with
            // no conflict flag and OrganismCd other than 2375, and only antibiotics that are
            // enabled and not suppressed for LIS. This isolate filter differs from
            // GetIsolateList's; ResolveData reads only the results whose IsolateCd appears in the
            // isolate list.
            string sqlText =
                @"SELECT COUNT(*)
  FROM [tblIsolateResults] AS Result
 INNER JOIN tblIsolate AS Iso ON Result.IsolateCd = Iso.IsolateCd AND ConflictExistFg = 0 AND LastUpdateDT > @LastUpdateTime AND Iso.OrganismCd NOT IN (2375)
 INNER JOIN tblAntibiotic AS Anti ON Result.AntibioticCd = Anti.AntibioticCd AND Anti.EnableFg = 1 AND Anti.SuppressLISFg = 0";

            SqlCommand sqlCmd = new SqlCommand(sqlText, sqlConn);
            sqlCmd.Parameters.Add("@LastUpdateTime", SqlDbType.DateTime).Value = time == null ? DateTime.Parse("2013-1-1") : time.Value;

            return Convert.ToInt64(sqlCmd.ExecuteScalar());
        }

        /// <summary>
        /// 获得细菌药敏试验结果列表
        /// </summary>
        /// <returns></returns>
        private DataTable GetIsolateResultList(DateTime? time, SqlConnection sqlConn)
        {
            // Sorting by IsolateCd, then AntibioticCd, fixes the order of each isolate's results,
            // and WriteDataDetailsInfoToDataTable turns that order into DISPLAY_ORDER1. The LEFT
            // JOIN to tblRules adds the rule code when there is one without dropping results that
            // have none.
            string sqlText =
                @"SELECT Result.[IsolateCd]
    ,Result.[AntibioticCd]
    ,Result.[MICTxt]
    ,Result.[SIRIResultTxt]
    ,Result.[SIREResultTxt]
    ,Result.[SIRFResultTxt]
    ,Result.[ConflictExistFg]
    ,Result.[ResultVal]
    ,Result.[SuppressLISFg]
    ,Result.[SuppressStatFg]
    ,Result.[DrugTestGrpTxt]
    ,Result.[RuleNumVal]
    ,Rules.RuleCodeTxt
    ,Anti.[AntibioticTxt] AS AntiTxt
    ,Anti.[AntibioticCodeTxt] AS AntiCodeTxt
    ,Anti.[AntibioticTypeVal] AS AntiTypeVal
    ,Anti.[AbbreviationMne] AS AntiAbbreviationMne
    ,Anti.[LISCodeMne] AS AntiLISCodeMne
    ,Anti.[CommercialNmTxt] AS AntiCommercialNmTxt
FROM [tblIsolateResults] AS Result
INNER JOIN tblIsolate AS Iso ON Result.IsolateCd = Iso.IsolateCd AND ConflictExistFg = 0 AND LastUpdateDT > @LastUpdateTime AND Iso.OrganismCd NOT IN (2375)
INNER JOIN tblAntibiotic AS Anti ON Result.AntibioticCd = Anti.AntibioticCd AND Anti.EnableFg = 1 AND Anti.SuppressLISFg = 0
LEFT JOIN tblRules AS Rules ON Result.RuleNumVal = Rules.RuleNumVal
ORDER BY [IsolateCd], Result.AntibioticCd";

            SqlCommand sqlCmd = new SqlCommand(sqlText, sqlConn);
            sqlCmd.Parameters.Add("@LastUpdateTime", SqlDbType.DateTime).Value = time == null ? DateTime.Parse("2013-1-1") : time.Value;

            DataTable dataTable = RetrieveDataFromSqlCmd(sqlCmd);
            dataTable.TableName = "tblIsolateResult";

            return dataTable;
        }

        /// <summary>
        /// 获得符合条件的药敏试验特殊结果（也就是超广谱酶、碳青霉烯酶和耐药表型）数量
        /// </summary>
        /// <param name="time"></param>
        /// <param name="sqlConn"></param>
        /// <returns></returns>
        private long GetIsolateSpecialTestResultCount(DateTime? time, SqlConnection sqlConn)
        {
            // Matches the joins of GetIsolateSpecialTestResultList so the logged count agrees with
            // the fetched rows.
            string sqlText =
                @"SELECT COUNT(*) AS Total
  FROM tblIsolateResistMechs AS R
 INNER JOIN tblIsolate AS Iso ON R.IsolateCd = Iso.IsolateCd AND Iso.LastUpdateDT > @LastUpdateTime AND Iso.OrganismCd NOT IN (2375)
 INNER JOIN tblResistanceMech AS B ON R.ResistMechCd = B.ResistMechCd
 INNER JOIN tblRules AS RU ON R.RuleNumVal = RU.RuleNumVal";

            SqlCommand sqlCmd = new SqlCommand(sqlText, sqlConn);
            sqlCmd.Parameters.Add("@LastUpdateTime", SqlDbType.DateTime).Value = time == null ? DateTime.Parse("2013-1-1") : time.Value;

            return Convert.ToInt64(sqlCmd.ExecuteScalar());
        }

        /// <summary>
        /// 获得细菌药敏试验特殊结果（也就是超广谱酶、碳青霉烯酶和耐药表型）列表
        /// </summary>
        /// <returns></returns>
        private DataTable GetIsolateSpecialTestResultList(DateTime? time, SqlConnection sqlConn)
        {
            // Unlike test results, a mechanism row needs a matching tblRules row because of the
            // inner join. Rows are sorted by mechanism code within each isolate, which sets the
            // order of their DETECT details.
            string sqlText =
                @"SELECT R.IsolateCd, R.ResistMechCd, R.ManualVal, R.RuleNumVal
     , B.ResistMechCodeTxt, B.ResistMechNameTxt, B.LISCodeMne, B.AbbreviationMne, B.EnableFg, B.SysMsgCd
  FROM tblIsolateResistMechs AS R
 INNER JOIN tblIsolate AS Iso ON R.IsolateCd = Iso.IsolateCd AND Iso.LastUpdateDT > @LastUpdateTime AND Iso.OrganismCd NOT IN (2375)
 INNER JOIN tblResistanceMech AS B ON R.ResistMechCd = B.ResistMechCd
 INNER JOIN tblRules AS RU ON R.RuleNumVal = RU.RuleNumVal
 ORDER BY R.IsolateCd, B.ResistMechCodeTxt";

            SqlCommand sqlCmd = new SqlCommand(sqlText, sqlConn);
            sqlCmd.Parameters.Add("@LastUpdateTime", SqlDbType.DateTime).Value = time == null ? DateTime.Parse("2013-1-1") : time.Value;

            DataTable dataTable = RetrieveDataFromSqlCmd(sqlCmd);
            dataTable.TableName = "tblIsolateResistMechs";

            return dataTable;
        }

        /// <summary>
        /// Fills a new table from an already parameterised command. Fill leaves the connection in
        /// the state it found it, which here is open.
        /// </summary>
        private DataTable RetrieveDataFromSqlCmd(SqlCommand sqlCmd)
        {
            using (var sqlAdater = new SqlDataAdapter(sqlCmd))
            {
                var dataTable = new DataTable();
                sqlAdater.Fill(dataTable);

                return dataTable;
            }
        }

        /// <summary>
        /// Builds the command from plain SQL text, so no parameters can be passed.
        /// </summary>
        private DataTable RegrieveDataFromSqlText(string sqlText, SqlConnection sqlConn)
        {
            using (var sqlAdater = new SqlDataAdapter(sqlText, sqlConn))
            {
                var dataTable = new DataTable();
                sqlAdater.Fill(dataTable);

                return dataTable;
            }
        }

        /// <summary>
        /// Imports the fetched tables into the SQLite user database in one transaction. It
        /// registers the dump file, writes each isolate in fetch order, tallies the status codes
        /// from WriteIsolateRowToDatabase, commits, and then saves the last isolate's LastUpdateDT
        /// as the next start time. An exception before the commit rolls back every row of the run
        /// and is rethrown, so Start returns Result 3 and the saved start time stays as it was.
        /// </summary>
        private void ResolveData(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // No file record or start-time update is written for a run that fetched no isolates.
            if (_isolateData == null || _isolateData.Rows.Count == 0)
            {
                // 未发现要解析的数据文件
                return;
            }

            _state = InstrumentConnectorState.Resolving;
            progressEvent.Invoke(_state, 1, 1);

            string today = DateTime.Today.ToString("yyyy-MM-dd");
            var dataResolver = new EpiCenterDataResolver();

            int count = _isolateData.Rows.Count;

            if (count > 0)
            {
                // The maps are reloaded on every import, so dictionary edits take effect at the
                // next run; the false argument is passed through to the provider unchanged.
                _antiMapItems = _dictProvider.GetAntibioticMapDictionary(false);
                _organismMapItems = _dictProvider.GetOrganismMapDictionary(false);

                writeLogEvent.Invoke("提示", $"发现 {count} 条细菌数据需要解析，开始解析...", -1, -1);

                int ignoreNum = 0;
                int successNum = 0;
                int duplicatedNum = 0;

                using (SQLiteConnection sqlConn = OpenUserDatabase())
                {
                    // Master rows, details and the file record all go through this one
                    // transaction.
                    SQLiteTransaction sqlTrans = sqlConn.BeginTransaction();

                    try
                    {
                        int t1 = Environment.TickCount;

                        // The lookup key is the file name, not the full path, so importing the
                        // same dump again updates its existing file record instead of adding a
                        // second one.
                        string fileName = Path.GetFileName(_dataFileName);
                        var cmd = new SQLiteCommand("SELECT * FROM T_INSTRUMENT_DATAFILE WHERE FILE_NAME = @fileName", sqlConn);
                        cmd.Parameters.Add("@fileName", DbType.String).Value = fileName;

                        // The command builder attached inside BuildDataAdapter lets Update below
                        // generate the INSERT or UPDATE for the file row.
                        var adapter = BuildDataAdapter(cmd);
                        var dataTable = new DataTable();
                        adapter.Fill(dataTable);

                        // Fills in or refreshes the file record and returns its ID; each new
                        // T_DATA row of this run gets that ID as FILE_ID. The file row is saved
                        // before any isolate.
                        string fileId = WriteFileInfoToDataTable(dataTable);
                        adapter.Update(dataTable);

                        for (int i = 0; i < count; i++)
                        {
                            int t2 = Environment.TickCount;
                            DataRow row = _isolateData.Rows[i];
                            // Returns a status code for the row; both tables for the isolate are
                            // already saved when it returns.
                            int status = WriteIsolateRowToDatabase(sqlConn, sqlTrans, fileId, row, writeLogEvent, progressEvent);
                            int t3 = Environment.TickCount - t2;

                            // Sleep(0) yields the rest of the time slice to other ready threads
                            // between rows and otherwise does not pause.
                            Thread.Sleep(0);

                            // Status 0 is a new isolate and 1 a merge into an existing T_DATA row.
                            // Status 8 is an unmapped organism and 9 at least one unmapped
                            // antibiotic; these rows are still saved but are counted as ignored.
                            if (status == 0)
                            {
                                successNum++;
                                writeLogEvent.Invoke("成功", $"序号:{i + 1} - 耗时: {t3} 毫秒, 样本号:{row["SpecimenNum"]} | 流水号:{row["IsolateNum"]} | 病历号:{row["PatientIDTxt"]} 成功插入。", -1, -1);
                            }
                            else if (status == 1)
                            {
                                duplicatedNum++;
                                writeLogEvent.Invoke("警告", $"序号:{i + 1} - 耗时: {t3} 毫秒, 样本号:{row["SpecimenNum"]} | 流水号:{row["IsolateNum"]} | 病历号:{row["PatientIDTxt"]} 成功合并。", -1, -1);
                            }
                            else if (status == 2)
                            {
                                ignoreNum++;
                                writeLogEvent.Invoke("警告", $"序号:{i + 1} - 耗时: {t3} 毫秒, 样本号:{row["SpecimenNum"]} | 流水号:{row["IsolateNum"]} | 病历号:{row["PatientIDTxt"]} 无药敏结果，忽略！", -1, -1);
                            }
                            else if (status == 8)
                            {
                                ignoreNum++;
                                writeLogEvent.Invoke("错误", $"[序号:{i + 1} - 耗时: {t3} 毫秒, 无法识别细菌:{row["OrganismCode"]}-{row["OrganismName"]}！样本号:{row["SpecimenNum"]} | 流水号:{row["IsolateNum"]} | 病历号:{row["PatientIDTxt"]}！", -1, -1);
                            }
                            else if (status == 9)
                            {
                                ignoreNum++;
                                writeLogEvent.Invoke("错误", $"[序号:{i + 1} - 耗时: {t3} 毫秒, 个别抗生素无法识别！样本号:{row["SpecimenNum"]} | 流水号:{row["IsolateNum"]} | 病历号:{row["PatientIDTxt"]}！", -1, -1);
                            }

                            // Reports real progress as rows done out of total, unlike the fixed 1
                            // of 1 used elsewhere.
                            progressEvent.Invoke(_state, i + 1, count);
                            Thread.Sleep(0);
                        }
                        // The commit comes before the start time is saved, so the config only
                        // moves past rows that are stored. Because the isolate list is ordered by
                        // LastUpdateDT, the last row holds the newest time.
                        sqlTrans.Commit();

                        // 最后保存配置更新日期
                        WriteLastUpdateTimeToConfig((DateTime)_isolateData.Rows[count - 1]["LastUpdateDT"]);

                        // TickCount is in milliseconds. For example, t4 = 12345 over 50 isolates
                        // gives sec 12.3 and perSec round(0.2469, 2) = 0.25.
                        int t4 = Environment.TickCount - t1;
                        double sec = Math.Round(t4 * 1.0 / 1000, 1); // 保留到小数点后一位
                        double perSec = Math.Round(t4 * 1.0 / count / 1000, 2); // 保留到小数点后两位

                        writeLogEvent.Invoke("成功", $"成功！总耗时: {sec} 秒，平均 {perSec} 秒/条，共解析 {count} 条细菌数据" +
                        (successNum > 0 ? $"，新增 {successNum} 株细菌" : "") +
                        (duplicatedNum > 0 ? $"，合并 {duplicatedNum} 株细菌" : "") +
                        (ignoreNum > 0 ? $"，忽略 {ignoreNum} 个无药敏结果菌株" : "") + "！", -1, -1);
                    }
                    catch
                    {
                        // Undoes every T_DATA, T_DATA_DETAILS and file-record change made through
                        // the transaction in this run.
                        sqlTrans.Rollback();
                        throw;
                    }
                    
                }
            }
            else
            {
                writeLogEvent.Invoke("提示", "未发现要解析数据文件。", -1, -1);
            }
        }

        /// <summary>
        /// Rewrites only StartingTime, in yyyy-MM-dd HH:mm:ss form, and keeps the other config
        /// values as parsed; GetIncrementDataTime reads this value first on the next run.
        /// </summary>
        private void WriteLastUpdateTimeToConfig(DateTime lastUpdateTime)
        {
            string configFileName = PluginConfig.ConfigFileName;
            string jsonText = File.ReadAllText(configFileName);
            EpiCenterConfigInfo cfgInfo = JsonConvert.DeserializeObject<EpiCenterConfigInfo>(jsonText);
            cfgInfo.StartingTime = lastUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");

            jsonText = JsonConvert.SerializeObject(cfgInfo, Formatting.Indented);

            File.WriteAllText(configFileName, jsonText);
        }

        private string GetUserDatabaseFileName()
        {
            // The database path is built from the application's startup folder, not from the
            // plugin folder used for the config and the raw dumps.
            string fileName = Application.StartupPath + @"\UserData\LabData.cdb";
            return fileName;
        }

        /// <summary>
        /// 打开 HIS 数据库
        /// </summary>
        /// <returns></returns>
        private SQLiteConnection OpenUserDatabase()
        {
            string fileName = GetUserDatabaseFileName();

            // The returned connection is the one ResolveData wraps in its using block and runs its
            // transaction on.
            return SqliteHelper.Open(fileName);
        }

        /// <summary>
        /// 将细菌数据写入到数据库中
        /// </summary>
        /// <param name="isolateRow"></param>
        /// <param name="sqlConn"></param>
        /// <returns></returns>
        private int WriteIsolateRowToDatabase(SQLiteConnection sqlConn, SQLiteTransaction sqlTrans, string fileId, DataRow isolateRow, WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // 操作主数据表（从仪器获得的结果为非人工修改，因此需要保存至 T_DATA 表）
            // 将细菌数据写入 T_DATA 主数据表，并接受返回的 DATA_ID
            string idNum = isolateRow["IsolateNum"].ToString();
            // Writes one isolate as a T_DATA master row plus its detail rows. An existing row with
            // the same ID_NUM is reused and merged into; otherwise a new row is created. The
            // result is 8 if the organism is unmapped, else 9 if any antibiotic is unmapped, else
            // 1 for a merge, else 0. Both tables are saved before the status is chosen, so rows
            // with status 8 or 9 are stored too.
            var masterCmd = new SQLiteCommand("SELECT * FROM T_DATA WHERE ID_NUM = @idNum", sqlConn, sqlTrans);
            masterCmd.Parameters.Add("@idNum", DbType.String).Value = idNum;

            var adapter = BuildDataAdapter(masterCmd);
            DataTable masterDataTable = new DataTable();
            // Fill returns the number of rows loaded; any existing row with this ID_NUM makes the
            // write a merge.
            bool isDuplicated = adapter.Fill(masterDataTable) > 0;

            // After this call the table holds at least one row, either the existing one or a new
            // one with a fresh ID, so Rows[0] below always exists.
            bool isValid = WriteIsolateRowToDataTable(isolateRow, fileId, masterDataTable);

            string dataId = masterDataTable.Rows[0]["ID"].ToString();

            // On a merge the MIC and DETECT details are deleted, because this import writes both
            // again from the test and special test results.
            if (isDuplicated)
            {
                // 如果数据库中已经存在数据，则删除与原数据相关的明细信息
                var sqlCmd = new SQLiteCommand("DELETE FROM T_DATA_DETAILS WHERE DATA_ID = @dataId AND METHOD IN ('MIC', 'DETECT')", sqlConn, sqlTrans);
                // Only MIC and DETECT details are removed; details with other METHOD values stay
                // attached to the merged row.
                sqlCmd.Parameters.Add("@dataId", DbType.String).Value = dataId;
                sqlCmd.ExecuteNonQuery();
            }

            // 根据 IsolateCd 查询对应的药敏试验结果和特殊试验结果
            string isolateCd = isolateRow["IsolateCd"].ToString();
            // DataTable.Select filters the in-memory tables fetched earlier. The IsolateCd value
            // is placed in the filter expression as a quoted string literal.
            DataRow[] isolateTestResultRows = _isolateTestResultData.Select("IsolateCd='" + isolateCd + "'");
            DataRow[] isolateSpecialTestResultRows = _isolateSpecialTestResultData.Select("IsolateCd='" + isolateCd + "'");

            int ignoreMum = 0;

            // When there are no test or mechanism results, the detail table is not loaded and only
            // the master row is saved.
            if (isolateTestResultRows.Length + isolateSpecialTestResultRows.Length > 0)
            {
                // 读取与主数据表对应的明细数据表
                var detailCmd = new SQLiteCommand("SELECT * FROM T_DATA_DETAILS WHERE DATA_ID = @dataId", sqlConn);
                detailCmd.Parameters.Add("@dataId", DbType.String).Value = dataId;
                var detailAdapter = BuildDataAdapter(detailCmd);
                var detailDataTable = new DataTable();
                detailAdapter.Fill(detailDataTable);
                // The return value counts MIC results whose antibiotic code has no mapping; it
                // decides status 9.
                ignoreMum = WriteDataDetailsInfoToDataTable(masterDataTable.Rows[0], isolateTestResultRows, isolateSpecialTestResultRows, detailDataTable);

                // 保存主数据表和明细数据表
                adapter.Update(masterDataTable);
                // The master row is saved first, then the details that carry its ID in DATA_ID.
                detailAdapter.Update(detailDataTable);
            }
            else
            {
                // 保存主数据表
                adapter.Update(masterDataTable);
            }

            // The checks run in a fixed order, so an unmapped organism hides an unmapped
            // antibiotic, and both hide a merge.
            if(isValid == false)
            {
                return 8; // 中间细菌数据不符合入库要求
            }

            if (ignoreMum > 0)
            {
                return 9; // 中间药敏数据不符合入库要求
            }

            if(isDuplicated)
            {
                return 1; // 与现有细菌数据合并
            }

            return 0;
        }

        private DataTable GetMasterDataByIdNum(SQLiteConnection sqlConn, SQLiteTransaction sqlTrans, string idNum)
        {
            var cmd = new SQLiteCommand("SELECT * FROM T_DATA WHERE ID_NUM = @idNum", sqlConn, sqlTrans);
            cmd.Parameters.Add("@idNum", DbType.String).Value = idNum;

            SQLiteDataAdapter adapter = BuildDataAdapter(cmd);

            var dataTable = new DataTable();
            adapter.Fill(dataTable);

            return dataTable;
        }

        private SQLiteDataAdapter BuildDataAdapter(SQLiteCommand sqlCmd)
        {
            SQLiteDataAdapter adapter = new SQLiteDataAdapter(sqlCmd);
            var cmdBuilder = new SQLiteCommandBuilder(adapter);

            return adapter;
        }

        private SQLiteDataAdapter BuildDataAdapter(string sqlText, SQLiteConnection sqlConn)
        {
            SQLiteDataAdapter adapter = new SQLiteDataAdapter(sqlText, sqlConn);
            var cmdBuilder = new SQLiteCommandBuilder(adapter);

            return adapter;
        }

        // 写结果明细数据表
        private int WriteDataDetailsInfoToDataTable(
            DataRow masterRow,
            DataRow[] isolateTestResultRows,
            DataRow[] isolateSpecialTestResultRows,
            DataTable dataTable)
        {
            // Appends one MIC row per usable test result, then one DETECT row per resistance
            // mechanism. DISPLAY_ORDER1 rises by 20 for each written MIC or DETECT row (10 inside
            // the writer plus 10 here) and by 10 for one that is skipped inside the writer. For
            // example, two mapped MICs get 10 and 30, and a following DETECT row gets 50.
            int displayOrder = 10; // 菌种和试验结果的显示顺序控制
            int ignoreNum = 0;

            foreach (DataRow resultRow in isolateTestResultRows)
            {
                // Results with no MIC text, blank text or 'X' in any case are skipped entirely and
                // do not move the display order.
                if(resultRow.IsNull("MICTxt") == false && string.IsNullOrWhiteSpace(resultRow.Field<string>("MICTxt")) == false && resultRow.Field<string>("MICTxt").Equals("X", StringComparison.CurrentCultureIgnoreCase) == false)
                {
                    if(WriteNewTestResultRowToDataTable(dataTable, masterRow, resultRow, ref displayOrder) == false)
                    {
                        // Only unmapped antibiotics are counted here; codes in _ignoreAntiCodes
                        // return true and are not counted.
                        ignoreNum++;
                    }

                    displayOrder += 10;
                }
            }

            foreach (DataRow specialTestResultRow in isolateSpecialTestResultRows)
            {
                // Its return value is not used, so an unmapped mechanism leaves no row and does
                // not lead to status 9.
                WriteNewSpecialTestResultRowToDataTable(dataTable, masterRow, specialTestResultRow, ref displayOrder);
                displayOrder += 10;
            }

            return ignoreNum;
        }

        /// <summary>
        /// Adds one MIC detail row for a test result. An ignored code returns true and adds
        /// nothing, and an unmapped code returns false and adds nothing. Otherwise the row is
        /// filled from the master row, the mapping and the result, and displayOrder goes up by 10.
        /// </summary>
        private bool WriteNewTestResultRowToDataTable(
            DataTable detailDataTable,
            DataRow masterDataRow,
            DataRow isolateDataRow,
            ref int displayOrder)
        {
            string instrumentAntiCode = isolateDataRow["AntiCodeTxt"].ToString();

            if (_ignoreAntiCodes.Contains(instrumentAntiCode))
            {
                // 部分不符合要求的数据被忽略
                return true;
            }

            if (_antiMapItems.ContainsKey(instrumentAntiCode) == false)
            {
                // 返回false，但不要中断解析程序
                return false;
            }

            // The row is added before its columns are set; it stays in the Added state, so the
            // adapter later inserts it.
            DataRow row = detailDataTable.NewRow();
            detailDataTable.Rows.Add(row);

            row["DATA_ID"] = masterDataRow["ID"];
            row["ID_NUM"] = masterDataRow["ID_NUM"];
            row["METHOD"] = "MIC";
            row["REVIEW_FLAG"] = "否";
            row["FROM_INSTRUMENT"] = 1;
            row["FROM_LIS"] = 0;
            row["FROM_MANUAL"] = 0;
            // The time is stored as text in yyyy-MM-dd HH:mm:ss form, as in the other time columns
            // written here.
            row["CREATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            row["SPECIMEN_NUM"] = masterDataRow["SPECIMEN_NUM"];

            row["INSTRUMENT_MODE"] = "BD EpiCenter";
            row["CARD_MODE"] = DBNull.Value;

            row["INSTRUCMENT_ANTI_CODE"] = instrumentAntiCode;
            row["INSTRUCMENT_ANTI_NAME"] = isolateDataRow["AntiTxt"];

            InstrumentCamsAntiMapItem antiMapItem = _antiMapItems[instrumentAntiCode];

            row["ANTI_CODE"] = antiMapItem.CamsCode;
            row["ANTI_NAME"] = antiMapItem.CamsCnName;

            // Items flagged IsTest keep the mapped code and name. All other items are stored as
            // MIC-method fields; a mapped code AMK becomes AMK_NM, with （MIC法） appended to the
            // name.
            if(antiMapItem.IsTest)
            {
                row["STD_FIELD_CODE"] = antiMapItem.CamsCode ?? "";
                row["STD_FIELD_NAME"] = antiMapItem.CamsCnName ?? "";
            }
            else
            {
                row["STD_FIELD_CODE"] = antiMapItem.CamsCode + "_NM";
                row["STD_FIELD_NAME"] = antiMapItem.CamsCnName + "（MIC法）";
            }

            string value = isolateDataRow["MICTxt"].ToString();

            // 某些抗菌药物的值可能会是双值结果
            // 稀释法双值结果
            // https://www.cn-healthcare.com/articlewm/20210820/content-1244666.html
            if (value.IndexOf("/") >= 0)
            {
                // For example, '4/2' is stored as '4'.
                value = value.Split('/')[0]; // 取第一段值
            }

            row["TEST_VALUE"] = value;
            // TEST_RESULT takes the SIRFResultTxt interpretation; the SIRI and SIRE columns that
            // are also fetched are not used here.
            row["TEST_RESULT"] = isolateDataRow["SIRFResultTxt"];
            row["DEDUCE_FLAG"] = 0;
            row["RELIABLE_FLAG"] = 0;
            row["NEED_REVIEW"] = 1;
            row["DISPLAY_ORDER1"] = displayOrder;

            displayOrder += 10;

            return true;
        }

        /// <summary>
        /// Adds one DETECT detail row for a resistance-mechanism result, looked up in the same
        /// antibiotic map by mechanism code. An unmapped code returns false before anything is
        /// added or displayOrder moves.
        /// </summary>
        private bool WriteNewSpecialTestResultRowToDataTable(
            DataTable detailDataTable,
            DataRow masterDataRow,
            DataRow specialTestResultDataRow,
            ref int displayOrder)
        {
            // 这个方法的内涵与其他形式的方法略有差异，因为这里的处理数据过于特殊
            bool isValid = true; 
            string instrumentAntiCode = specialTestResultDataRow["ResistMechCodeTxt"].ToString();

            if (_antiMapItems.TryGetValue(instrumentAntiCode, out InstrumentCamsAntiMapItem antiMapItem) == false)
            {
                return false;
            }

            DataRow row = detailDataTable.NewRow();
            detailDataTable.Rows.Add(row);

            row["DATA_ID"] = masterDataRow["ID"];
            row["ID_NUM"] = masterDataRow["ID_NUM"];
            row["METHOD"] = "DETECT";
            row["REVIEW_FLAG"] = "否";
            row["FROM_INSTRUMENT"] = 1;
            row["FROM_LIS"] = 0;
            row["FROM_MANUAL"] = 0;
            row["CREATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            row["SPECIMEN_NUM"] = masterDataRow["SPECIMEN_NUM"];

            row["INSTRUMENT_MODE"] = "BD EpiCenter";
            row["CARD_MODE"] = DBNull.Value;

            row["INSTRUCMENT_ANTI_CODE"] = instrumentAntiCode;
            row["INSTRUCMENT_ANTI_NAME"] = specialTestResultDataRow["ResistMechNameTxt"];

            row["ANTI_CODE"] = antiMapItem.CamsCode;
            row["ANTI_NAME"] = antiMapItem.CamsCnName;

            row["STD_FIELD_CODE"] = antiMapItem.CamsCode ?? "";
            row["STD_FIELD_NAME"] = antiMapItem.CamsCnName ?? "";

            // The stored value carries no MIC; only presence is recorded, and TEST_VALUE and
            // TEST_RESULT both get the same sign.
            string value = _negativeSpecialTestResultCodes.Contains(instrumentAntiCode) ? "-" : "+";

            row["TEST_VALUE"] = value;
            row["TEST_RESULT"] = value;
            row["DEDUCE_FLAG"] = 0;
            row["RELIABLE_FLAG"] = 0;
            row["NEED_REVIEW"] = 1;
            row["DISPLAY_ORDER1"] = displayOrder;

            displayOrder += 10;

            return isValid;
        }

        /// <summary>
        /// 将细菌数据写入到数据表中
        /// </summary>
        /// <param name="isolateRow"></param>
        /// <param name="dataTable"></param>
        private bool WriteIsolateRowToDataTable(DataRow isolateRow, string fileId, DataTable dataTable)
        {
            // Creates the master row when no stored row was found, giving it a new ID, the file ID
            // and LIS and manual flags of 0. It then fills the first row from the isolate in
            // either case and passes on the mapping check result.
            if (dataTable.Rows.Count == 0)
            {
                DataRow row1 = dataTable.NewRow();
                dataTable.Rows.Add(row1);

                // Format N gives 32 hex digits without hyphens.
                row1["ID"] = Guid.NewGuid().ToString("N").ToLower();
                // An empty or null fileId leaves FILE_ID unset on the new row.
                if (!string.IsNullOrEmpty(fileId))
                {
                    row1["FILE_ID"] = fileId;
                }
                row1["FROM_LIS"] = 0;
                row1["FROM_MANUAL"] = 0;
            }

            return WriteIsolateRowToMasterRow(isolateRow, dataTable.Rows[0]);
        }

        /// <summary>
        /// Copies the isolate onto a new or existing master row and returns false only when the
        /// organism code has no mapping. Optional source columns are copied only when they are not
        /// null, so on a merge a stored value is kept when the instrument now sends null for it.
        /// </summary>
        private bool WriteIsolateRowToMasterRow(DataRow isolateRow, DataRow row)
        {
            bool isValid = true;

            row["INSTRUMENT_MAKER_CODE"] = "BD";
            row["FROM_INSTRUMENT"] = 1;

            // CREATE_TIME is set once; later imports of the same ID_NUM set UPDATE_TIME instead.
            if (row.IsNull("CREATE_TIME"))
            {
                row["CREATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                row["UPDATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            row["INSTRUMENT_DATA_UID"] = isolateRow["IsolateCd"];
            row["ID_NUM"] = isolateRow["IsolateNum"];
            if (isolateRow.IsNull("PatientIDTxt") == false)
            {
                row["PATIENT_ID"] = isolateRow["PatientIDTxt"];
            }
            if (isolateRow.IsNull("BirthDayDT") == false)
            {
                // Dates are stored as text: birth dates as yyyy-MM-dd, specimen times as
                // yyyy-MM-dd HH:mm:ss.
                row["PATIENT_BIRTH_DATE"] = Convert.ToDateTime(isolateRow["BirthDayDT"]).ToString("yyyy-MM-dd");
            }
            if (isolateRow.IsNull("NameTxt") == false)
            {
                row["PATIENT_FULL_NAME"] = isolateRow["NameTxt"];
            }
            if (isolateRow.IsNull("SpecimenNum") == false)
            {
                row["SPECIMEN_NUM"] = isolateRow["SpecimenNum"];
            }
            if (isolateRow.IsNull("SpecimenCollectionDT") == false)
            {
                row["SPECIMEN_COLLECTION_DATE"] = Convert.ToDateTime(isolateRow["SpecimenCollectionDT"]).ToString("yyyy-MM-dd HH:mm:ss");
            }
            if (isolateRow.IsNull("SpecimenReceiptDT") == false)
            {
                row["SPECIMEN_CHECKIN_DATE"] = Convert.ToDateTime(isolateRow["SpecimenReceiptDT"]).ToString("yyyy-MM-dd HH:mm:ss");
            }

            // 重复的岁数信息仅更新一次
            if (row.IsNull("PATIENT_AGE") == true || row.Field<long>("PATIENT_AGE") == 0)
            {
                // 有出生日期信息才能计算年龄
                if (isolateRow.IsNull("BirthDayDT") == false)
                {
                    // 采集日期和接收日期必须有其一存在
                    // 年龄需要从标本上提取而不能依赖于细菌 因为培养的细菌可能是转阳阴性提示菌瓶在后面的实验中得到；
                    // 而没有增菌的CRBSI则会直接在标本表中产生采集日期和接收日期
                    if (isolateRow.IsNull("SpecimenCollectionDT") == false || isolateRow.IsNull("SpecimenReceiptDT") == false)
                    {
                        // The collection date is used in preference to the receipt date. Because
                        // of the check above, a merged row keeps an age it already has unless that
                        // age is 0.
                        DateTime birthDate = Convert.ToDateTime(isolateRow["BirthDayDT"]);

                        // 计算年龄时，采集日期优先采用，其次才是接收日期
                        DateTime currDate = isolateRow.IsNull("SpecimenCollectionDT") == false ?
                            Convert.ToDateTime(isolateRow["SpecimenCollectionDT"])
                            : Convert.ToDateTime(isolateRow["SpecimenReceiptDT"]);

                        ComputeAndWritePatientAge(row, birthDate, currDate);
                    }
                }
            }

            if (isolateRow.IsNull("WardLisCode") == false)
            {
                row["LOCATION_CODE"] = isolateRow["WardLisCode"];
            }
            if (isolateRow.IsNull("WardSimpleCode") == false)
            {
                row["LOCATION_NAME"] = isolateRow["WardSimpleCode"];
            }
            if (isolateRow.IsNull("WardName") == false)
            {
                row["LOCATION_LOCALNAME"] = isolateRow["WardName"];
            }

            // ORGANISM_NUM and ID_NUM both take IsolateNum.
            row["ORGANISM_NUM"] = isolateRow["IsolateNum"];

            string organismCode = isolateRow["OrganismCode"].ToString();
            string organismName = isolateRow["OrganismName"].ToString();

            row["INS_ORGANISM_CODE"] = organismCode;
            row["INS_ORGANISM_NAME"] = organismName;

            // On a match the row gets the mapped code plus the English and local names; without a
            // match those columns keep whatever the row already held.
            if (_organismMapItems.ContainsKey(organismCode))
            {
                InstrumentCamsOrganismMapItem organism = _organismMapItems[organismCode];

                row["ORGANISM_CODE"] = organism.CamsCode;
                row["ORGANISM_NAME"] = organism.CamsEnName;
                row["ORGANISM_LOCALNAME"] = organism.CamsCnName;

                // _camsOrganismDict is looked up by the mapped organism code; when the code is
                // absent, ORGANISM_TYPE is left unchanged.
                if(_camsOrganismDict.TryGetValue(organism.CamsCode, out DataRow infoRow))
                {
                    row["ORGANISM_TYPE"] = infoRow["ORG_TYPE"];
                }
            }
            else
            {
                // The row is still filled and hashed; WriteIsolateRowToDatabase saves it and
                // reports status 8.
                isValid = false;
            }

            // 计算并更新关键信息的哈希值
            string hashSource =
                $"{row["PATIENT_ID"]}_{row["PATIENT_FULL_NAME"]}_{row["SPECIMEN_NUM"]}_{row["SPECIMEN_CHECKIN_DATE"]}_{row["SPECIMEN_CODE"]}_{row["SPECIMEN_NAME"]}_{row["ORGANISM_CODE"]}_{row["ORGANISM_NAME"]}_{row["ORGANISM_LOCALNAME"]}_{row["SPECIMEN_NUM"]}";
            // Columns that are null in the row format as empty text here, for example
            // SPECIMEN_CODE and SPECIMEN_NAME, which this method never sets. Any change in a
            // listed field gives a different hash.
            string hashCode = GetStringHashCode(hashSource);

            row["KEYDATA_HASHCODE"] = hashCode;

            return isValid;
        }

        // 岁数计算规则：
        // 出生1个月内按照 "n天“ 记录
        // 出生1月-99天；按照 ” m天“记录
        // 年龄小于14岁按照”转阳年份 - 出生年份 岁数“记录，当年出生记为1岁
        // 大于14岁小于65岁按照”转阳年份 - 出生年份 岁数“记录
        // 大于看65岁， 按照“转阳年份 - 出生年份 岁数”记录，并且标记老人
        private void ComputeAndWritePatientAge(DataRow row, DateTime birthDate, DateTime currentDate)
        {
            // The day count is TimeSpan.TotalDays, which includes a fraction when the times of day
            // differ, and it is written as is. Year bands compare full years with AddYears but
            // store a plain calendar-year difference. For example, birth in March and collection
            // in December of the same year is over 99 days and stored as 1 y. Birth in December
            // and collection in July of the next year also gives 1 y.
            TimeSpan timeSpan = currentDate - birthDate;
            double totalDays = timeSpan.TotalDays;

            if (totalDays <= 28)
            {
                // The count is 0 only when both timestamps are equal, and is then stored as 1.
                row["PATIENT_AGE"] = totalDays == 0 ? 1 : totalDays;
                row["PATIENT_AGE_UNIT"] = "d";
                row["PATIENT_AGE_TYPE"] = "new";
            }
            else if (totalDays <= 99)
            {
                row["PATIENT_AGE"] = totalDays;
                row["PATIENT_AGE_UNIT"] = "d";
                row["PATIENT_AGE_TYPE"] = "ped";
            }
            else if (birthDate.AddYears(14) > currentDate)
            {
                // Under 14 years, a birth in the same calendar year as the collection is stored as
                // 1 rather than 0.
                if (currentDate.Year == birthDate.Year)
                {
                    row["PATIENT_AGE"] = 1;
                    row["PATIENT_AGE_UNIT"] = "y";
                    row["PATIENT_AGE_TYPE"] = "ped";
                }
                else
                {
                    row["PATIENT_AGE"] = currentDate.Year - birthDate.Year;
                    row["PATIENT_AGE_UNIT"] = "y";
                    row["PATIENT_AGE_TYPE"] = "ped";
                }
            }
            else if (birthDate.AddYears(65) > currentDate)
            {
                row["PATIENT_AGE"] = (currentDate.Year - birthDate.Year);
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
        /// Returns the SHA-1 of the UTF-8 bytes as 40 uppercase hex characters, the same format
        /// GetFileHashCode uses.
        /// </summary>
        private string GetStringHashCode(string value)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(value);
            var sha1 = System.Security.Cryptography.SHA1.Create();
            var hash = sha1.ComputeHash(bytes);

            return BitConverter.ToString(hash).Replace("-", "");
        }

        /// <summary>
        /// 构造文件记录并返回文件 ID 值
        /// </summary>
        /// <returns></returns>
        private string WriteFileInfoToDataTable(DataTable dataTable)
        {
            // Reuses the file record that ResolveData found by name, or adds one with a new ID,
            // then refreshes its fields from the dump on disk. ResolveData saves the table after
            // this returns.
            DataRow row2;

            if (dataTable.Rows.Count > 0)
            {
                row2 = dataTable.Rows[0];
            }
            else
            {
                row2 = dataTable.NewRow();
                dataTable.Rows.Add(row2);
                row2["ID"] = Guid.NewGuid().ToString("N").ToLower();
            }

            string fileId = row2["ID"].ToString();
            // UID is built from the first isolate row only, as IsolateCd|SpecimenCd|PatientCd; a
            // null PatientCd formats as empty text.
            DataRow isolateRow = _isolateData.Rows[0];

            row2["UID"] = string.Format("{0}|{1}|{2}", isolateRow["IsolateCd"], isolateRow["SpecimenCd"], isolateRow["PatientCd"]);

            string fileName = Path.GetFileName(_dataFileName);
            long fileSize;
            string fileHashCode;

            // The file is opened read-only with FileShare.Read, and size and hash are both taken
            // from the same stream before it closes.
            using (FileStream fs = File.Open(_dataFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                fileSize = fs.Length;
                fileHashCode = GetFileHashCode(fs);
            }

            row2["FILE_NAME"] = fileName;
            row2["FILE_HASHCODE"] = fileHashCode;
            row2["FILE_SIZE"] = fileSize;
            row2["FILE_FORMAT"] = "XML";
            row2["FILE_RECEVIE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            row2["FILE_PATH"] = Path.GetFullPath(_dataFileName);
            // The record is marked as already resolved as it is written, before any isolate is
            // imported; a rollback undoes it together with the rest.
            row2["PROCESS_STATE"] = 1; // 0 - 未解析；1 - 已解析
            row2["PROCESS_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            return fileId;
        }

        /// <summary>
        /// Hashes from the stream's current position to its end. WriteFileInfoToDataTable passes a
        /// freshly opened stream, so the whole isolate XML is hashed.
        /// </summary>
        private string GetFileHashCode(FileStream fs)
        {
            var sha1 = System.Security.Cryptography.SHA1.Create();
            var hash = sha1.ComputeHash(fs);

            return BitConverter.ToString(hash).Replace("-", "");
        }
    }
}
