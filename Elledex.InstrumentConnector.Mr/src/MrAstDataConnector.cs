/*
 * Pulls bacterial cases and their antibiotic susceptibility results from the instrument's
 * PostgreSQL database and merges them into the local SQLite lab database. Start opens the
 * connection and fetches cases flagged for deletion, then new or changed cases with their results,
 * into DataTables. It converts these to MrCaseModel lists held in fields and dumps the raw case
 * table to an XML file. ResolveData then, inside one SQLite transaction, records the dump file,
 * upserts each case by ID_NUM with detail rows mapped through the antibiotic, organism and
 * specimen dictionaries, and deletes eligible flagged cases. After the commit it saves the next
 * starting time to the JSON config and marks the fetched rows read in PostgreSQL; the instance
 * fields carry data between these steps, so they must run in the order Start calls them.
 */
using Elledex.InstrumentConnector.Models;
using Elledex.InstrumentConnector.Mr.Helpers;
using Elledex.InstrumentConnector.Mr.Models;
using Elledex.Plugins.Core;
using Elledex.Sqlite;
using Elledex.Utils;
using Elledex.Whonet;
using Newtonsoft.Json;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace Elledex.InstrumentConnector.Mr {
    public partial class MrAstDataConnector : BaseInstrumentConnector {

        /// <summary>
        /// Regex character classes used to split an age string: removing all digits leaves the
        /// unit, removing the lowercase letters h, d, w, m and y leaves the number. Only lowercase
        /// units are stripped, so an age such as "3M" keeps "M" in its number part, fails
        /// Int32.TryParse, and no age is written.
        /// </summary>
        private const string _AGE_NUMBERS = @"[0123456789]";
        private const string _AGE_UNIT = @"[hdwmy]";

        #region 私有成员变量
        /// <summary>
        /// Current connector state, set at each phase (Connecting, Ready, Fetching, Resolving,
        /// Done, Idle) and passed to progressEvent; GetState only returns it.
        /// </summary>
        private InstrumentConnectorState _state;
        /// <summary>
        /// Source of the instrument-to-CAMS antibiotic, organism and specimen mappings; ResolveData
        /// fetches all three from it at the start of each resolve.
        /// </summary>
        private readonly IInstrumentDictionaryProvider _dictProvider; // 字典数据源
        /// <summary>
        /// Opens the standard database from which InitStandardDictionaries loads _stdAntiItems.
        /// </summary>
        private readonly InstrumentDataValidatorDictProvider _instStdDictProvider; // 迈瑞字典数据源
        /// <summary>
        /// Standard antibiotic entries keyed by CAMS code; read only for disk-method results, where
        /// a non-empty Method_Disk replaces the default "_ND" field code. Null until
        /// InitStandardDictionaries first runs, then kept for the lifetime of the instance.
        /// </summary>
        private IDictionary<string, AntibioticModel> _stdAntiItems;
        /// <summary>
        /// Keyed by the instrument antibiotic code (MR_ANTIBIOTIC_CODE); a miss makes the detail
        /// row count as unmapped, though the row is still saved.
        /// </summary>
        private IDictionary<string, InstrumentCamsAntiMapItem> _antiMapItems;
        /// <summary>
        /// Keyed by the instrument organism code; a miss makes the master row invalid (result code
        /// 8), though the row is still saved.
        /// </summary>
        private IDictionary<string, InstrumentCamsOrganismMapItem> _organismMapItems;
        /// <summary>
        /// Looked up by SPECIMEN_TYPE lowercased, or, when the type is empty, by SPECIMEN_NAME as
        /// given.
        /// </summary>
        private IDictionary<string, InstrumentCamsSpecimenMapItem> _specimenMapItems;

        //快速入库手段：先将要入库的数据收集起来，然后批量入库
        //原始数据
        private DataTable _rawDeletedCaseData;
        /// <summary>
        /// Models of cases flagged for deletion; their AstResultList is never filled, because no
        /// result table is passed when they are converted. Cleared when a run finds none, so stale
        /// entries are not deleted or marked read again.
        /// </summary>
        private IList<MrCaseModel> _deletedCaseList;
        /// <summary>
        /// Raw case rows of the current run; nulled on every successful connect and dumped to XML
        /// by DumpData.
        /// </summary>
        private DataTable _rawCaseData;
        /// <summary>
        /// Result rows for the same cases, matched to each case by CASE_ID during conversion.
        /// </summary>
        private DataTable _rawAstData;
        /// <summary>
        /// Nulled on connect, so when a run finds no case it stays null, and ResolveData,
        /// DoResolveData and WriteCamsReadTime treat null as empty.
        /// </summary>
        private IList<MrCaseModel> _caseList; // 等待处理数据的病原菌细菌数据列表
        /// <summary>
        /// Holds the full path returned by DumpData; DoResolveData reduces it to the bare file name
        /// to find or create the T_INSTRUMENT_DATAFILE row, and WriteFileInfoToDataTable opens the
        /// file again to hash it.
        /// </summary>
        private string _dataFileName;  // 数据文件名（记录标记原文件内容，用于未来某些重复数据分析或错误分析）
        /// <summary>
        /// Replaced for each case by the list WriteToDetailsDataTable returns; DoResolveData reads
        /// it for the code-9 log line right after WriteCaseModelToDatabase returns.
        /// </summary>
        private List<string> _astResultInvalidInfoList; // 记录菌株中无效和无法匹配药物信息的集合

        #endregion

        /// <summary>
        /// Lower bound for the fetch window. It is used when the config has neither StartingTime
        /// nor DefaultStartingTime, when a query receives a null start, and as the starting value
        /// of the maximum taken for the next StartingTime.
        /// </summary>
        private readonly DateTime _defaultStartDate = new DateTime(2024, 10, 1); // 默认数据开始日期
        #region 构造函数
        /// <summary>
        /// Registration info is built first, so later log text can use its InstrumentName and Code;
        /// the dictionary mappings themselves are fetched from the providers only in ResolveData.
        /// </summary>
        public MrAstDataConnector() : base() {
            _registerInfo = BuildRegisterInfoInstance();
            _dictProvider = new MrAstDataDictionaryProvider(PluginConfig.DictFileName); // 从文件获取字典数据
            _instStdDictProvider = new InstrumentDataValidatorDictProvider(); // 从迈瑞药敏仪器标准化字典库获取数据
        }
        #endregion

        // 实例化注册信息对象
        protected sealed override InstrumentConnectorRegisterInfo BuildRegisterInfoInstance() {
            Guid id = new Guid("80784B59-FFEC-4562-A319-9B27FF818DC6");
            var registerInfo = new InstrumentConnectorRegisterInfo {
                Id = id,
                Code = "Mr",
                Name = "迈瑞药敏仪器连接器",
                InstrumentName = "迈瑞药敏仪器",
                Provider = "Contoso Diagnostics",
                PublishDate = new DateTime(2025, 6, 6),
                Version = "1.0.0.0",
            };
            // CheckNum is derived from the filled-in registration object, so it is assigned only
            // after every other property is set.
            registerInfo.CheckNum = BuildCheckNum(registerInfo);
            return registerInfo;
        }

        // 获取当前状态
        public override InstrumentConnectorState GetState() {
            return _state;
        }

        /// <summary>
        /// 启动抓取程序
        /// </summary>
        /// <returns></returns>
        public override InstrumentConnectorResult Start(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent) {

            // The config is read fresh on each start, so a StartingTime saved by the previous run
            // takes effect; a missing file or invalid JSON throws out of Start before any state
            // changes.
            string jsonStr = File.ReadAllText(PluginConfig.ConfigFileName);
            MrConfigInfo configInfo = JsonConvert.DeserializeObject<MrConfigInfo>(jsonStr);

            // 启动或重新启动PostgreSQL连接
            NpgsqlConnection sqlConn = ConnectToInstrument(configInfo, writeLogEvent, progressEvent);
            // A null connection means ConnectToInstrument has already logged the failure and set
            // the state to Done; result code 1 tells the caller that nothing was fetched.
            if (sqlConn == null) {
                return new InstrumentConnectorResult { Result = 1, Message = "无法连接到" + _registerInfo.InstrumentName + "主机！" };
            }

            // Fetch phase: deletions are read before new cases, and both use the same starting
            // time from the config. Any exception here ends with result 2 and skips resolving, so
            // nothing is written locally or marked read.
            try {
                // 抓取数据：把数据加载到内存中
                RetrieveDeletedData(sqlConn, configInfo, writeLogEvent, progressEvent);
                RetrieveData(sqlConn, configInfo, writeLogEvent, progressEvent);

                // 断开PostgreSQL连接
                sqlConn.Close();
                _state = InstrumentConnectorState.Done;
                writeLogEvent("成功", "与" + _registerInfo.InstrumentName + "连接已断开。");
                progressEvent(_state, 1, 1);
            } catch (System.Exception ex) {
                writeLogEvent("错误", "从" + _registerInfo.InstrumentName + "抓取数据过程中发生错误！");

                _state = InstrumentConnectorState.Done;
                progressEvent(_state, 1, 1);

                // The exception itself is returned in Data for the caller to inspect.
                return new InstrumentConnectorResult { Result = 2, Message = ex.Message, Data = ex };
            }


            // Resolve phase: writes the fetched lists into SQLite, saves the next start time and
            // marks the rows read; any exception from these steps yields result 3.
            try {
                // 解析数据
                ResolveData(writeLogEvent, progressEvent);
                writeLogEvent("成功", "- OK - 所有数据解析完毕。");
            } catch (Exception ex) {
                writeLogEvent("错误", "无法解析数据！原因：" + ex.Message);
                return new InstrumentConnectorResult { Result = 3, Message = ex.Message, Data = ex };
            }

            // Result 0 is returned also when nothing needed fetching or resolving.
            return new InstrumentConnectorResult { Result = 0 };
        }

        // 加载字典数据
        private void InitStandardDictionaries() {
            // The standard antibiotic dictionary is loaded only once per instance; later runs
            // reuse it without reopening the standard database.
            if (_stdAntiItems != null) {
                return;
            }
            using (var sqlConn = _instStdDictProvider.OpenStandardDatabase()) {
                _stdAntiItems = _instStdDictProvider.GetAntibioticDict(sqlConn);
            }
        }

        // 停止连接器
        public override InstrumentConnectorResult Close(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent) {
            // Close only resets the state to Idle and logs. Each run opens and closes its own
            // PostgreSQL and SQLite connections, so there is nothing to release here.
            _state = InstrumentConnectorState.Idle; // 置状态为休眠状态
            writeLogEvent("提示", "与" + _registerInfo.InstrumentName + "的连接已关闭。");
            progressEvent(_state, 1, 1); // 更新进度条
            return new InstrumentConnectorResult { Result = 0 };
        }

        // 读取配置信息文件
        public override InstrumentConnectorConfig ReadConfig() {
            // Exposes the config as the key-value dictionary built by
            // MrConfigInfo.GetKeyValueDictionary.
            string jsonStr = File.ReadAllText(PluginConfig.ConfigFileName);
            MrConfigInfo configInfo = JsonConvert.DeserializeObject<MrConfigInfo>(jsonStr);
            return new InstrumentConnectorConfig { Items = configInfo.GetKeyValueDictionary() };
        }
        /// <summary>
        /// Reads the current file first and applies the given items onto it, so fields that
        /// SetFromKeyValueDictionary does not touch keep their file values; the result is written
        /// back as indented JSON.
        /// </summary>
        public override void WriteConfig(InstrumentConnectorConfig config) {
            string fileName = PluginConfig.ConfigFileName;
            string jsonStr = File.ReadAllText(fileName);
            MrConfigInfo configInfo = JsonConvert.DeserializeObject<MrConfigInfo>(jsonStr);
            configInfo.SetFromKeyValueDictionary(config.Items);
            File.WriteAllText(fileName, JsonConvert.SerializeObject(configInfo, Formatting.Indented));
        }

        // 解析JSON格式连接信息，建立连接对象
        private static NpgsqlConnection BuildPgsqlConnectionInstanceFromJsonConfigFile(MrConfigInfo config) {
            // The connection is only constructed here, not opened; callers open it and own its
            // disposal.
            NpgsqlConnection sqlConn = new NpgsqlConnection(config.DbServer.GetDbConnectionString());
            return sqlConn;
        }

        // 连接仪器PostgreSQL数据库
        private NpgsqlConnection ConnectToInstrument(MrConfigInfo configInfo, WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent) {
            // Connecting is reported before Open, which blocks until the connection succeeds or
            // fails.
            _state = InstrumentConnectorState.Connecting; // 置状态为正在连接状态
            progressEvent(_state, 1, 1); // 更新进度条

            NpgsqlConnection sqlConn = BuildPgsqlConnectionInstanceFromJsonConfigFile(configInfo);

            try {
                sqlConn.Open(); // 尝试打开连接

                // 清除遗留数据
                _rawCaseData = null;
                _rawAstData = null;
                _caseList?.Clear();
                _caseList = null;

                // 更新连接器状态
                _state = InstrumentConnectorState.Ready;
                progressEvent(_state, 1, 1); // 更新进度条

                writeLogEvent("提示", "连接" + _registerInfo.InstrumentName + "（" + configInfo.DbServer.Host + "）成功...");

                return sqlConn;
            } catch (Exception ex) {
                // The failure message lists host, user and, when positive, port and timeout; no
                // password is included. The state goes to Done and null is returned, which Start
                // turns into result 1.
                _state = InstrumentConnectorState.Done;
                string msg = "无法连接" + _registerInfo.InstrumentName + ": " + configInfo.DbServer.Host + (configInfo.DbServer.Port > 0 ? ":" + configInfo.DbServer.Port : "") + "，用户名：" + configInfo.DbServer.Username + (configInfo.DbServer.Timeout > 0 ? $"，Timeout参数:{configInfo.DbServer.Timeout}秒" : "") + "。详细信息：\r\n" + ex.Message;
                writeLogEvent("错误", msg);
                progressEvent(_state, 1, 1); // 更新进度条
                // Closed only if it reached the Open state.
                if (sqlConn.State == ConnectionState.Open) {
                    sqlConn.Close();
                }
                return null;
            }
        }

        // 删除数据
        private void RetrieveDeletedData(NpgsqlConnection pgDbConnection, MrConfigInfo configInfo, WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent) {
            // 准备数据
            _state = InstrumentConnectorState.Fetching; // 状态设置为抓取
            writeLogEvent("提示", "正在评估需要删除的病原菌数据量...");
            progressEvent(_state, 1, 1);

            // Same starting time as RetrieveData, so a flagged case is seen only when it was
            // created or updated within the window, or when its MR_UPDATE_TIME is NULL.
            var startingTime = GetIncrementDataTime(configInfo); // 要删除的数据的起始时间

            // 读取数据条数
            long recordCount = GetDeletedCaseDataCount(startingTime, pgDbConnection);
            // With nothing to delete, the previous run's deletion data is cleared in place, so
            // ResolveData and WriteCamsReadTime do not process it again.
            if (recordCount == 0) {
                if (_rawDeletedCaseData?.Rows.Count > 0) {
                    _rawDeletedCaseData.Clear();
                }
                if (_deletedCaseList?.Count > 0) {
                    _deletedCaseList.Clear();
                }
                writeLogEvent("提示", "未发现任何需要删除的数据。");
                return;
            }

            // 读取待删除的菌株数据
            writeLogEvent("提示", $"正在获取 {recordCount} 株待删除病原菌数据...");
            progressEvent(_state, 1, 1);

            _rawDeletedCaseData = GetDeletedCaseData(startingTime, pgDbConnection); // 加载数据到DataTable

            writeLogEvent("成功", $"{_rawDeletedCaseData.Rows.Count} 株待删除病原菌数据获取完成...");

            // 解析待删除的菌株数据
            writeLogEvent("提示", "正在解析待删除病原菌数据，请稍候...");
            progressEvent(_state, 1, 1);

            // No result table is passed, so the deleted cases get models without AstResultList;
            // afterwards only their Id, IdNum and SpecimenNum are used.
            _deletedCaseList = ConvertDataToSampleList(_rawDeletedCaseData, null, pgDbConnection, writeLogEvent);

            writeLogEvent("成功", $"{recordCount} 株待删除的病原菌数据已经解析完成。");
            progressEvent(_state, 1, 1);
        }
        // 抓数据
        private void RetrieveData(NpgsqlConnection pgDbConnection, MrConfigInfo configInfo, WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent) {
            // 准备数据
            _state = InstrumentConnectorState.Fetching; // 状态设置为抓取
            writeLogEvent("提示", "正在评估需要抓取的病原菌数据量...");
            progressEvent(_state, 1, 1);

            var startingTime = GetIncrementDataTime(configInfo); // 要抓取的数据的起始时间

            // 读取数据条数
            long recordCount = GetCaseDataCount(startingTime, pgDbConnection);
            // An empty count returns before _caseList is set, leaving it null from
            // ConnectToInstrument; no dump is written and _dataFileName keeps its old value.
            if (recordCount == 0) {
                writeLogEvent("提示", "未发现任何需要抓取的数据。");
                return;
            }

            // 进行一次全量抓取
            writeLogEvent("提示", $"正在抓取 {recordCount} 株病原菌数据...");
            progressEvent(_state, 1, 1);

            // The AST query repeats the case filter through its join, so it returns results only
            // for cases the case query selects, and it leaves out results whose MR_DATA_STATE is
            // 'DELETE'.
            _rawCaseData = GetCaseData(startingTime, pgDbConnection); // 加载数据到DataTable
            _rawAstData = GetAstData(startingTime, pgDbConnection); // 获取关联的药敏数据

            writeLogEvent("成功", $"{_rawCaseData.Rows.Count} 株病原菌数据以及关联的 {_rawAstData.Rows.Count} 个药敏试验结果抓取完成...");

            // 验证是否抓取到药敏结果，进行状态提示
            int astRecordCount = _rawAstData.Rows.Count;
            // Missing results are only warned about; the cases are still converted and resolved,
            // and they end up without detail rows.
            if (astRecordCount == 0) {
                writeLogEvent("警告", $"未找到任何与 {recordCount} 株病原菌所匹配的药敏试验结果数据，请进行详细排查！");
            }

            // 解析读取到的数据
            // 优先级高
            writeLogEvent("提示", "正在解析数据，请稍候...");
            progressEvent(_state, 1, 1);
            _caseList = ConvertDataToSampleList(_rawCaseData, _rawAstData, pgDbConnection, writeLogEvent); // 同时处理菌株数据和药敏数据
            writeLogEvent("成功", $"{recordCount} 株病原菌数据及其关联的 {astRecordCount} 个药敏试验结果已经解析完成。");

            // 优先级低：额外操作，保存至硬盘存档以备不时之需
            writeLogEvent("提示", "正在缓存原始药敏数据...");
            progressEvent(_state, 1, 1);
            // Only the case table is dumped. Its path goes to _dataFileName, which DoResolveData
            // needs for the file record, so the dump must happen before resolving.
            _dataFileName = DumpData();

            writeLogEvent("成功", $"本次数据抓取完成！共处理 {_caseList.Count} 株病原菌的 {astRecordCount} 个药敏试验结果。");
            progressEvent(_state, 1, 1);
        }

        // 转换结果数据
        // 把DataTable格式的数据转换为MrCaseModel格式的数据
        private IList<MrCaseModel> ConvertDataToSampleList(DataTable caseData, DataTable caseTestResultData, NpgsqlConnection sqlConn, WriteLogEvent writeLogEvent) {
            // Produces one model per case row, in table order, so the list's count always equals
            // caseData.Rows.Count.
            List<MrCaseModel> listCaseModel = new List<MrCaseModel>();

            for (int i = 0; i < caseData.Rows.Count; i++) {
                var caseRow = caseData.Rows[i];
                string caseId = caseRow["ID"].ToString(); // 取ID
                // DataTable.Select scans the whole result table once per case using the filter
                // "CASE_ID = '<id>'". With a null result table, as on the deletion path, the rows
                // stay null and no AstResultList is built.
                DataRow[] caseTestResultRows = caseTestResultData?.Select($"CASE_ID = '{caseId}'"); // 根据CASE_ID匹配药敏数据
                var model = ConvertSingleCaseToSampleModel(caseRow, caseTestResultRows, writeLogEvent);
                listCaseModel.Add(model);
            }
            return listCaseModel;
        }

        // 把单条DataRow格式的数据转换为MrCaseModel
        private MrCaseModel ConvertSingleCaseToSampleModel(DataRow caseRow, DataRow[] caseTestResultRows, WriteLogEvent writeLogEvent) {
            // Copies the columns by name through DataRowHelper; integer state columns become 0
            // when the helper returns null.
            MrCaseModel caseModel = new MrCaseModel();

            // 读取数据
            caseModel.Id = DataRowHelper.GetStringValueFromDataRow(caseRow, "ID");
            caseModel.IdNum = DataRowHelper.GetStringValueFromDataRow(caseRow, "ID_NUM");
            caseModel.InstituteCode = DataRowHelper.GetStringValueFromDataRow(caseRow, "INSTITUTE_CODE");
            caseModel.PatientId = DataRowHelper.GetStringValueFromDataRow(caseRow, "PATIENT_ID");
            caseModel.Name = DataRowHelper.GetStringValueFromDataRow(caseRow, "NAME");
            caseModel.Sex = DataRowHelper.GetStringValueFromDataRow(caseRow, "SEX");
            caseModel.DateOfBirth = DataRowHelper.GetStringValueFromDataRow(caseRow, "DATE_OF_BIRTH");
            caseModel.DateOfVisit = DataRowHelper.GetStringValueFromDataRow(caseRow, "DATE_OF_VISIT");
            caseModel.Age = DataRowHelper.GetStringValueFromDataRow(caseRow, "AGE");
            caseModel.WardCode = DataRowHelper.GetStringValueFromDataRow(caseRow, "WARD_CODE");
            caseModel.WardName = DataRowHelper.GetStringValueFromDataRow(caseRow, "WARD_NAME");
            caseModel.CarssDepartmentCode = DataRowHelper.GetStringValueFromDataRow(caseRow, "CARSS_DEPARTMENT_CODE");
            caseModel.ChifungiDepartmentCode = DataRowHelper.GetStringValueFromDataRow(caseRow, "CHIFUNGI_DEPARTMENT_CODE");
            caseModel.SpecimenNum = DataRowHelper.GetStringValueFromDataRow(caseRow, "SPECIMEN_NUM");
            caseModel.SpecimenType = DataRowHelper.GetStringValueFromDataRow(caseRow, "SPECIMEN_TYPE");
            caseModel.SpecimenName = DataRowHelper.GetStringValueFromDataRow(caseRow, "SPECIMEN_NAME");
            caseModel.SpecimenCollectionDate = DataRowHelper.GetDateTimeValueFromDataRow(caseRow, "SPECIMEN_COLLECTION_DATE");
            caseModel.SpecimenCheckinDate = DataRowHelper.GetDateTimeValueFromDataRow(caseRow, "SPECIMEN_CHECKIN_DATE");
            caseModel.ReportDate = DataRowHelper.GetDateTimeValueFromDataRow(caseRow, "REPORT_DATE");
            caseModel.OrganismCode = DataRowHelper.GetStringValueFromDataRow(caseRow, "ORGANISM_CODE");
            caseModel.OrganismName = DataRowHelper.GetStringValueFromDataRow(caseRow, "ORGANISM_NAME");
            caseModel.Diagnosis = DataRowHelper.GetStringValueFromDataRow(caseRow, "DIAGNOSIS");
            caseModel.Carbgene = DataRowHelper.GetStringValueFromDataRow(caseRow, "CARBGENE");
            caseModel.CamDataState = DataRowHelper.GetInt32ValueFromDataRow(caseRow, "CAM_DATA_STATE") ?? 0;
            caseModel.CamMessage = DataRowHelper.GetStringValueFromDataRow(caseRow, "CAM_MESSAGE");
            caseModel.CamUpdateState = DataRowHelper.GetInt32ValueFromDataRow(caseRow, "CAM_UPDATE_STATE") ?? 0;
            caseModel.CamUpdateTime = DataRowHelper.GetDateTimeValueFromDataRow(caseRow, "CAM_UPDATE_TIME");
            caseModel.MrDataState = DataRowHelper.GetStringValueFromDataRow(caseRow, "MR_DATA_STATE");
            caseModel.MrUpdateState = DataRowHelper.GetInt32ValueFromDataRow(caseRow, "MR_UPDATE_STATE") ?? 0;
            caseModel.MrUpdateTime = DataRowHelper.GetDateTimeValueFromDataRow(caseRow, "MR_UPDATE_TIME");
            caseModel.CreateBy = DataRowHelper.GetStringValueFromDataRow(caseRow, "CREATE_BY");
            caseModel.CreateTime = DataRowHelper.GetDateTimeValueFromDataRow(caseRow, "CREATE_TIME");
            caseModel.DeviceId = DataRowHelper.GetStringValueFromDataRow(caseRow, "DeviceID");
            caseModel.DeviceTestId = DataRowHelper.GetStringValueFromDataRow(caseRow, "DeviceTestID");

            // 处理药敏数据
            if (caseTestResultRows != null) {
                caseModel.AstResultList = BuildAstDrugResultList(caseTestResultRows, writeLogEvent);
            }
            return caseModel;
        }

        /// <summary>
        /// Maps each result row to an MrAstResultModel in the given order; a missing ID becomes -1
        /// and integer state columns become 0.
        /// </summary>
        private IList<MrAstResultModel> BuildAstDrugResultList(DataRow[] caseTestResultRows, WriteLogEvent writeLogEvent) {
            if (caseTestResultRows == null || caseTestResultRows.Length == 0) {
                return null;
            }

            List<MrAstResultModel> drugItemList = new List<MrAstResultModel>();
            foreach (var row in caseTestResultRows) {
                var model = new MrAstResultModel();
                model.Id = DataRowHelper.GetInt32ValueFromDataRow(row, "ID") ?? -1;
                model.CaseId = DataRowHelper.GetStringValueFromDataRow(row, "CASE_ID");
                model.IdNum = DataRowHelper.GetStringValueFromDataRow(row, "ID_NUM");
                model.SpecimenNum = DataRowHelper.GetStringValueFromDataRow(row, "SPECIMEN_NUM");
                model.MrAntibioticCode = DataRowHelper.GetStringValueFromDataRow(row, "MR_ANTIBIOTIC_CODE");
                model.MrAntibioticCnName = DataRowHelper.GetStringValueFromDataRow(row, "MR_ANTIBIOTIC_CNNAME");
                model.Method = DataRowHelper.GetStringValueFromDataRow(row, "METHOD");
                model.TestValue = DataRowHelper.GetStringValueFromDataRow(row, "TEST_VALUE");
                model.TestResult = DataRowHelper.GetStringValueFromDataRow(row, "TEST_RESULT");
                model.CardMode = DataRowHelper.GetStringValueFromDataRow(row, "CARD_MODE");
                model.CamDataState = DataRowHelper.GetInt32ValueFromDataRow(row, "CAM_DATA_STATE") ?? 0;
                model.CamUpdateState = DataRowHelper.GetInt32ValueFromDataRow(row, "CAM_UPDATE_STATE") ?? 0;
                model.CamUpdateTime = DataRowHelper.GetDateTimeValueFromDataRow(row, "CAM_UPDATE_TIME");
                model.MrDataState = DataRowHelper.GetStringValueFromDataRow(row, "MR_DATA_STATE");
                model.MrUpdateState = DataRowHelper.GetInt32ValueFromDataRow(row, "MR_UPDATE_STATE") ?? 0;
                model.MrUpdateTime = DataRowHelper.GetDateTimeValueFromDataRow(row, "MR_UPDATE_TIME");
                model.CreateBy = DataRowHelper.GetStringValueFromDataRow(row, "CREATE_BY");
                model.CreateTime = DataRowHelper.GetDateTimeValueFromDataRow(row, "CREATE_TIME");

                drugItemList.Add(model);
            }

            return drugItemList;
        }

        // 把数据写到文件
        // 以便未来数据备份或分析
        private string DumpData() {
            // One timestamp names both the per-day folder and the files. For example, a run at
            // 14:05:09 writes dl_schema_<yyyyMMdd>_140509.xml and dl_<yyyyMMdd>_140509.xml under
            // RawData\<yyyyMMdd>\, so two dumps in the same second write to the same files.
            DateTime now = DateTime.Now;
            string dateFileName = now.ToString("yyyyMMdd");
            string timeFileName = now.ToString("yyyyMMdd_HHmmss");

            string filePath = PluginConfig.PluginPath + @"RawData\" + dateFileName + @"\";
            string schemaFilePath = filePath + "dl_schema_" + timeFileName + ".xml";
            string dataFilePath = filePath + "dl_" + timeFileName + ".xml";

            // CreateDirectory does nothing when the folder already exists, so repeated runs on one
            // day share it.
            Directory.CreateDirectory(filePath);
            // The separate schema file lets the data file be reloaded with its column types,
            // through ReadXmlSchema followed by ReadXml.
            _rawCaseData.WriteXmlSchema(schemaFilePath);
            _rawCaseData.WriteXml(dataFilePath);

            return dataFilePath;
        }

        // 获取增量抓取的起始时间
        private DateTime GetIncrementDataTime(MrConfigInfo configInfo) {
            // 优先级1. 设定时间增量，若这里设置了时间，那么下次启动抓取时将按照这个时间开始抓取
            // 优先级2. 默认时间增量，在系统首次运行时按这个时间抓取
            // 优先级3. 硬编码时间增量，这个是硬编码的，系统第一次运行，但没有设置默认抓取时间时采用
            string tmpStartingTimeStr = _defaultStartDate.ToString("yyyy-MM-dd");
            if (!string.IsNullOrEmpty(configInfo.StartingTime)) {
                tmpStartingTimeStr = configInfo.StartingTime;
            } else if (!string.IsNullOrEmpty(configInfo.DefaultStartingTime)) {
                tmpStartingTimeStr = configInfo.DefaultStartingTime;
            }

            // Parsing uses the current culture. A string that TryParse rejects falls through to
            // DateTime.Parse, which then throws a FormatException out of Start as result 2.
            if (DateTime.TryParse(tmpStartingTimeStr, out DateTime startingTime)) {
                return startingTime;
            }
            return DateTime.Parse(tmpStartingTimeStr);
        }

        // read CaseDataCount from npgsql
        private long GetCaseDataCount(DateTime? startingTime, NpgsqlConnection sqlConn) {
            // The count only decides whether to fetch at all and is shown in log text; the rows
            // processed are the ones in the fetched table.
            using (NpgsqlCommand cmd = new NpgsqlCommand(_MR_SQL_SELECT_CASE_DATA_COUNT, sqlConn)) {
                cmd.Parameters.Add("@startingTime", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = startingTime ?? _defaultStartDate;
                return Convert.ToInt64(cmd.ExecuteScalar());
            }
        }

        // read CaseData from npgsql
        private DataTable GetCaseData(DateTime? startingTime, NpgsqlConnection sqlConn) {
            using (NpgsqlCommand cmd = new NpgsqlCommand(_MR_SQL_SELECT_CASE_DATA, sqlConn)) {
                cmd.Parameters.AddWithValue("@startingTime", startingTime ?? _defaultStartDate);
                var dataTable = cmd.FastGetData();
                // The table name is required because DumpData serializes this table to XML.
                dataTable.TableName = _MR_TABLE_NAME_T_CASE; // 设置表名
                return dataTable;
            }
        }

        // read AstData from npgsql
        private DataTable GetAstData(DateTime? startingTime, NpgsqlConnection sqlConn) {
            using (NpgsqlCommand cmd = new NpgsqlCommand(_MR_SQL_SELECT_AST_DATA, sqlConn)) {
                cmd.Parameters.AddWithValue("@startingTime", startingTime ?? _defaultStartDate);
                var dataTable = cmd.FastGetData();
                dataTable.TableName = _MR_TABLE_NAME_T_CASE_TEST_RESULT; // 设置表名
                return dataTable;
            }
        }

        // read DeletedCaseDataCount from npgsql
        private long GetDeletedCaseDataCount(DateTime? startingTime, NpgsqlConnection sqlConn) {
            // Same pattern as the read count, but over cases whose MR_DATA_STATE is 'DELETE'.
            using (NpgsqlCommand cmd = new NpgsqlCommand(_MR_SQL_SELECT_DELETED_CASE_DATA_COUNT, sqlConn)) {
                cmd.Parameters.Add("@startingTime", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = startingTime ?? _defaultStartDate;
                return Convert.ToInt64(cmd.ExecuteScalar());
            }
        }

        // read DeletedCaseData from npgsql
        private DataTable GetDeletedCaseData(DateTime? startingTime, NpgsqlConnection sqlConn) {
            using (NpgsqlCommand cmd = new NpgsqlCommand(_MR_SQL_SELECT_DELETED_CASE_DATA, sqlConn)) {
                cmd.Parameters.AddWithValue("@startingTime", startingTime ?? _defaultStartDate);
                var dataTable = cmd.FastGetData();
                dataTable.TableName = _MR_TABLE_NAME_T_CASE; // 设置表名
                return dataTable;
            }
        }


        /*******************************将细菌数据以及药敏结果数据处理并写入数据库*******************************/

        // 把解析的数据写入到数据表
        private void ResolveData(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent) {
            // The run skips the config and read-back writes too, but only when both lists are null
            // or empty.
            if ((_caseList == null || _caseList.Count == 0) && (_deletedCaseList == null || _deletedCaseList.Count == 0)) {
                writeLogEvent("提示", "未发现任何需要处理的的病原菌数据...");
                return;
            }

            // 准备数据
            _state = InstrumentConnectorState.Resolving; // 状态设置为“解析中”
            progressEvent(_state, 1, 1);

            // All three mappings are fetched before any row is written, because
            // WriteAstResultToDataTable and WriteCaseModelToMasterRow use them without null
            // checks.
            _antiMapItems = _dictProvider.GetAntibioticMapDictionary(true); // 药敏映射数据
            _organismMapItems = _dictProvider.GetOrganismMapDictionary(true); // 病原菌细菌映射数据
            _specimenMapItems = _dictProvider.GetSpecimenMapDictionary(true); // 标本映射数据

            InitStandardDictionaries(); //初始化标准字典库数据

            using (SQLiteConnection conn = OpenUserDatabase()) // 打开连接
            {
                // One transaction covers the file record, every case upsert and every delete, so
                // an exception before Commit discards all local writes of the run.
                SQLiteTransaction tran = conn.BeginTransaction(); // 开始事务
                try {
                    // 初始化统计数据
                    int tStarted = Environment.TickCount;

                    var resolvedResult = DoResolveData(writeLogEvent, progressEvent, conn, tran);

                    // 删除处理
                    DeleteData(writeLogEvent, progressEvent, conn, tran);
                    // DeleteCount is the number of flagged cases, including those refused or not
                    // removed, not the number of rows removed.
                    resolvedResult.DeleteCount = _deletedCaseList?.Count ?? 0;

                    tran.Commit(); // 提交事务

                    // The next start is the latest SpecimenCheckinDate or CreateTime among the
                    // fetched cases, and it is never earlier than _defaultStartDate.
                    DateTime? tNextStartDate = resolvedResult.LimitStartDate;
                    // StartingTime is saved only after Commit. If saving or marking as read fails
                    // afterwards, the local data stays committed while the exception still makes
                    // Start report code 3.
                    // A deletion-only run reads no case, so the saved StartingTime is kept.
                    if (resolvedResult.CaseCount > 0) {
                        WriteLastUpdateTimeToConfig((DateTime)(tNextStartDate ?? _defaultStartDate));// 把进度写到配置文件
                    }

                    // 读取结束写入
                    WriteCamsReadTime();

                    // Elapsed time is the difference of Environment.TickCount values in
                    // milliseconds. For example, 12340 ms over 40 processed cases logs 12.3 s in
                    // total and 0.31 s per case.
                    int tElapsed = Environment.TickCount - tStarted;
                    double totalElapsed = Math.Round(tElapsed * 1.0 / 1000.0, 1);
                    // ProcessedCount is CaseCount plus DeleteCount, and it is at least 1 here,
                    // because the early return rules out both lists being empty.
                    double avgElapsed = Math.Round(tElapsed * 1.0 / resolvedResult.ProcessedCount * 1.0 / 1000.0, 2);
                    writeLogEvent("成功",
                        $"成功！总耗时: {totalElapsed} 秒，平均 {avgElapsed} 秒/条，共处理 {resolvedResult.ProcessedCount} 条细菌数据" +
                        $"{(resolvedResult.DeleteCount > 0 ? $"，处理 {resolvedResult.DeleteCount} 株需要删除的细菌" : "")}" +
                        $"{(resolvedResult.InsertCount > 0 ? $"，新增 {resolvedResult.InsertCount} 株细菌" : "")}" +
                        $"{(resolvedResult.MergeCount > 0 ? $"，合并 {resolvedResult.MergeCount} 株细菌" : "")}" +
                        $"{(resolvedResult.InvalidCount > 0 ? $"，忽略 {resolvedResult.InvalidCount} 个无药敏结果菌株" : "")}！");
                } catch {
                    tran.Rollback(); // 错误回滚事务
                    throw;  // 把异常再抛出去
                }
            }
        }

        /// <summary>
        /// Writes the file record and then each fetched case into SQLite, counting the codes
        /// WriteCaseModelToDatabase returns: 0 insert, 1 merge, 8 organism not mapped, 9
        /// antibiotics not mapped. It also tracks the latest date, to be saved as the next
        /// StartingTime.
        /// </summary>
        private ResolveDataResult DoResolveData(WriteLogEvent writeLogEvent,
            InstrumentConnectorProgressEvent progressEvent, SQLiteConnection sqlConn, SQLiteTransaction sqlTrans) {
            ResolveDataResult result = new ResolveDataResult {
                Result = false,
                CaseCount = _caseList?.Count ?? 0,
                LimitStartDate = _defaultStartDate, // 先取默认起始日期，方便后续作比较
                DeleteCount = 0,
            };
            // With no cases, LimitStartDate stays _defaultStartDate; ResolveData then does not
            // save it, so a deletion-only run keeps the StartingTime it had.
            if (result.CaseCount == 0) {
                writeLogEvent("提示", "未发现要解析的数据。");
                return result;
            }

            writeLogEvent("提示", $"正在解析 {result.CaseCount} 株病原菌数据...");

            // Only the bare file name is stored and looked up, so a dump whose name is already in
            // T_INSTRUMENT_DATAFILE reuses that row and its ID.
            string caseFileName = Path.GetFileName(_dataFileName);
            // 先处理文件数据
            SQLiteCommand cmdFiles = new SQLiteCommand(_SQLITE_SQL_SELECT_INSTRUMENT_DATA_FILE, sqlConn);
            cmdFiles.Parameters.AddWithValue("@fileName", caseFileName);
            var daFiles = SqliteHelper.BuildDataAdapter(cmdFiles);
            DataTable dtFiles = new DataTable();
            daFiles.Fill(dtFiles);
            var fileId = WriteFileInfoToDataTable(dtFiles);
            daFiles.Update(dtFiles);

            result.LimitStartDate = _defaultStartDate;

            for (int i = 0; i < result.CaseCount; i++) {
                //持续化单个菌株数据，一次只处理一个菌株的全部信息
                var caseModel = _caseList[i];
                // A lifted comparison with a null date is false, so cases without
                // SpecimenCheckinDate or CreateTime leave the maximum unchanged.
                result.LimitStartDate = caseModel.SpecimenCheckinDate > result.LimitStartDate ? caseModel.SpecimenCheckinDate : result.LimitStartDate; // 比较并取最大值
                result.LimitStartDate = caseModel.CreateTime > result.LimitStartDate ? caseModel.CreateTime : result.LimitStartDate; // 比较并取最大值

                int tCall1 = Environment.TickCount;

                // 处理一条数据
                int d = WriteCaseModelToDatabase(sqlConn, sqlTrans, fileId, caseModel, i + 1, writeLogEvent, progressEvent);

                int tMillSecond = Environment.TickCount - tCall1;

                Thread.Sleep(0); //强制UI线程让出时间片 达到更新进度条的目的

                string patientIdWithSep = "";
                if (!string.IsNullOrEmpty(caseModel.PatientId)) {
                    patientIdWithSep = "| 病历号：" + caseModel.PatientId + " ";
                }
                string tStr = "样本号:" + (string.IsNullOrEmpty(caseModel.SpecimenNum) ? "无" : caseModel.SpecimenNum) + " | 流水号:" + (String.IsNullOrEmpty(caseModel.IdNum) ? "无" : caseModel.IdNum) + " " + patientIdWithSep;
                // Code 0 counts as an insert and 1 as a merge; 8 and 9 count as invalid even
                // though the rows for those cases were saved to SQLite.
                switch (d) {
                    case 0:
                        result.InsertCount++; // 新增数据行数
                        writeLogEvent("成功", $"序号:{i + 1} - 耗时: {tMillSecond} 毫秒, {tStr}成功插入。");
                        break;
                    case 1:
                        result.MergeCount++; // 合并数
                        writeLogEvent("警告", $"序号:{i + 1} - 耗时: {tMillSecond} 毫秒, {tStr}成功合并。");
                        break;
                    case 2:
                        result.InvalidCount++; // 无效行数
                        writeLogEvent("警告", $"序号:{i + 1} - 耗时: {tMillSecond} 毫秒, {tStr}无药敏结果，忽略！");
                        break;
                    case 8:
                        result.InvalidCount++; // 无效行数
                        writeLogEvent("错误", $"[序号:{i + 1} - 耗时: {tMillSecond} 毫秒,无法识别细菌:{caseModel.OrganismCode}-{caseModel.OrganismName}！{tStr}！");
                        break;
                    case 9:
                        result.InvalidCount++; // 无效行数
                        // The list holds the current case's unmapped antibiotics as "code:name"
                        // entries, joined here with '|'.
                        string antiMapListStr = _astResultInvalidInfoList == null ? "" : string.Join("|", _astResultInvalidInfoList);
                        writeLogEvent("错误", $"[序号:{i + 1} - 耗时: {tMillSecond} 毫秒,无法识别药物:{antiMapListStr}！{tStr}！");
                        break;
                    default:
                        break;
                }

                // Progress is reported as cases done out of CaseCount; deletions are not included.
                progressEvent(InstrumentConnectorState.Resolving, i + 1, result.CaseCount);
                Thread.Sleep(0); //强制UI线程让出时间片 达到更新进度条的目的
            }
            return result;
        }

        // SQLite DeleteData

        private void DeleteData(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent, SQLiteConnection sqlConn, SQLiteTransaction sqlTrans) {
            if (_deletedCaseList == null || _deletedCaseList.Count == 0) {
                return;
            }
            writeLogEvent("提示", $"正在删除 {_deletedCaseList.Count} 株病原菌数据...");
            int tDelIgnoreCount = 0;

            int tDelCount = 0;
            // Eligibility is checked for every flagged case first, so all refusal messages are
            // logged before any row is removed.
            List<MrCaseModel> waitingDelDataList = new List<MrCaseModel>();
            foreach (var caseModel in _deletedCaseList) {
                // The checks run inside the transaction, so they see the upserts made earlier in
                // this run.
                int result = CheckIfRecordCanBeDeleted(caseModel, sqlConn, sqlTrans);
                if (result == 0) {
                    waitingDelDataList.Add(caseModel);
                    continue;
                }
                tDelIgnoreCount++;
                switch (result) {
                    case 1:
                        writeLogEvent("警告", $"无法删除（流水号:{caseModel.IdNum} | 样本号:{caseModel.SpecimenNum}）的数据，原因：未找到与其匹配的菌株数据。");
                        break;
                    case 2:
                        writeLogEvent("警告", $"无法删除（流水号:{caseModel.IdNum} | 样本号:{caseModel.SpecimenNum}）的数据，原因：该菌株数据来源于其他药敏仪器，不允许删除。");
                        break;
                    case 3:
                        writeLogEvent("警告", $"无法删除（流水号:{caseModel.IdNum} | 样本号:{caseModel.SpecimenNum}）的数据，原因：该菌株数据来自迈瑞仪器以外的其他渠道，不允许删除。");
                        break;
                    case 4:
                        writeLogEvent("警告", $"无法删除（流水号:{caseModel.IdNum} | 样本号:{caseModel.SpecimenNum}）的数据，原因：该菌株数据来自LIS，不允许删除。");
                        break;
                    case 5:
                        writeLogEvent("警告", $"无法删除（流水号:{caseModel.IdNum} | 样本号:{caseModel.SpecimenNum}）的数据，原因：该菌株数据来自为手动录入数据，不允许删除。");
                        break;
                    case 6:
                        writeLogEvent("警告", $"无法删除（流水号:{caseModel.IdNum} | 样本号:{caseModel.SpecimenNum}）的数据，原因：该菌株数据已更改过，不允许删除。");
                        break;
                    case 12:
                        writeLogEvent("警告", $"无法删除（流水号:{caseModel.IdNum} | 样本号:{caseModel.SpecimenNum}）的数据，原因：该菌株有药敏数据来源于其他药敏仪器，不允许删除。");
                        break;
                    case 13:
                        writeLogEvent("警告", $"无法删除（流水号:{caseModel.IdNum} | 样本号:{caseModel.SpecimenNum}）的数据，原因：该菌株有药敏数据来自迈瑞仪器以外的其他渠道，不允许删除。");
                        break;
                    case 14:
                        writeLogEvent("警告", $"无法删除（流水号:{caseModel.IdNum} | 样本号:{caseModel.SpecimenNum}）的数据，原因：该菌株有药敏数据来自LIS，不允许删除。");
                        break;
                    case 15:
                        writeLogEvent("警告", $"无法删除（流水号:{caseModel.IdNum} | 样本号:{caseModel.SpecimenNum}）的数据，原因：该菌株有药敏数据来自为手动录入数据，不允许删除。");
                        break;
                    case 16:
                        writeLogEvent("警告", $"无法删除（流水号:{caseModel.IdNum} | 样本号:{caseModel.SpecimenNum}）的数据，原因：该菌株有药敏数据已更改过，不允许删除。");
                        break;
                    default:
                        writeLogEvent("警告", $"无法删除（流水号:{caseModel.IdNum} | 样本号:{caseModel.SpecimenNum}）的数据，原因：该菌株的数据不符合可删除的条件。");
                        break;
                }
            }

            if (waitingDelDataList.Count > 0) {
                // TakeWhile deletes the waiting cases in order and stops at the first one whose
                // master delete removes no row; cases after that one are not attempted, and the
                // count covers only the successes before it.
                tDelCount += waitingDelDataList.TakeWhile(item => {
                    return DeleteSingleData(item, sqlConn, sqlTrans);
                }).Count();
            }
            // tDelIgnoreCount holds the refused cases only; cases that DeleteSingleData did not
            // remove, or that it never reached, fall in neither count.
            if (tDelIgnoreCount > 0) {
                if (tDelCount >= 0) {
                    writeLogEvent("警告", $"成功删除 {tDelCount} 条菌株数据，但有 {tDelIgnoreCount} 条菌株数据无法删除。");
                } else {
                    writeLogEvent("警告", $"共有 {tDelIgnoreCount} 条数据无法删除。");
                }
            } else {
                writeLogEvent("成功", $"成功删除 {tDelCount} 条菌株数据。");
            }
        }

        // 检查菌株数据是否允许删除，返回0表示允许删除，其他值表示不允许删除的原因
        private int CheckIfRecordCanBeDeleted(MrCaseModel caseModel, SQLiteConnection sqlConn, SQLiteTransaction sqlTrans) {
            // Finds the local master row by INSTRUMENT_DATA_UID, the instrument case ID stored at
            // upsert time, and checks only the first match. Codes 1 to 6 are tested in this order:
            // not found, not from an instrument, mode not 'MR', FROM_LIS, FROM_MANUAL, edited.
            SQLiteCommand cmdMasterData = new SQLiteCommand(_SQLITE_SQL_SELECT_MASTER_DATA_BY_MR_DATA_UID, sqlConn, sqlTrans);
            cmdMasterData.Parameters.AddWithValue("@dataUid", caseModel.Id);
            DataTable masterDataTable = SqliteHelper.FastGetData(cmdMasterData);
            if (masterDataTable == null || masterDataTable.Rows.Count == 0) {
                return 1;
            }
            DataRow masterRow = masterDataTable.Rows[0];
            // Field<long> throws when FROM_INSTRUMENT, FROM_LIS or FROM_MANUAL is NULL; the
            // exception aborts the resolve and rolls back the transaction.
            if (masterRow.Field<long>("FROM_INSTRUMENT") == 0) {
                return 2;
            }
            if (masterRow.IsNull("INSTRUMENT_MODE") || masterRow.Field<string>("INSTRUMENT_MODE") != "MR") {
                return 3;
            }
            if (masterRow.Field<long>("FROM_LIS") == 1) {
                return 4;
            }
            if (masterRow.Field<long>("FROM_MANUAL") == 1) {
                return 5;
            }
            // A row counts as edited only when both UPDATE_TIME and UPDATE_USER_ID are set. A
            // connector merge sets UPDATE_TIME but never UPDATE_USER_ID, so a merge alone does not
            // block deletion.
            if (!masterRow.IsNull("UPDATE_TIME") && !masterRow.IsNull("UPDATE_USER_ID")) {
                return 6;
            }

            // The detail rows of every master row with this uid are checked against the same rules
            // and return codes 12 to 16; the first failing row decides the code.
            SQLiteCommand cmdDetailsData = new SQLiteCommand(_SQLITE_SQL_SELECT_DETAILS_BY_MR_DATA_UID, sqlConn, sqlTrans);
            cmdDetailsData.Parameters.AddWithValue("@dataUid", caseModel.Id);
            DataTable detailsDataTable = SqliteHelper.FastGetData(cmdDetailsData);
            if (detailsDataTable?.Rows.Count > 0) {
                for (int i = 0; i < detailsDataTable.Rows.Count; i++) {
                    DataRow detailsRow = detailsDataTable.Rows[i];
                    if (detailsRow.Field<long>("FROM_INSTRUMENT") == 0) {
                        return 12;
                    }
                    if (detailsRow.IsNull("INSTRUMENT_MODE") || detailsRow.Field<string>("INSTRUMENT_MODE") != "MR") {
                        return 13;
                    }
                    if (detailsRow.Field<long>("FROM_LIS") == 1) {
                        return 14;
                    }
                    if (detailsRow.Field<long>("FROM_MANUAL") == 1) {
                        return 15;
                    }
                    if (!detailsRow.IsNull("UPDATE_TIME") && !detailsRow.IsNull("UPDATE_USER_ID")) {
                        return 16;
                    }
                }
            }
            return 0;
        }

        // 删除单个菌株的主表及明细数据
        private bool DeleteSingleData(MrCaseModel caseModel, SQLiteConnection sqlConn, SQLiteTransaction sqlTrans) {
            // Details go first because this delete finds them through master rows with the uid,
            // mode 'MR' and FROM_INSTRUMENT = 1; once the master row is gone, it would match
            // nothing.
            SQLiteCommand cmdDelDetails = new SQLiteCommand(_SQLITE_SQL_DELETE_DATA_DETAILS_BY_MR_DATA_UID, sqlConn, sqlTrans);
            cmdDelDetails.Parameters.AddWithValue("@dataUid", caseModel.Id);
            cmdDelDetails.Parameters.AddWithValue("@instrumentMode", "MR");
            cmdDelDetails.ExecuteNonQuery();

            SQLiteCommand cmdDelMaster = new SQLiteCommand(_SQLITE_SQL_DELETE_MASTER_DATA_BY_MR_DATA_UID, sqlConn, sqlTrans);
            cmdDelMaster.Parameters.AddWithValue("@dataUid", caseModel.Id);
            cmdDelMaster.Parameters.AddWithValue("@instrumentMode", "MR");
            // Returns true only if at least one master row was removed; that result drives the
            // TakeWhile count in DeleteData.
            return cmdDelMaster.ExecuteNonQuery() > 0;
        }

        // 将List分割为长度不大于指定值的数组列表
        private static List<string[]> SplitArrayIntoChunks(string[] array, int chunkSize) {
            // Chunks keep the input order and only the last one may be shorter. For example, 250
            // ids with size 100 give chunks of 100, 100 and 50, and an empty array gives no
            // chunks. chunkSize must be positive, or the loop never advances.
            var chunks = new List<string[]>();

            for (int i = 0; i < array.Length; i += chunkSize) {
                // Calculate the length of the current chunk
                int length = Math.Min(chunkSize, array.Length - i);

                // Create a new array for the current chunk
                string[] chunk = new string[length];

                // Copy the elements from the original array to the chunk
                Array.Copy(array, i, chunk, 0, length);

                // Add the chunk to the list of chunks
                chunks.Add(chunk);
            }

            return chunks;
        }

        // 把抓取数据操作的时间更新到仪器数据库
        // 防止残留数据再处理
        private void WriteCamsReadTime() {
            // Skipped when neither list has entries; by this point the local commit, and for
            // fetched cases the config write, have already happened.
            if ((_caseList?.Count ?? 0) == 0 && (_deletedCaseList?.Count ?? 0) == 0) {
                return;
            }
            // The config is read again for connection settings because the fetch connection was
            // closed in Start.
            string jsonStr = File.ReadAllText(PluginConfig.ConfigFileName);
            MrConfigInfo configInfo = JsonConvert.DeserializeObject<MrConfigInfo>(jsonStr);
            // Ids are sent in groups of 100 per UPDATE; the chunks of fetched cases come first,
            // followed by the chunks of flagged cases, all in one loop.
            IList<string[]> caseIdsList = _caseList == null ? new List<string[]>() : SplitArrayIntoChunks(_caseList.Select(w => {
                // 取得正确的Guid.Id
                return w.Id;
            }).ToArray(), 100); // 按100件数量一组分组进行更新（参考长度限制）

            IList<string[]> deletedCaseIdsList = _deletedCaseList == null ? new List<string[]>() : SplitArrayIntoChunks(_deletedCaseList.Select(w => {
                // 取得正确的Guid.Id
                return w.Id;
            }).ToArray(), 100); // 按100件数量一组分组进行更新（参考长度限制）

            foreach (var deletedCaseIds in deletedCaseIdsList) {
                caseIdsList.Add(deletedCaseIds);
            }
            using (NpgsqlConnection sqlConn = BuildPgsqlConnectionInstanceFromJsonConfigFile(configInfo)) {
                try {
                    sqlConn.Open();
                    // The timestamp is read once from sqlConn.GetCurrentTimeStamp before the loop,
                    // so every chunk of the run gets the same CAM_UPDATE_TIME.
                    DateTime currentTimeStamp = sqlConn.GetCurrentTimeStamp();
                    // Each chunk updates the cases and then their results by CASE_ID. These
                    // commands run outside any transaction, so chunks finished before a failure
                    // stay marked.
                    foreach (string[] caseIds in caseIdsList) {
                        NpgsqlCommand cmdCaseUpdate = new NpgsqlCommand(_MR_SQL_UPDATE_CASE_READ_TIME, sqlConn);
                        cmdCaseUpdate.Parameters.AddWithValue("@dbTime", currentTimeStamp);
                        cmdCaseUpdate.Parameters.AddWithValue("@ids", caseIds);
                        cmdCaseUpdate.ExecuteNonQuery();

                        NpgsqlCommand cmdAstResultUpdate = new NpgsqlCommand(_MR_SQL_UPDATE_AST_READ_TIME, sqlConn);
                        cmdAstResultUpdate.Parameters.AddWithValue("@dbTime", currentTimeStamp);
                        cmdAstResultUpdate.Parameters.AddWithValue("@ids", caseIds);
                        cmdAstResultUpdate.ExecuteNonQuery();
                    }
                } catch (Exception ex) {
                    // The failure is rethrown with the instrument name and the original exception
                    // as the inner exception; Start reports it as result 3.
                    throw new Exception("无法将CARSS中间件读取时间更新至" + _registerInfo.InstrumentName + "！", ex);
                }
            }
        }
        /// <summary>
        /// 保存中断后恢复读取的时间点记录到配置文件中
        /// </summary>
        /// <param name="lastUpdateTime"></param>
        private void WriteLastUpdateTimeToConfig(DateTime lastUpdateTime) {
            // Only StartingTime changes. It is written with second precision as yyyy-MM-dd
            // HH:mm:ss, and the fetch queries compare with >=, so cases stamped within that second
            // fall in the next window again and are kept out only by their CAM_DATA_STATE.
            string fileName = PluginConfig.ConfigFileName;
            string jsonStr = File.ReadAllText(fileName);
            MrConfigInfo configInfo = JsonConvert.DeserializeObject<MrConfigInfo>(jsonStr);
            configInfo.StartingTime = lastUpdateTime.ToString("yyyy-MM-dd HH:mm:ss");
            File.WriteAllText(fileName, JsonConvert.SerializeObject(configInfo, Formatting.Indented));
        }

        // 读取SQLite用户数据库文件名
        private string GetUserDatabaseFileName() {
            // The user database lives under the application's startup folder, not the plugin
            // folder.
            return System.Windows.Forms.Application.StartupPath + @"\UserData\LabData.cdb";
        }
        // 打开SQLite用户数据库连接
        private SQLiteConnection OpenUserDatabase() {
            return SqliteHelper.Open(GetUserDatabaseFileName());
        }

        // 写药敏试验数组
        private int WriteCaseModelToDatabase(SQLiteConnection sqlConn, SQLiteTransaction sqlTrans, string fileId, MrCaseModel caseModel, int serialNumber, WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent) {
            // Upserts one case keyed by ID_NUM. It loads the master rows with that ID_NUM from any
            // source, fills the first one or a new one, and replaces the detail rows this
            // connector owns. It returns 8 for an unmapped organism, 9 for any unmapped
            // antibiotic, and otherwise 1 for a merge or 0 for an insert; the rows are saved in
            // every case.
            string idNum = caseModel.IdNum;

            DataTable masterDataTable = GetCamsMasterDataTableByIdNum(sqlConn, sqlTrans, idNum, out var daMasterData);
            bool isExist = masterDataTable.Rows.Count > 0;
            bool result1 = WriteCaseModelToMasterDataTable(caseModel, fileId, masterDataTable, serialNumber, writeLogEvent);

            // After WriteCaseModelToMasterDataTable there is always at least one row, so Rows[0]
            // is the row just filled, and its ID links the detail rows.
            string dataId = masterDataTable.Rows[0]["ID"].ToString();

            // For an existing master, this connector's earlier details (mode 'MR', FROM_INSTRUMENT
            // 1) are deleted and details from other sources stay. This happens even when the case
            // now has no results, which leaves the master without instrument details.
            if (isExist) {
                SQLiteCommand cmdDelBefore = new SQLiteCommand(_SQLITE_SQL_DELETE_DATA_DETAILS, sqlConn, sqlTrans);
                cmdDelBefore.Parameters.AddWithValue("@dataId", dataId);
                cmdDelBefore.Parameters.AddWithValue("@instrumentMode", _registerInfo.Code.ToUpper());
                cmdDelBefore.ExecuteNonQuery();
            }
            // Reset so that a case without results does not report the previous case's unmapped
            // antibiotics.
            _astResultInvalidInfoList?.Clear();
            if (caseModel.AstResultList?.Count > 0) {
                // The "WHERE 1<>1" query returns no rows but gives the adapter the T_DATA_DETAILS
                // schema, so the rows added to this table are inserted on Update.
                var daDetailsData = SqliteHelper.BuildDataAdapter(_SQLITE_SQL_SELECT_DETAILS_EMPTY_DATA, sqlConn);
                DataTable detailsDataTable = new DataTable();
                daDetailsData.Fill(detailsDataTable);

                _astResultInvalidInfoList = WriteToDetailsDataTable(dataId, caseModel, detailsDataTable, writeLogEvent); // 处理明细数据数据
                // The master row is written before its detail rows.
                daMasterData.Update(masterDataTable);
                daDetailsData.Update(detailsDataTable);

            } else {
                daMasterData.Update(masterDataTable);
            }

            if (!result1) { // 优先级0（存储前处理）
                return 8; // 病原菌主数据不符合入库标准
            }
            if (_astResultInvalidInfoList != null && _astResultInvalidInfoList.Count > 0) {
                return 9; // 药敏结果数据存在无法解析的问题，但已完成数据入库，请前往处理
            }
            return isExist ? 1 : 0; // 优先级最低（存储后显示）
        }
        ///<summary>
        /// 查询相应IdNum的DataTable
        /// </summary>
        private static DataTable GetCamsMasterDataTableByIdNum(SQLiteConnection sqlConn, SQLiteTransaction sqlTrans, string idNum, out SQLiteDataAdapter daMasterData) {
            // Returns the adapter through the out parameter so the caller can write changes to the
            // table back; the select runs inside the transaction. An ID_NUM shared by several rows
            // returns all of them, and callers use only the first.
            DataTable masterDataTable = new DataTable();

            SQLiteCommand cmdMasterData = new SQLiteCommand(_SQLITE_SQL_SELECT_MASTER_BY_ID_NUM, sqlConn, sqlTrans);
            cmdMasterData.Parameters.AddWithValue("@idNum", idNum);
            daMasterData = SqliteHelper.BuildDataAdapter(cmdMasterData);
            daMasterData.Fill(masterDataTable);

            return masterDataTable;
        }
        /// <summary>
        /// Same lookup as GetCamsMasterDataTableByIdNum, but the adapter is not handed back, so
        /// changes to the table cannot be written back through it.
        /// </summary>
        private DataTable GetMasterDataByIdNum(SQLiteConnection sqlConn, SQLiteTransaction sqlTrans, string idNum) {
            SQLiteCommand cmdMasterData = new SQLiteCommand(_SQLITE_SQL_SELECT_MASTER_BY_ID_NUM, sqlConn, sqlTrans);
            cmdMasterData.Parameters.AddWithValue("@idNum", idNum);
            SQLiteDataAdapter daMasterData = SqliteHelper.BuildDataAdapter(cmdMasterData);
            DataTable masterDataTable = new DataTable();
            daMasterData.Fill(masterDataTable);
            return masterDataTable;
        }

        /// <summary>
        /// Adds one detail row per result that has a value, or that has none but whose Method is
        /// exactly "DETECT"; this check is case-sensitive, unlike the later check in
        /// WriteAstResultToDataTable. Returns "code:name" for each result whose antibiotic is not
        /// mapped, and those rows are still added.
        /// </summary>
        private List<string> WriteToDetailsDataTable(string masterId, MrCaseModel caseModel, DataTable dataTable, WriteLogEvent writeLogEvent) {
            // Starts at 10. WriteAstResultToDataTable adds 10 through the ref and the loop adds
            // another 10, so the written rows get 10, 30, 50 and so on; skipped results do not
            // advance it.
            int displayOrder = 10;
            // 记录药敏结果中无法解析的药物信息
            List<string> invalidAstIInfoList = new List<string>();
            foreach (var item in caseModel.AstResultList) { // 一次只处理一个菌株的全部信息
                // 忽略空药敏数据
                if (string.IsNullOrWhiteSpace(item.TestValue) && item.Method != "DETECT") {
                    continue;
                }
                if (!WriteAstResultToDataTable(dataTable, masterId, item, writeLogEvent, ref displayOrder)) {
                    invalidAstIInfoList.Add(item.MrAntibioticCode + ":" + item.MrAntibioticCnName);
                }
                // +=10 顺序
                displayOrder += 10;
            }
            return invalidAstIInfoList;
        }

        // 处理药敏数据（根据药敏数据的细节进行数据转换处理）
        private bool WriteAstResultToDataTable(DataTable detailDataTable, string masterId, MrAstResultModel astResultModel, WriteLogEvent writeLogEvent, ref int displayOrder) {
            // Only the antibiotic mapping decides the return value; parsing the method or the
            // value never makes it false.
            bool b1 = true; // 映射检查

            // NewRow is added first and then fetched back by index as the last row.
            detailDataTable.Rows.Add(detailDataTable.NewRow());
            DataRow detailsDataRow = detailDataTable.Rows[detailDataTable.Rows.Count - 1];

            detailsDataRow["DATA_ID"] = masterId;    // 用主数据表的主ID，保证主从关系
            detailsDataRow["ID_NUM"] = astResultModel.IdNum;
            detailsDataRow["REVIEW_FLAG"] = "否";
            detailsDataRow["FROM_INSTRUMENT"] = 1;
            detailsDataRow["FROM_LIS"] = 0;
            detailsDataRow["FROM_MANUAL"] = 0;
            detailsDataRow["CREATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); // 写入时间
            detailsDataRow["SPECIMEN_NUM"] = astResultModel.SpecimenNum;

            detailsDataRow["INSTRUMENT_MODE"] = _registerInfo.Code.ToUpper();

            // CARD_MODE is always NULL on detail rows; the first result's card mode goes on the
            // master row instead.
            detailsDataRow["CARD_MODE"] = DBNull.Value; // 检测盒号

            detailsDataRow["INSTRUCMENT_ANTI_CODE"] = astResultModel.MrAntibioticCode;
            detailsDataRow["INSTRUCMENT_ANTI_NAME"] = astResultModel.MrAntibioticCnName;

            // 扫描判断方式
            string tValueStr = astResultModel.TestValue; // 药敏数据的原始数值部分
            bool tValueIsEmpty = string.IsNullOrEmpty(tValueStr);
            if (!tValueIsEmpty) {
                // The unit suffix decides METHOD and is stripped: "22mm" gives DISK and "22", and
                // "0.5μg/ml" gives MIC and "0.5". Replace removes every occurrence of the suffix,
                // and values without a known suffix take the result's Method in upper case.
                tValueStr = tValueStr.Trim().ToLower();

                // 设置METHOD字段，并返回数据部分的数值
                if (tValueStr.EndsWith("mm")) {
                    detailsDataRow["METHOD"] = "DISK";
                    tValueStr = tValueStr.Replace("mm", "");
                } else if (tValueStr.EndsWith("μg")) {
                    detailsDataRow["METHOD"] = "MIC";
                    tValueStr = tValueStr.Replace("μg", "");
                } else if (tValueStr.EndsWith("μg/ml")) {
                    detailsDataRow["METHOD"] = "MIC";
                    tValueStr = tValueStr.Replace("μg/ml", "");
                } else {
                    detailsDataRow["METHOD"] = astResultModel.Method.ToUpper();
                }
            }

            if (_antiMapItems.TryGetValue(astResultModel.MrAntibioticCode, out var mapItem)) {
                detailsDataRow["ANTI_CODE"] = mapItem.CamsCode;
                detailsDataRow["ANTI_NAME"] = mapItem.CamsCnName;

                // Detection-type antibiotics override METHOD with DETECT and use the CAMS code and
                // name unchanged as the standard field.
                if (mapItem.IsTest) { // 检测型药物
                    detailsDataRow["STD_FIELD_CODE"] = mapItem.CamsCode ?? ""; // 检测型药物直接使用CAMS药物代码
                    detailsDataRow["STD_FIELD_NAME"] = mapItem.CamsCnName ?? ""; // 检测型药物直接使用CAMS药物名称

                    detailsDataRow["METHOD"] = "DETECT";
                } else { // 非检测型药物
                         // 根据方法来取标准字段代码
                    string method = detailsDataRow["METHOD"].ToString();
                    // STD_FIELD_CODE gets a suffix by method: MIC gives code + "_NM", ETEST gives
                    // "_NE", and DISK or KB gives the standard Method_Disk or code + "_ND". Any
                    // other method, including the empty one of a row without a value, leaves
                    // STD_FIELD_CODE unset.
                    if (method == "MIC") {
                        detailsDataRow["STD_FIELD_CODE"] = mapItem.CamsCode + "_NM"; // NM MIC方法
                        detailsDataRow["STD_FIELD_NAME"] = mapItem.CamsCnName + "（MIC法）";
                    } else if (method == "DISK" || method == "KB") { // 判断是否为纸片法，纸片法需要特殊转换处理
                        bool flag = false;

                        // A CAMS code missing from _stdAntiItems, or a blank Method_Disk, falls
                        // back to "_ND" with a warning; a Method_Disk that is found is used and
                        // logged as a hint.
                        if (!string.IsNullOrEmpty(mapItem.CamsCode) && _stdAntiItems.TryGetValue(mapItem.CamsCode, out var stdCfgItem)) {
                            if (string.IsNullOrEmpty(stdCfgItem.Method_Disk)) {
                                detailsDataRow["STD_FIELD_CODE"] = mapItem.CamsCode + "_ND"; // 托付给“默认处理”
                            } else {
                                flag = true;
                                detailsDataRow["STD_FIELD_CODE"] = stdCfgItem.Method_Disk; // 采用标准字典的值
                            }
                        } else { // 映射后的CAMS代码不在标准化字典中时按默认处理
                            detailsDataRow["STD_FIELD_CODE"] = mapItem.CamsCode + "_ND"; // 托付给“默认处理”
                        }

                        detailsDataRow["STD_FIELD_NAME"] = mapItem.CamsCnName + "（纸片法）";
                        if (flag) { // 找到了标准字典中的转译
                            writeLogEvent("提示", $"发现标本号:{astResultModel.SpecimenNum} 流水号:{astResultModel.IdNum} “{mapItem.CamsCnName}”的药敏结果为纸片法，已按CARSS标准化处理方式接收“{detailsDataRow["STD_FIELD_CODE"]}”！");
                        } else {
                            writeLogEvent("警告", "标本号:" + astResultModel.SpecimenNum + " 流水号:" + astResultModel.IdNum + " 未找到“" + mapItem.CamsCnName + "”标准纸片法字段代码，按默认方式处理“" + mapItem.CamsCode + "_ND”！");
                        }
                    } else if (method == "ETEST") { // ETEST法
                        detailsDataRow["STD_FIELD_CODE"] = mapItem.CamsCode + "_NE"; // NE ETEST方法
                        detailsDataRow["STD_FIELD_NAME"] = mapItem.CamsCnName + "（ETEST法）";
                    }
                }
            } else {
                // Unmapped antibiotic: ANTI_CODE and STD_FIELD_CODE stay empty and
                // MrAntibioticCnName is kept as ANTI_NAME; the row is still added.
                detailsDataRow["ANTI_NAME"] = astResultModel.MrAntibioticCnName;
                b1 = false; // 映射失败
            }

            // 以/为分割符，取药敏数据的第1组数据
            if (tValueStr != null && tValueStr.IndexOf("/") >= 0) {
                tValueStr = tValueStr.Split(new char[] { '/' })[0];
            }

            // Coming from WriteToDetailsDataTable, an empty value arrives only with Method
            // "DETECT", so TEST_VALUE then takes TestResult.
            if (tValueIsEmpty) { // 当不存在药敏结果数值时
                // 判断是否是定性药物
                if (astResultModel.Method.Equals("DETECT", StringComparison.CurrentCultureIgnoreCase)) {
                    detailsDataRow["TEST_VALUE"] = astResultModel.TestResult;
                } else {
                    detailsDataRow["TEST_VALUE"] = DBNull.Value; // TEST_VALUE
                }
            } else {
                detailsDataRow["TEST_VALUE"] = tValueStr;
            }

            //没有的话默认取METHOD
            if (detailsDataRow.IsNull("METHOD") || string.IsNullOrWhiteSpace(detailsDataRow["METHOD"].ToString())) {
                // METHOD falls back to the result's own Method, or to MIC when that is blank. This
                // fills rows that had no value and no DETECT mapping.
                if (string.IsNullOrWhiteSpace(astResultModel.Method)) {
                    detailsDataRow["METHOD"] = "MIC"; // Default
                } else {
                    detailsDataRow["METHOD"] = astResultModel.Method.ToUpper();
                }
            }

            detailsDataRow["TEST_RESULT"] = astResultModel.TestResult; // 药敏数据检查分析结果

            // New instrument rows are flagged as not deduced, not reliable, and needing review.
            detailsDataRow["DEDUCE_FLAG"] = 0;
            detailsDataRow["RELIABLE_FLAG"] = 0;
            detailsDataRow["NEED_REVIEW"] = 1;

            // 原始药敏数据编号，保持顺序
            detailsDataRow["DISPLAY_ORDER1"] = displayOrder;
            displayOrder = displayOrder + 10;

            return b1;
        }

        // 把有效数据写入主数据表
        private bool WriteCaseModelToMasterDataTable(MrCaseModel caseModel, string fileId, DataTable dataTable, int seriesNumber, WriteLogEvent writeLogEvent) {
            // An empty table gets a new row with a 32-digit lowercase hex Guid, this run's
            // FILE_ID, and FROM_LIS and FROM_MANUAL set to 0. A match found by ID_NUM keeps its
            // ID, FILE_ID and source flags, and only its first row is updated.
            DataRow row = null;
            if (dataTable.Rows.Count == 0) {
                dataTable.Rows.Add(dataTable.NewRow());
                row = dataTable.Rows[dataTable.Rows.Count - 1];
                row["ID"] = Guid.NewGuid().ToString("N").ToLower();
                if (!string.IsNullOrEmpty(fileId)) {
                    row["FILE_ID"] = fileId;
                }
                row["FROM_LIS"] = 0;
                row["FROM_MANUAL"] = 0;
            } else {
                row = dataTable.Rows[0];
            }
            return WriteCaseModelToMasterRow(caseModel, row, seriesNumber, writeLogEvent);
        }

        // 将病原菌数据信息转为CAMS非药敏结果（病人、标本、细菌等信息）
        private bool WriteCaseModelToMasterRow(MrCaseModel caseModel, DataRow row, int seriesNumber, WriteLogEvent writeLogEvent) {
            // 细菌编码无法映射时返回false
            bool result = true;

            // Required fields are overwritten on each merge. For optional values (patient ID,
            // name, sex, dates, ward, diagnosis), empty input keeps the existing value instead of
            // clearing it.
            row["INSTRUMENT_MAKER_CODE"] = _registerInfo.InstrumentName; // 迈瑞药敏仪器
            row["FROM_INSTRUMENT"] = 1;
            // CREATE_TIME is set once, for a new row; merges stamp UPDATE_TIME with the local
            // time.
            if (row.IsNull("CREATE_TIME")) { // 创建时间
                row["CREATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            } else { // 更新时间
                row["UPDATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            // Deletion finds rows through this instrument case ID, while the upsert matches on
            // ID_NUM.
            row["INSTRUMENT_DATA_UID"] = caseModel.Id ?? ""; // 设备上的uid
            row["ID_NUM"] = caseModel.IdNum; // IdNum
            if (!string.IsNullOrEmpty(caseModel.PatientId)) {
                row["PATIENT_ID"] = caseModel.PatientId; // 病历号
            }

            // The birth date is stored only when it parses. An unparseable one is skipped here,
            // but it makes Convert.ToDateTime throw below when the age must be computed, and that
            // rolls back the resolve.
            if (!string.IsNullOrWhiteSpace(caseModel.DateOfBirth) && DateTime.TryParse(caseModel.DateOfBirth, out DateTime tDateOfBirth)) {
                row["PATIENT_BIRTH_DATE"] = tDateOfBirth.ToString("yyyy-MM-dd");
            }

            if (!string.IsNullOrEmpty(caseModel.Name)) {
                row["PATIENT_FULL_NAME"] = caseModel.Name;
            }

            if (string.IsNullOrEmpty(caseModel.SpecimenNum)) {
                row["SPECIMEN_NUM"] = string.Empty; // 数据库是非空字段
            } else {
                row["SPECIMEN_NUM"] = caseModel.SpecimenNum;
            }

            if (caseModel.SpecimenCollectionDate != null) {
                row["SPECIMEN_COLLECTION_DATE"] = caseModel.SpecimenCollectionDate?.ToString("yyyy-MM-dd HH:mm:ss"); // 标本采集时间
            }
            if (caseModel.SpecimenCheckinDate != null) {
                row["SPECIMEN_CHECKIN_DATE"] = caseModel.SpecimenCheckinDate?.ToString("yyyy-MM-dd HH:mm:ss"); // 送检时间
            }
            if (!string.IsNullOrEmpty(caseModel.Sex)) {
                row["PATIENT_SEX"] = caseModel.Sex; // 性别
            }

            string patientAgeUnit;
            bool isAgeComputed = false;
            // An empty age, "0", "0y" or "0m" is computed from DateOfBirth and SpecimenCheckinDate
            // when both exist. Zero weeks, days or hours become "1d" before parsing, so they are
            // stored as 1 d and classified by AgeTypeHelper instead of the "NEW" branch below.
            if (string.IsNullOrWhiteSpace(caseModel.Age) || (caseModel.Age == "0" || caseModel.Age == "0y" || caseModel.Age == "0m")) {
                if (caseModel.SpecimenCheckinDate != null && !string.IsNullOrWhiteSpace(caseModel.DateOfBirth)) {
                    DateTime tBirthday = Convert.ToDateTime(caseModel.DateOfBirth); // 出生日期
                    DateTime tCreateDate = Convert.ToDateTime(caseModel.SpecimenCheckinDate); // 送检时间

                    ComputeAndWritePatientAge(row, tBirthday, tCreateDate);
                    isAgeComputed = true;
                }
            } else if (caseModel.Age == "0w" || caseModel.Age == "00w" || caseModel.Age == "000w" || caseModel.Age == "0d" || caseModel.Age == "00d" || caseModel.Age == "000d" || caseModel.Age == "0h" || caseModel.Age == "00h" || caseModel.Age == "000h") {
                caseModel.Age = "1d"; // don't save to zero
            }

            // Splits Age into a number and a unit: "3m" gives 3 and m, "45" gives 45 with the
            // default y, "05y" keeps "05", and "0" without a birth date gives 0, y and PED.
            // Nothing is written when the number part does not parse.
            if (!isAgeComputed && !string.IsNullOrWhiteSpace(caseModel.Age)) {
                // 年龄单位：小时h,天d,周w,月m,年y（默认）
                patientAgeUnit = Regex.Replace(caseModel.Age, _AGE_NUMBERS, "");
                if (string.IsNullOrWhiteSpace(patientAgeUnit)) {
                    patientAgeUnit = "y";
                }

                // 数字部分
                string patientAge = Regex.Replace(caseModel.Age, _AGE_UNIT, "");
                if (!string.IsNullOrWhiteSpace(patientAge) && Int32.TryParse(patientAge, out int tAge)) { // 成功
                    row["PATIENT_AGE"] = patientAge.Trim();
                    row["PATIENT_AGE_UNIT"] = patientAgeUnit.Trim();
                    if (caseModel.Age == "0" || caseModel.Age == "00" || caseModel.Age == "000" || caseModel.Age == "0000" || caseModel.Age == "0y" || caseModel.Age == "00y" || caseModel.Age == "000y" || caseModel.Age == "0m" || caseModel.Age == "00m" || caseModel.Age == "000m") {
                        row["PATIENT_AGE_TYPE"] = "PED";
                    } else if (caseModel.Age == "0w" || caseModel.Age == "00w" || caseModel.Age == "000w" || caseModel.Age == "0d" || caseModel.Age == "00d" || caseModel.Age == "000d" || caseModel.Age == "0h" || caseModel.Age == "00h" || caseModel.Age == "000h") {
                        row["PATIENT_AGE_TYPE"] = "NEW";
                    } else {
                        string tAgeType = AgeTypeHelper.GetAgeTypeByAgeValue(caseModel.Age);
                        row["PATIENT_AGE_TYPE"] = tAgeType;
                    }
                }
            }

            if (caseModel.ReportDate != null) {
                row["REPORT_DATE"] = ((DateTime)caseModel.ReportDate).ToString("yyyy-MM-dd"); // format
            }

            if (!string.IsNullOrEmpty(caseModel.WardCode)) {
                row["LOCATION_CODE"] = caseModel.WardCode;
            }
            if (!string.IsNullOrEmpty(caseModel.WardName)) {
                row["LOCATION_NAME"] = caseModel.WardName;
                row["LOCATION_LOCALNAME"] = caseModel.WardName;
            }


            // 标本映射：常规标本按字典显示，非常规标本按原值显示
            if (string.IsNullOrEmpty(caseModel.SpecimenType)) {
                // 当标本代码为空时，检测标本名称是否存在直接的对应关系
                if (!string.IsNullOrEmpty(caseModel.SpecimenName)) {
                    // Without SPECIMEN_TYPE, SPECIMEN_NAME is tried as the mapping key as given,
                    // not lowercased. On a miss the raw name is stored without a SPECIMEN_CODE and
                    // a warning is logged; when both are empty, no specimen field changes.
                    if (_specimenMapItems.TryGetValue(caseModel.SpecimenName, out var specimenMapItem)) {
                        row["SPECIMEN_CODE"] = specimenMapItem.CamsCode;
                        row["SPECIMEN_NAME"] = specimenMapItem.CamsCnName;
                        row["SPECIMEN_LOCALNAME"] = specimenMapItem.CamsEnName;
                    } else {
                        var tSpecimenName = caseModel.SpecimenName;
                        row["SPECIMEN_NAME"] = tSpecimenName;
                        row["SPECIMEN_LOCALNAME"] = tSpecimenName;
                        writeLogEvent("警告", $"序号:{seriesNumber} - 标本代码为空，且未找到与标本名称“{caseModel.SpecimenName}”相对应的代码。");
                    }
                }
            } else {
                // On a hit, the CAMS code and name are taken, and the instrument's specimen name
                // is preferred as the local name. On a miss, the raw type and name are stored.
                if (_specimenMapItems.TryGetValue(caseModel.SpecimenType.ToLower(), out var specimenMapItem)) {
                    row["SPECIMEN_CODE"] = specimenMapItem.CamsCode;
                    row["SPECIMEN_NAME"] = specimenMapItem.CamsCnName;
                    if (String.IsNullOrEmpty(caseModel.SpecimenName)) {
                        row["SPECIMEN_LOCALNAME"] = specimenMapItem.CamsCnName; // 以标本代码进行取值
                    } else {
                        row["SPECIMEN_LOCALNAME"] = caseModel.SpecimenName; // 为了支持特殊命名的标本，优先取得原始名称
                    }
                } else { // 当标本代码找不到时使用原值显示
                    row["SPECIMEN_CODE"] = caseModel.SpecimenType;
                    row["SPECIMEN_NAME"] = caseModel.SpecimenName;
                    row["SPECIMEN_LOCALNAME"] = caseModel.SpecimenName;
                }
            }

            // ORGANISM_NUM repeats ID_NUM.
            row["ORGANISM_NUM"] = caseModel.IdNum;


            // 细菌相关联的信息转换
            string orgCode = caseModel.OrganismCode;
            string orgName = caseModel.OrganismName;
            row["INS_ORGANISM_CODE"] = orgCode;
            row["INS_ORGANISM_NAME"] = orgName;

            // An unmapped organism code makes the method return false (result 8). The row is still
            // saved, with INS_ORGANISM_* filled and any earlier ORGANISM_CODE kept. On a hit,
            // ORG_TYPE is copied from _camsOrganismDict when that dictionary has the CAMS code.
            if (_organismMapItems.TryGetValue(orgCode, out var organismMapItem)) {
                row["ORGANISM_CODE"] = organismMapItem.CamsCode; // CAMS病原菌代码
                row["ORGANISM_NAME"] = organismMapItem.CamsEnName; // CAMS英文名称
                row["ORGANISM_LOCALNAME"] = organismMapItem.CamsCnName; // CAMS中文名称
                if (_camsOrganismDict.TryGetValue(organismMapItem.CamsCode, out DataRow organismDetail)) {
                    // 把细菌类型放到主表中来
                    row["ORGANISM_TYPE"] = organismDetail["ORG_TYPE"];
                }
            } else { //未找到对应映射
                result = false;
            }

            if (!string.IsNullOrEmpty(caseModel.Diagnosis)) {
                row["DIAGNOSIS"] = caseModel.Diagnosis;
            }

            row["INSTRUMENT_MODE"] = _registerInfo.Code.ToUpper();      // 数据来源标识

            row["INSTRUMENT_SERIAL_NO"] = "";

            // CARD_MODE comes from the first result only; a case without results keeps the
            // existing value.
            if (caseModel.AstResultList?.Count > 0) {
                var firstAstResult = caseModel.AstResultList[0];
                row["CARD_MODE"] = firstAstResult.CardMode;
            }

            // The hash key joins the columns with '_' after all mapping, so it reflects the stored
            // values rather than the raw input. DBNull columns format as empty text.
            string patientMarks =
                $"{row["PATIENT_ID"]}_{row["PATIENT_FULL_NAME"]}_{row["SPECIMEN_NUM"]}_{row["SPECIMEN_CHECKIN_DATE"]}_{row["SPECIMEN_CODE"]}_{row["SPECIMEN_NAME"]}_{row["ORGANISM_CODE"]}_{row["ORGANISM_NAME"]}_{row["ORGANISM_LOCALNAME"]}_{row["SPECIMEN_NUM"]}";
            string patientSha1 = GetStringHashCode(patientMarks); // SHA1值

            row["KEYDATA_HASHCODE"] = patientSha1; // KeyDataHash 

            return result;
        }

        // 完善病人的年龄信息
        private void ComputeAndWritePatientAge(DataRow row, DateTime birthDate, DateTime currentDate) {
            // Days between birth and check-in decide the age. Up to 28 days gives days and "new",
            // with 0 or less becoming 1. Up to 99 days gives days and "ped". Anything longer gives
            // years. Day ages keep the fraction of TotalDays, for example 10.5.
            TimeSpan span = currentDate - birthDate;
            double passedDays = span.TotalDays;
            if (passedDays <= 28.0) { // 新生
                row["PATIENT_AGE"] = passedDays <= 0 ? 1.0 : passedDays;
                row["PATIENT_AGE_UNIT"] = "d";
                row["PATIENT_AGE_TYPE"] = "new";
            } else if (passedDays <= 99.0) { // 婴幼儿
                row["PATIENT_AGE"] = passedDays;
                row["PATIENT_AGE_UNIT"] = "d";
                row["PATIENT_AGE_TYPE"] = "ped";
            } else {
                if (birthDate.AddYears(14) > currentDate) { // 少年
                    // In the same calendar year but over 99 days old gives 1 y rather than 0.
                    // Otherwise the years are a calendar-year difference, so a birth late in one
                    // year and a check-in early in the next give 1 y.
                    if (currentDate.Year == birthDate.Year) {
                        row["PATIENT_AGE"] = 1;
                        row["PATIENT_AGE_UNIT"] = "y";
                        row["PATIENT_AGE_TYPE"] = "ped";
                    } else {
                        row["PATIENT_AGE"] = (currentDate.Year - birthDate.Year);
                        row["PATIENT_AGE_UNIT"] = "y";
                        row["PATIENT_AGE_TYPE"] = "ped";
                    }
                } else { // 成人
                    // Under 65 full years gives "adu" and otherwise "ger"; the stored value still
                    // comes from the year subtraction, which can exceed the full years by one.
                    if (birthDate.AddYears(65) > currentDate) { // 成人
                        row["PATIENT_AGE"] = (currentDate.Year - birthDate.Year);
                        row["PATIENT_AGE_UNIT"] = "y";
                        row["PATIENT_AGE_TYPE"] = "adu";
                    } else { // 老年
                        row["PATIENT_AGE"] = (currentDate.Year - birthDate.Year);
                        row["PATIENT_AGE_UNIT"] = "y";
                        row["PATIENT_AGE_TYPE"] = "ger";
                    }
                }
            }
        }

        // Sha1哈希处理
        private string GetStringHashCode(string value) {
            // SHA-1 over the UTF-8 bytes, written as 40 uppercase hex digits without dashes.
            byte[] hashValue = Encoding.UTF8.GetBytes(value);
            string hashAlgoResult = BitConverter.ToString(SHA1.Create().ComputeHash(hashValue)).Replace("-", "");
            return hashAlgoResult;
        }

        // 将数据文件信息写入到数据表中
        private string WriteFileInfoToDataTable(DataTable dataTable) {
            // Reuses the row found by file name, or adds one with a new id, and returns that id
            // for the cases' FILE_ID. It needs a non-empty _caseList and the dump path in
            // _dataFileName; both hold here because DoResolveData returns before calling it when
            // there are no cases.
            DataRow row = null;
            if (dataTable.Rows.Count > 0) {
                row = dataTable.Rows[0];
            } else {
                dataTable.Rows.Add(dataTable.NewRow());
                row = dataTable.Rows[dataTable.Rows.Count - 1];
                row["ID"] = Guid.NewGuid().ToString("N").ToLower();
            }

            string newFileId = row["ID"].ToString();

            // 不要去除MrCaseModel对象的Id属性，因为存在MrAstResultModel对象的CaseId对它的依赖关系
            var m = _caseList[0];
            // UID joins the first case's Id, IdNum and SpecimenNum with '|'.
            row["UID"] = m.Id + "|" + m.IdNum + "|" + m.SpecimenNum;

            string newFileName = Path.GetFileName(_dataFileName);
            long fileSize;
            string fileHashCode;


            // 只有在允许FileStream共享读取的时候，可以允许别的应用程序打开原始文件
            using (FileStream fs = File.Open(_dataFileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                // Size and hash are taken from the dump file on disk, written earlier in this run.
                fileSize = fs.Length;
                fileHashCode = GetFileHashCode(fs);
            }

            row["FILE_NAME"] = newFileName;
            row["FILE_HASHCODE"] = fileHashCode;
            row["FILE_SIZE"] = fileSize;
            row["FILE_FORMAT"] = "XML";
            row["FILE_RECEVIE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); // 文件收取时间
            row["FILE_PATH"] = Path.GetFullPath(_dataFileName);
            // PROCESS_STATE 1 is set when the row is filled, before the cases are processed; a
            // rollback discards it together with them.
            row["PROCESS_STATE"] = 1;
            row["PROCESS_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            return newFileId;
        }

        // Sha1哈希处理
        private static string GetFileHashCode(FileStream fs) {
            // Hashes the stream from its current position, which is the start for a freshly opened
            // file, to the end, in the same hex format as GetStringHashCode.
            string hashAlgoResult = BitConverter.ToString(SHA1.Create().ComputeHash(fs)).Replace("-", "");
            return hashAlgoResult;
        }

        // 解析结果返回类，用于统计返回
        private class ResolveDataResult {
            /// <summary>
            /// 处理结果结果
            /// </summary>
            public bool Result { get; set; }
            /// <summary>
            /// 需要处理的行数
            /// </summary>
            public int CaseCount { get; set; }
            /// <summary>
            /// 新增数据行数
            /// </summary>
            public int InsertCount { get; set; }
            /// <summary>
            /// 合并数据行数
            /// </summary>
            public int MergeCount { get; set; }
            /// <summary>
            /// 忽略数据行数
            /// </summary>
            public int InvalidCount { get; set; }
            /// <summary>
            /// 需要删除的数据行数
            /// </summary>
            public int DeleteCount { get; set; }
            /// <summary>
            /// 实际已处理数据行数
            /// </summary>
            public int ProcessedCount => CaseCount + DeleteCount;
            /// <summary>
            /// 下次开始处理的时间点
            /// </summary>
            public DateTime? LimitStartDate { get; set; }
        }
    }
}
