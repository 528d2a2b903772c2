/*
 * Downloads result files from a Myla host over FTP into a local Temp folder, parses each with
 * BioMylaDataResolver, and stores FTP-type susceptibility results in the LIS SQLite database as a
 * file row, an isolate row and per-antibiotic detail rows. Start calls RetrieveData and then
 * ResolveData; a retrieval failure stops the run with Result 1 before anything is parsed, and a
 * parsing failure returns 3. The _state field tracks each stage and is pushed to the caller
 * through the progress callback. ResolveData loads the antibiotic and organism maps that the row
 * writers read, so those writers depend on it having run first. Each result is staged in
 * DataTables filled by command-builder adapters and written back in one transaction.
 */
using FluentFTP;
using Elledex.InstrumentConnector.BioMerieux.MylaFTP.Models;
using Elledex.InstrumentConnector.Models;
using Elledex.Plugins.Core;
using Elledex.Sqlite;
using Elledex.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Elledex.InstrumentConnector.BioMerieux.MylaFTP
{
    /// <summary>
    /// Keeps connector state and the two CAMS mapping tables between calls. The mapping fields stay
    /// null until ResolveData finds at least one file to parse, and each row writer that maps codes
    /// reads them directly.
    /// </summary>
    public class MylaFtpConnector : BaseInstrumentConnector
    {
        #region 字段

        /// <summary>
        /// 连接器状态
        /// </summary>
        private InstrumentConnectorState _state;

        /// <summary>
        /// CAMS 字典数据提供者
        /// </summary>
        private IInstrumentDictionaryProvider _dictProvider;

        /// <summary>
        /// CAMS 抗菌药物映射表
        /// </summary>
        private IDictionary<string, InstrumentCamsAntiMapItem> _antiMapItems;

        /// <summary>
        /// CAMS 细菌映射表
        /// </summary>
        private IDictionary<string, InstrumentCamsOrganismMapItem> _organismMapItems;

        #endregion 字段

        #region 构造

        /// <summary>
        /// 构造函数
        /// </summary>
        public MylaFtpConnector()
        {
            // Registration info is built once per instance. The dictionary provider only receives
            // the dictionary file name here; the maps are requested from it later, in ResolveData.
            _registerInfo = BuildRegisterInfoInstance();
            _dictProvider = new MylaDictionaryProvider(PluginConfig.DictFileName);
        }

        #endregion 构造

        #region 接口方法实现

        /// <summary>
        /// 构建注册信息对象值
        /// </summary>
        /// <returns></returns>
        protected override InstrumentConnectorRegisterInfo BuildRegisterInfoInstance()
        {
            // The id is a fixed literal, so every instance of this connector reports the same Id.
            Guid connectorId = new Guid("D7D7DA0B-69C1-4911-B6A7-4B2FC430DBF2");
            InstrumentConnectorRegisterInfo registerInfo = new InstrumentConnectorRegisterInfo
            {
                Id = connectorId,
                Code = "BioMerieux.MylaFTP",
                Name = "Myla药敏系统 FTP 连接器",
                InstrumentName = "MYLA",
                Provider = "Contoso Lab Systems",
                PublishDate = new DateTime(2023, 07, 20),
                Version = "1.1.16.9"
            };
            // BuildCheckNum receives the object after all initializer properties are set, so any
            // property added to the initializer is already in place when the check value is
            // derived.
            registerInfo.CheckNum = BuildCheckNum(registerInfo);
            return registerInfo;
        }

        /// <summary>
        /// 获取连接器工作状态
        /// </summary>
        /// <returns></returns>
        public override InstrumentConnectorState GetState()
        {
            // Returns the last stage written by RetrieveData, ResolveData or Close. After a
            // successful Start it stays Resolving, because nothing after parsing changes it.
            return _state;
        }

        /// <summary>
        /// 启动数据抓取功能
        /// </summary>
        /// <returns></returns>
        public override InstrumentConnectorResult Start(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // Retrieval and parsing are wrapped separately so the caller can tell them apart by
            // Result: 1 for the FTP stage, 3 for parsing, 0 for success. Files downloaded before a
            // retrieval failure stay in Temp and are parsed on a later run.
            try
            {
                RetrieveData(writeLogEvent, progressEvent);
            }
            catch (Exception ex)
            {
                // Only a generic line is logged here; the exception text goes back in Message and
                // the exception itself in Data.
                writeLogEvent("错误", "从 Myla 主机获取数据的过程中发生错误！", -1, -1, default);

                return new InstrumentConnectorResult
                {
                    Result = 1,
                    Message = ex.Message,
                    Data = ex
                };
            }

            try
            {
                // ResolveData works on every file present in Temp, not only those fetched in this
                // run, so leftovers from earlier runs are processed too.
                ResolveData(writeLogEvent, progressEvent);
                writeLogEvent("成功", "- OK - 所有数据解析完毕。", -1, -1, default);
            }
            catch (Exception ex)
            {
                writeLogEvent("错误", "解析数据的过程中发生错误！原因：" + ex.Message, -1, -1, default);

                return new InstrumentConnectorResult
                {
                    Result = 3,
                    Message = ex.Message,
                    Data = ex
                };
            }

            // Success covers the whole batch; files that were ignored or could not be parsed are
            // reported only through the log, not through Result.
            return new InstrumentConnectorResult
            {
                Result = 0
            };
        }

        /// <summary>
        /// 关闭数据抓取功能
        /// </summary>
        /// <returns></returns>
        public override InstrumentConnectorResult Close(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // No FTP connection is held between calls, since RetrieveData disposes its client, so
            // closing only resets the state and reports it.
            _state = InstrumentConnectorState.Idle;
            writeLogEvent("提示", "连接器已经关闭。", -1, -1, default);
            progressEvent(_state, 1, 1);

            return new InstrumentConnectorResult
            {
                Result = 0
            };
        }

        #endregion 接口方法实现

        #region 配置参数相关

        /// <summary>
        /// 读取配置文件
        /// </summary>
        /// <returns></returns>
        public override InstrumentConnectorConfig ReadConfig()
        {
            // The configuration file is read and deserialized on each call; a missing file makes
            // File.ReadAllText throw to the caller.
            var configInfo = JsonConvert.DeserializeObject<MylaFtpConfigInfo>(File.ReadAllText(PluginConfig.ConfigFileName));
            return new InstrumentConnectorConfig
            {
                Items = configInfo.GetKeyValueDictionary()
            };
        }

        /// <summary>
        /// 写入配置参数
        /// </summary>
        /// <param name="config">配置参数键值对</param>
        public override void WriteConfig(InstrumentConnectorConfig config)
        {
            // ① - 读取出配置信息
            string fileName = PluginConfig.ConfigFileName;
            // Read-modify-write: the stored configuration is loaded first so that any values
            // SetFromKeyValueDictionary does not touch are written back unchanged.
            MylaFtpConfigInfo configInfo = JsonConvert.DeserializeObject<MylaFtpConfigInfo>(File.ReadAllText(fileName));

            // ② - 完成数据设置
            configInfo.SetFromKeyValueDictionary(config.Items);

            // ③ - 重新写入到配置文件
            File.WriteAllText(fileName, JsonConvert.SerializeObject(configInfo, Formatting.Indented));
        }

        #endregion 配置参数相关

        #region 数据抓取相关处理方法

        /// <summary>
        /// 通过插件配置文件 JSON 构建 FTP 客户端
        /// </summary>
        /// <returns></returns>
        private FtpClient BuildFtpClientInstanceFromJsonConfigFile(MylaFtpConfigInfo config)
        {
            // Only builds the client; the caller sets the timeout, connects and owns disposal.
            // Host, port and credentials come straight from the FtpServer section of the
            // configuration.
            NetworkCredential credential = new NetworkCredential(config.FtpServer.Username, config.FtpServer.Password);
            FtpClient client = new FtpClient(config.FtpServer.Host, credential, config.FtpServer.Port);

            return client;
        }

        /// <summary>
        /// 抓取数据
        /// </summary>
        private void RetrieveData(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // State moves through Connecting, Connected, Retrieving and Disconnected on success; a
            // failure in connecting or downloading sets Error before the exception leaves this
            // method.
            _state = InstrumentConnectorState.Connecting;
            progressEvent(_state, 1, 1);

            // ===> 1. 创建程序工作要使用的目录
            string rawDataDirectory = PluginConfig.PluginPath + "RawData";
            // PluginPath is concatenated without a separator, so it is expected to end with one;
            // for a plugin path "D:\Plugins\Myla\" the temp folder becomes
            // "D:\Plugins\Myla\RawData\Temp", the same path ResolveData builds.
            string tempDataDirectory = rawDataDirectory + "\\Temp";

            // ===> 2. 抓取数据
            // ---> 解析器实例
            var resolver = new BioMylaDataResolver();

            // ---> 下载的文件信息列表
            var downloadedFiles = new List<string>();

            // ---> 创建 FTP 客户端
            // 2.1 - 读取配置文件
            var config = JsonConvert.DeserializeObject<MylaFtpConfigInfo>(File.ReadAllText(PluginConfig.ConfigFileName));

            // 2.2 - 构建客户端
            var rootDir = string.IsNullOrEmpty(config.FtpServer.RootDir) ? "\\upload" : config.FtpServer.RootDir;
            using (var client = BuildFtpClientInstanceFromJsonConfigFile(config))
            {
                // 2.3 - 如果临时目录不存在，则创建它
                if (!Directory.Exists(tempDataDirectory))
                {
                    // The folder must exist before downloads, and ResolveData calls
                    // Directory.GetFiles on it without checking; Start only reaches ResolveData
                    // after this method succeeded, so the folder is there by then.
                    Directory.CreateDirectory(tempDataDirectory);
                }

                // 2.4 - 连接到主机
                try
                {
                    // Timeout is in seconds and defaults to 30 when unset; the client setting is
                    // in milliseconds, so for example 15 becomes 15000. It is set before Connect
                    // so the first attempt already uses it.
                    client.Config.ConnectTimeout = config.FtpServer.Timeout.GetValueOrDefault(30) * 1000; // SEC
                    client.Connect();
                    _state = InstrumentConnectorState.Connected;
                    progressEvent(_state, 1, 1);
                }
                catch (Exception ex)
                {
                    _state = InstrumentConnectorState.Error;
                    writeLogEvent("错误", "无法连接 Myla 主机！", -1, -1, default);
                    progressEvent(_state, 1, 1);

                    // The wrapped message names host, port, timeout and user name but masks the
                    // password; the original error is kept as the inner exception and Start turns
                    // it into Result 1.
                    throw new Exception($"无法连接 Myla 主机: {client.Host}:{client.Port} " +
                        $"Timeout参数:{client.Config.ConnectTimeout}毫秒," +
                        $"凭据:{config.FtpServer.Username}|******", ex);
                }

                // 2.5 - 下载数据
                try
                {
                    writeLogEvent("提示", "连接成功...", -1, -1, default);

                    // ---> 抓取数据
                    _state = InstrumentConnectorState.Retrieving;
                    writeLogEvent("提示", "正在检索需要抓取的数据...", -1, -1, default);
                    progressEvent(_state, 1, 1);
                    // Each entry returned for rootDir is downloaded by its FullName; no filtering
                    // by name or type happens here.
                    var items = client.GetListing(rootDir);
                    if (items.Length == 0)
                    {
                        writeLogEvent("提示", "未发现任何可以抓取的数据。", -1, -1, default);
                    }
                    else
                    {
                        writeLogEvent("提示", $"发现 {items.Length} 个数据文件，开始抓取...", -1, -1, default);
                        int idx = 0;
                        int total = items.Length;
                        foreach (var item in items)
                        {
                            string remoteFileName = item.FullName;
                            // Only the file-name part of the remote path is kept, so all downloads
                            // land directly in Temp.
                            string localFileName = tempDataDirectory + "\\" + Path.GetFileName(remoteFileName);
                            client.DownloadFile(localFileName, remoteFileName);
                            downloadedFiles.Add(localFileName);
                            idx++;
                            // Sleep(0) only gives up the rest of the time slice to other ready
                            // threads; it adds no fixed delay.
                            Thread.Sleep(0);
                            writeLogEvent("提示", $"[{idx} - {total}] {remoteFileName} 抓取成功。", -1, -1, default);
                            // Reports per-file progress, e.g. 3 of 10 after the third download.
                            progressEvent(InstrumentConnectorState.Retrieving, idx, total);
                        }

                        writeLogEvent("提示", $"全部数据文件抓取完成，共 {total} 个。", -1, -1, default);
                    }

                    // Nothing on the host is deleted or moved, so the same files can be listed
                    // again on the next run; repeat results are matched by the lookup in
                    // WriteFtpDataItemToDatabase.
                    client.Disconnect();
                    _state = InstrumentConnectorState.Disconnected;
                    writeLogEvent("提示", "与 Myla 主机的连接已成功断开。", -1, -1, default);
                    progressEvent(_state, 1, 1);
                }
                catch
                {
                    // Logs and sets Error, then rethrows unchanged so Start reports Result 1;
                    // files downloaded so far remain in Temp.
                    _state = InstrumentConnectorState.Error;
                    writeLogEvent("错误", "抓取数据的过程中发生错误！", -1, -1, default);
                    progressEvent(_state, 1, 1);

                    throw;
                }
            }
        }

        /// <summary>
        /// 为指定的要抓取的数据项解析数据并输出到 LIS 库中
        /// </summary>
        private void ResolveData(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // Parses every file in Temp, writes FTP results to the database and moves each handled
            // file into a per-day Completed folder, split into Ftp and Com. Files the resolver
            // cannot handle are left in Temp.
            _state = InstrumentConnectorState.Resolving;
            progressEvent(_state, 1, 1);

            // ===> 1. 创建数据存放目录
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            string pluginPath = PluginConfig.PluginPath;
            string rawDataDirectory = pluginPath + "RawData";
            string tempDataDirectory = pluginPath + "RawData\\Temp";
            // Completed files are grouped per local calendar day in yyyy-MM-dd folders, with FTP
            // and COM results kept apart. Both paths end with a separator so a bare file name can
            // be appended.
            string ftpCompletedDataDirectory = rawDataDirectory + "\\Completed\\Ftp\\" + today + "\\";
            string comCompletedDataDirectory = rawDataDirectory + "\\Completed\\Com\\" + today + "\\";

            // Both folders are created on every run, even when Temp turns out to be empty.
            if (!Directory.Exists(ftpCompletedDataDirectory))
            {
                Directory.CreateDirectory(ftpCompletedDataDirectory);
            }

            if (!Directory.Exists(comCompletedDataDirectory))
            {
                Directory.CreateDirectory(comCompletedDataDirectory);
            }

            // ===> 2. 处理要解析的数据
            var resolver = new BioMylaDataResolver();
            int idx = 0;
            // Full paths in the order GetFiles returns them; the array is taken once, so files
            // that appear during the loop wait for the next run.
            var tempDataFiles = Directory.GetFiles(tempDataDirectory);
            if (tempDataFiles.Length == 0)
            {
                writeLogEvent("提示", "未发现要解析的数据文件。", -1, -1, default);
            }
            else
            {
                // ---> 3.1 - 加载抗菌药物和细菌字典数据
                _antiMapItems = _dictProvider.GetAntibioticMapDictionary(false);
                _organismMapItems = _dictProvider.GetOrganismMapDictionary(false);

                writeLogEvent("提示", $"发现 {tempDataFiles.Length} 个数据文件需要解析，开始解析...", -1, -1, default);
                var completedDataFiles = new List<string>();
                int ignoredFileCounts = 0, insertedFileCounts = 0, mergedFileCounts = 0;
                // Each iteration ends in exactly one counter increment, so inserted + merged +
                // ignored equals idx when the loop finishes.
                while (idx < tempDataFiles.Length)
                {
                    // ---> 3.2 - 数据都存放在临时数据文件中
                    string dataFileName = tempDataFiles[idx];

                    // ---> 交给解析器解析
                    var result = resolver.Resolve(dataFileName);

                    // ---> 如果结果对象中, 包含了要插入数据库的数据
                    if (result.Data != null)
                    {
                        string baseFileName = Path.GetFileName(dataFileName);
                        // Only the FTP model is written to the database; any other model type goes
                        // to the COM branch below.
                        if (result.Data is MylaFtpDataModel ftpDataModel)
                        {
                            Thread.Sleep(0);
                            // FilePath is set before the write so the file row records the
                            // Completed folder rather than Temp.
                            result.DataFileInfo.FilePath = ftpCompletedDataDirectory;
                            // 0 means inserted, 1 merged into a stored isolate, 9 no
                            // susceptibility test. If it throws, the file stays in Temp, the loop
                            // stops and Start returns 3.
                            int state = WriteFtpDataItemToDatabase(result, writeLogEvent, progressEvent);
                            string destFileFullName = ftpCompletedDataDirectory + baseFileName;
                            // Copy with overwrite and then delete acts as a move that tolerates a
                            // same-named file already in today's folder, where File.Move would
                            // throw. The file is moved even when state is 9.
                            File.Copy(dataFileName, destFileFullName, true);
                            File.Delete(dataFileName);
                            completedDataFiles.Add(destFileFullName);
                            Thread.Sleep(0);
                            if (state == 0)
                            {
                                insertedFileCounts++;
                                writeLogEvent("提示", $"[{idx + 1} - {tempDataFiles.Length}] 成功插入，类型：FTP，文件名：{baseFileName}。", -1, -1, default);
                            }
                            else if (state == 1)
                            {
                                mergedFileCounts++;
                                string specimenID = (result.Data as MylaFtpDataModel).RequestResult.TestOrder.Specimen.SpecimenIdentifier;
                                writeLogEvent("提示", $"[{idx + 1} - {tempDataFiles.Length}] 成功合并，类型：FTP，文件名：{baseFileName}。", -1, -1, default);
                            }
                            else
                            {
                                ignoredFileCounts++;
                                writeLogEvent("警告", $"[{idx + 1} - {tempDataFiles.Length}] 无药敏结果，忽略！类型：FTP，文件名：{baseFileName}。", -1, -1, default);
                            }
                        }
                        else
                        {
                            // COM results are counted as ignored and moved to the Com folder
                            // without any database write.
                            Thread.Sleep(0);
                            ignoredFileCounts++;
                            result.DataFileInfo.FilePath = comCompletedDataDirectory;
                            string destFileFullName = comCompletedDataDirectory + baseFileName;
                            File.Copy(dataFileName, comCompletedDataDirectory + baseFileName, true);
                            File.Delete(dataFileName);
                            completedDataFiles.Add(destFileFullName);
                            Thread.Sleep(0);
                            writeLogEvent("提示", $"[{idx + 1} - {tempDataFiles.Length}] 类型：COM，文件名：{baseFileName} 处理完，属于重复数据不存入数据库！", -1, -1, default);
                        }
                    }
                    else
                    {
                        // Counted as ignored as well, but the file stays in Temp.
                        ignoredFileCounts++;
                        writeLogEvent("错误", $"[{idx + 1} - {tempDataFiles.Length}] 文件 {Path.GetFileName(dataFileName)} 无法处理！", -1, -1, default);
                    }

                    idx++;
                    // Progress counts processed files, e.g. 4 of 7 after the fourth.
                    progressEvent(InstrumentConnectorState.Resolving, idx, tempDataFiles.Length);
                    Thread.Sleep(0);
                }

                // idx equals the number of files examined, which at this point is the full count
                // from GetFiles.
                writeLogEvent("成功", $"成功解析 {idx} 个文件，新增 {insertedFileCounts} 株细菌，合并 {mergedFileCounts} 株细菌，忽略 {ignoredFileCounts} 个无药敏结果文件！", -1, -1, default);
            }
        }

        #endregion 数据抓取处理方法

        #region 数据持久化方法

        /// <summary>
        /// 获取 LIS 用户数据库文件完整路径
        /// </summary>
        /// <returns></returns>
        private string GetUserDatabaseFileName()
        {
            // Resolves against the host application's startup folder, not the plugin path.
            return Application.StartupPath + "\\UserData\\LabData.cdb";
        }

        /// <summary>
        /// 打开 LIS 用户数据库
        /// </summary>
        /// <returns></returns>
        private SQLiteConnection OpenUserDatabase()
        {
            var dbf = GetUserDatabaseFileName();
            // The caller owns the returned connection and disposes it through using.
            return SqliteHelper.Open(dbf);
        }

        /// <summary>
        /// 将 FTP 数据项写入到数据库中
        /// </summary>
        /// <returns>
        /// 0 - 插入； 1 - 合并； 9 - 无药敏数据
        /// </returns>
        private int WriteFtpDataItemToDatabase(InstrumentConnectorDataResolveResult dataItem, WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // The caller only passes results whose Data is a MylaFtpDataModel, so the cast does
            // not yield null here.
            var ftpDataModel = dataItem.Data as MylaFtpDataModel;

            // ===> FTPDataModel 中存在属于药敏结果，则逐个插入;

            // ---> 是否存在药敏结果
            bool suOest = ftpDataModel.RequestResult.TestOrder.Tests.Any(w => w.UniversalIdentifier.TestGroupCode.Equals("SU", StringComparison.CurrentCultureIgnoreCase));

            // 如果没有药敏 - 则忽略本数据对象
            if (!suOest)
            {
                return 9;
            }

            // ---> 插入记录
            using (var conn = OpenUserDatabase())
            {
                // ===> 文件记录
                var sqlCmd = new SQLiteCommand("SELECT * FROM T_INSTRUMENT_DATAFILE WHERE FILE_NAME = @fileName", conn);
                sqlCmd.Parameters.Add("@fileName", DbType.String).Value = dataItem.DataFileInfo.FileName;
                var fileAdt = BuildDataAdapter(sqlCmd);

                var fileTable = new DataTable();
                fileAdt.Fill(fileTable);
                WriteFileInfoToDataTable(dataItem, fileTable);

                // ===> 数据记录
                string masterPrimaryKey = fileTable.Rows[0]["ID"].ToString();

                // 检查是否有相同数据
                // 出现原因：Myla 接口会自动去抓取之前的数据，虽然本地已经删除了源文件，但是下次访问的时候，源文件已经被 Myla 重新生成了。
                string specimenId = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier + "-" + ftpDataModel.RequestResult.TestOrder.IsolateNumber;
                // Matches a stored isolate by the same file or by the same ID_NUM, so a result
                // already stored under another file name is found again. exists is true when any
                // row matches, and only the first matching row is updated.
                var cmdCheck = new SQLiteCommand("SELECT * FROM T_DATA WHERE FILE_ID = @fileId OR ID_NUM = @idNum", conn);
                cmdCheck.Parameters.Add("@fileId", DbType.String).Value = masterPrimaryKey;
                cmdCheck.Parameters.Add("@idNum", DbType.String).Value = specimenId;
                var dataAdtCheck = BuildDataAdapter(cmdCheck);
                var dataTableCheck = new DataTable();
                bool exists = dataAdtCheck.Fill(dataTableCheck) > 0;

                // 将数据项写入到 DataTable
                WriteDataInfoToDataTable(dataItem, masterPrimaryKey, dataTableCheck);

                // 将细节项写入到 DataTable
                string detailsPrimaryKey = dataTableCheck.Rows[0]["ID"].ToString();
                var cmdDetails = new SQLiteCommand("SELECT * FROM T_DATA_DETAILS WHERE DATA_ID = @dataId", conn);
                cmdDetails.Parameters.Add("@dataId", DbType.String).Value = detailsPrimaryKey;
                var adtDetails = BuildDataAdapter(cmdDetails);
                var tableDetails = new DataTable();
                adtDetails.Fill(tableDetails);
                // The _New variant only appends rows. Stored MIC details loaded here stay
                // unchanged in the table, so Update leaves them alone, while the DELETE below
                // removes them from the database before the new rows are inserted.
                WriteDataDetailsInfoToDataTable_New(dataItem, detailsPrimaryKey, tableDetails, overrideMode: 1);

                // 数据库写入
                using (var trax = conn.BeginTransaction())
                {
                    try
                    {
                        // 确定记录存在，先行删除明细中已经写入的 MIC 项
                        if (exists)
                        {
                            // Only rows with METHOD 'MIC' for this isolate are removed; detail
                            // rows recorded with other methods survive a merge.
                            SQLiteCommand cmdDelete = new SQLiteCommand("DELETE FROM T_DATA_DETAILS WHERE DATA_ID = @dataId AND METHOD = 'MIC'", conn) { Transaction = trax };
                            cmdDelete.Parameters.Add("@dataId", DbType.String).Value = detailsPrimaryKey;
                            cmdDelete.ExecuteNonQuery();
                        }

                        // 写入操作
                        fileAdt.Update(fileTable);
                        dataAdtCheck.Update(dataTableCheck);
                        adtDetails.Update(tableDetails);
                        trax.Commit();
                    }
                    catch
                    {
                        trax.Rollback();
                        throw;
                    }
                }

                // 返回 0 - 插入 ； 1 - 合并
                if (exists)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 用已有的 <see cref="SQLiteCommand"/> 构造 <see cref="SQLiteDataAdapter"/> 以及 <see cref="SQLiteCommandBuilder"/>。
        /// </summary>
        private SQLiteDataAdapter BuildDataAdapter(SQLiteCommand sqlCmd)
        {
            // The command builder registers itself with the adapter and generates INSERT, UPDATE
            // and DELETE commands from the SELECT, so the local variable need not be kept; the
            // SELECT must read one table with a primary key for UPDATE and DELETE to be generated.
            SQLiteDataAdapter adapter = new SQLiteDataAdapter(sqlCmd);
            SQLiteCommandBuilder commandBuilder = new SQLiteCommandBuilder(adapter);
            return adapter;
        }

        /// <summary>
        /// 以 Sql 语句以及已打开的 <see cref="SQLiteConnection"/> 对象构造 <see cref="SQLiteDataAdapter"/> 以及 <see cref="SQLiteCommandBuilder"/>。
        /// </summary>
        private SQLiteDataAdapter BuildDataAdapter(string sqlText, SQLiteConnection conn)
        {
            // Same as the overload above, but the adapter creates its SELECT command from text on
            // the given connection, so no parameters are bound.
            SQLiteDataAdapter adapter = new SQLiteDataAdapter(sqlText, conn);
            SQLiteCommandBuilder commandBuilder = new SQLiteCommandBuilder(adapter);
            return adapter;
        }

        /// <summary>
        /// 将 COM 数据项写入到数据库中
        /// </summary>
        private void WriteComDataItemToDatabase(InstrumentConnectorDataResolveResult dataItem, WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // Mirrors the FTP write: file row, isolate row, then details, staged in DataTables and
            // written in one transaction.
            var comDataModel = dataItem.Data as MylaComDataModel;
            using (var conn = OpenUserDatabase())
            {
                // ===> 文件记录
                var sqlCmd = new SQLiteCommand("SELECT * FROM T_INSTRUMENT_DATAFILE WHERE FILE_NAME = @fileName", conn);
                sqlCmd.Parameters.Add("@fileName", DbType.String).Value = dataItem.DataFileInfo.FileName;
                SQLiteDataAdapter fileAdt = new SQLiteDataAdapter(sqlCmd);
                SQLiteCommandBuilder abc1 = new SQLiteCommandBuilder(fileAdt);
                var fileTable = new DataTable();
                // existsFile decides below whether stored isolate rows are looked up at all.
                bool existsFile = fileAdt.Fill(fileTable) > 0;
                // 将数据项写入到 DataTable
                WriteFileInfoToDataTable(dataItem, fileTable);

                // ===> 数据记录
                var dataTable = new DataTable();
                string fileId = fileTable.Rows[0]["ID"].ToString();
                // "WHERE 1=0" returns no rows but still gives the adapter the table schema, so the
                // row added by the writer becomes an INSERT.
                string dataSqlText = existsFile ? "SELECT * FROM T_DATA WHERE FILE_ID = @fileId" : "SELECT * FROM T_DATA WHERE 1=0";
                var dataCmd = new SQLiteCommand(dataSqlText, conn);
                dataCmd.Parameters.Add("@fileId", DbType.String).Value = fileId;
                SQLiteDataAdapter dataAdt = new SQLiteDataAdapter(dataCmd);
                SQLiteCommandBuilder abc2 = new SQLiteCommandBuilder(dataAdt);
                bool existsData = dataAdt.Fill(dataTable) > 0;
                // 将数据项写入到 DataTable
                WriteDataInfoToDataTable(dataItem, fileId, dataTable);

                // ===> 数据记录
                var tesitTable = new DataTable();
                string testSqlText = existsData ? "SELECT * FROM T_DATA_DETAILS WHERE DATA_ID = @dataId" : "SELECT * FROM T_DATA_DETAILS WHERE 1=0";
                var testCmd = new SQLiteCommand(testSqlText, conn);
                // The parameter is bound even when the query text has none, with DBNull standing
                // in for the missing isolate ID.
                testCmd.Parameters.Add("@dataId", DbType.String).Value = existsData ? dataTable.Rows[0]["ID"] : DBNull.Value;
                SQLiteDataAdapter testAdt = new SQLiteDataAdapter(testCmd);
                SQLiteCommandBuilder abc3 = new SQLiteCommandBuilder(testAdt);
                testAdt.Fill(tesitTable);
                // 将细节项写入到 DataTable
                string primaryKey = dataTable.Rows[0].Field<string>("ID");
                WriteDataDetailsInfoToDataTable(dataItem, primaryKey, fileTable, 3);

                // 最后一步 - 写入数据库
                using (var trax = conn.BeginTransaction())
                {
                    try
                    {
                        // Same order as the FTP write, file, isolate, details, all inside the
                        // transaction.
                        fileAdt.Update(fileTable);
                        dataAdt.Update(dataTable);
                        testAdt.Update(tesitTable);
                        trax.Commit();
                    }
                    catch
                    {
                        trax.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// 将 COM 口检测到的细节项数据对象写入 <see cref="DataTable"/>。
        /// </summary>
        private DataTable WriteDataDetailsInfoToDataTable(InstrumentConnectorDataResolveResult dataItem, string masterPrimaryKey, DataTable dataTable, int overrideMode) // 1 - ForceRewrite; 2 - RewriteEmpty
        {
            #region 如果没有药敏结果则直接返回

            // Returns the table unchanged unless Data is an FTP model with at least one SU test.
            // For each antibiotic, a stored row with the same instrument code is overwritten (mode
            // 1), filled where empty (mode 2) or left as is (any other mode); codes without a row
            // are appended.
            var ftpDataModel = dataItem.Data as MylaFtpDataModel;
            if (ftpDataModel == null)
            {
                return dataTable;
            }
            bool suOest = ftpDataModel.RequestResult.TestOrder.Tests.Any(w => w.UniversalIdentifier.TestGroupCode.Equals("SU", StringComparison.CurrentCultureIgnoreCase));
            // 如果没有药敏 - 则忽略本数据对象
            if (!suOest)
            {
                return dataTable;
            }

            #endregion

            // 一、foreach tests，将结果拿出来
            foreach (var test in ftpDataModel.RequestResult.TestOrder.Tests)
            {
                if (test.UniversalIdentifier.TestGroupCode.Equals("SU", StringComparison.CurrentCultureIgnoreCase))
                {
                    var items = test.Result.Value.Ast.Antibiotics;
                    // Restarts at 10 for each SU test; the row writers add 10 per antibiotic,
                    // giving 10, 20, 30.
                    int displayOrder = 10;
                    foreach (var item in items)
                    {
                        // --------------------------------------- 如果记录存在，则实施 UPDATE ---------------------------------------
                        bool matched = false;
                        DataRow targetRow = null;
                        // Linear scan with an ordinal, case-sensitive comparison; the first row
                        // whose code matches wins.
                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            targetRow = dataTable.Rows[i];
                            if (targetRow["INSTRUCMENT_ANTI_CODE"].ToString().Equals(item.Code))
                            {
                                matched = true;
                                break;
                            }
                        }
                        if (matched)
                        {
                            if (overrideMode == 1) // 强制覆盖
                            {
                                ForceRewriteRow(masterPrimaryKey, targetRow, ftpDataModel, test, item, ref displayOrder);
                            }
                            else if (overrideMode == 2) // 空值覆盖
                            {
                                RewriteRowEmptyValues(masterPrimaryKey, targetRow, ftpDataModel, test, item, ref displayOrder);
                            }
                        }

                        // --------------------------------------- 如果记录不存在，则实施 INSERT ---------------------------------------
                        else
                        {
                            WriteNewRowToDataTable(masterPrimaryKey, dataTable, ftpDataModel, test, item, ref displayOrder);
                        }
                    }
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Variant used by the FTP write path: every antibiotic of every SU test is appended as a
        /// new row and overrideMode is not read. It relies on the caller deleting stored MIC rows
        /// in the database before saving.
        /// </summary>
        private DataTable WriteDataDetailsInfoToDataTable_New(InstrumentConnectorDataResolveResult dataItem, string masterPrimaryKey, DataTable dataTable, int overrideMode) // 1 - ForceRewrite; 2 - RewriteEmpty
        {
            #region 如果没有药敏结果则直接返回

            var ftpDataModel = dataItem.Data as MylaFtpDataModel;
            if (ftpDataModel == null)
            {
                return dataTable;
            }
            bool suOest = ftpDataModel.RequestResult.TestOrder.Tests.Any(w => w.UniversalIdentifier.TestGroupCode.Equals("SU", StringComparison.CurrentCultureIgnoreCase));
            // 如果没有药敏 - 则忽略本数据对象
            if (!suOest)
            {
                return dataTable;
            }

            #endregion

            // 一、foreach tests，将结果拿出来
            foreach (var test in ftpDataModel.RequestResult.TestOrder.Tests)
            {
                if (test.UniversalIdentifier.TestGroupCode.Equals("SU", StringComparison.CurrentCultureIgnoreCase))
                {
                    var items = test.Result.Value.Ast.Antibiotics;
                    int displayOrder = 10;
                    foreach (var item in items)
                    {
                        // ---> 已有的 MIC 明细在写库前会被删除，这里一律作为新记录插入，避免内存表出现重复数据导致 Update 出错
                        WriteNewRowToDataTable(masterPrimaryKey, dataTable, ftpDataModel, test, item, ref displayOrder);
                        // WriteNewRowToDataTable already adds 10 through the ref parameter, so
                        // with this extra step the orders run 10, 30, 50.
                        displayOrder += 10;
                    }
                }
            }
            return dataTable;
        }

        /// <summary>
        /// 将新的记录写入到 <see cref="DataTable"/>。
        /// </summary>
        private void WriteNewRowToDataTable(string masterPrimaryKey, DataTable dataTable, MylaFtpDataModel ftpDataModel, MylaFtpDataItemRrToTe test, MylaFtpDataItemRrToTeReVaAsAn item, ref int displayOrder)
        {
            // The row is attached before it is filled; every column named below must exist in the
            // schema loaded by SELECT *, or the assignment throws.
            var row = dataTable.NewRow();
            dataTable.Rows.Add(row);

            row["DATA_ID"] = masterPrimaryKey;
            row["ID_NUM"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier + "-" + ftpDataModel.RequestResult.TestOrder.IsolateNumber;
            row["METHOD"] = "MIC";
            row["REVIEW_FLAG"] = "否";
            row["FROM_INSTRUMENT"] = 1;
            row["FROM_LIS"] = 0;
            row["FROM_MANUAL"] = 0;
            row["CREATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            row["SPECIMEN_NUM"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier;
            row["INSTRUMENT_MODE"] = ftpDataModel.Header.SenderName;
            row["CARD_MODE"] = test.Result.BmxResultData.Disposable.DisposableType;
            row["INSTRUCMENT_ANTI_CODE"] = item.Code;
            row["INSTRUCMENT_ANTI_NAME"] = item.Name;
            // Antibiotic codes missing from the map leave the CAMS code, name and standard field
            // columns unset. A non-test mapping gets a MIC suffix, so CAMS code "AMK" becomes
            // "AMK_NM"; a null CamsCode there still yields "_NM".
            if (_antiMapItems.ContainsKey(item.Code))
            {
                var mapper = _antiMapItems[item.Code];
                row["ANTI_CODE"] = mapper.CamsCode;
                row["ANTI_NAME"] = mapper.CamsCnName;
                if (mapper.IsTest)
                {
                    row["STD_FIELD_CODE"] = mapper.CamsCode ?? "";
                    row["STD_FIELD_NAME"] = mapper.CamsCnName ?? "";
                }
                else
                {
                    row["STD_FIELD_CODE"] = mapper.CamsCode + "_NM";
                    row["STD_FIELD_NAME"] = mapper.CamsCnName + "（MIC法）";
                }
            }
            // An empty string, not DBNull, when the antibiotic has no HighMic.
            row["TEST_VALUE"] = item.HighMic == null ? "" : item.HighMic.FullMicValue;
            row["TEST_RESULT"] = item.Category;
            // Missing flags count as false: DeducedDrug null gives 0; SuppressedDrug true gives
            // RELIABLE_FLAG 0 and NEED_REVIEW 1, while null or false gives 1 and 0.
            row["DEDUCE_FLAG"] = item.DeducedDrug.GetValueOrDefault(false) ? 1 : 0;
            row["RELIABLE_FLAG"] = item.SuppressedDrug.GetValueOrDefault(false) ? 0 : 1;
            row["NEED_REVIEW"] = item.SuppressedDrug.GetValueOrDefault(false) ? 1 : 0;
            // The stored order is the value before the increment, so the first antibiotic of a
            // test gets 10.
            row["DISPLAY_ORDER1"] = displayOrder;
            displayOrder += 10;
        }

        /// <summary>
        /// 强制覆盖数据行
        /// </summary>
        private void ForceRewriteRow(string masterPrimaryKey, DataRow row, MylaFtpDataModel ftpDataModel, MylaFtpDataItemRrToTe test, MylaFtpDataItemRrToTeReVaAsAn item, ref int displayOrder)
        {
            // Overwrites the same columns as the insert path, except REVIEW_FLAG, FROM_LIS,
            // FROM_MANUAL and CREATE_TIME, which keep their stored values.
            row["DATA_ID"] = masterPrimaryKey;
            row["ID_NUM"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier + "-" + ftpDataModel.RequestResult.TestOrder.IsolateNumber;
            row["METHOD"] = "MIC";
            row["FROM_INSTRUMENT"] = 1;
            row["SPECIMEN_NUM"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier;
            row["INSTRUMENT_MODE"] = ftpDataModel.Header.SenderName;
            row["CARD_MODE"] = test.Result.BmxResultData.Disposable.DisposableType;
            row["INSTRUCMENT_ANTI_CODE"] = item.Code;
            row["INSTRUCMENT_ANTI_NAME"] = item.Name;
            if (_antiMapItems.ContainsKey(item.Code))
            {
                var mapper = _antiMapItems[item.Code];
                row["ANTI_CODE"] = mapper.CamsCode;
                row["ANTI_NAME"] = mapper.CamsCnName;
                if (mapper.IsTest)
                {
                    row["STD_FIELD_CODE"] = mapper.CamsCode ?? "";
                    row["STD_FIELD_NAME"] = mapper.CamsCnName ?? "";
                }
                else
                {
                    row["STD_FIELD_CODE"] = mapper.CamsCode + "_NM";
                    row["STD_FIELD_NAME"] = mapper.CamsCnName + "（MIC法）";
                }
            }
            row["TEST_VALUE"] = item.HighMic == null ? "" : item.HighMic.FullMicValue;
            row["TEST_RESULT"] = item.Category;
            row["DEDUCE_FLAG"] = item.DeducedDrug.GetValueOrDefault(false) ? 1 : 0;
            row["RELIABLE_FLAG"] = item.SuppressedDrug.GetValueOrDefault(false) ? 0 : 1;
            row["NEED_REVIEW"] = item.SuppressedDrug.GetValueOrDefault(false) ? 1 : 0;
            row["DISPLAY_ORDER1"] = displayOrder;
            displayOrder += 10;
        }

        /// <summary>
        /// 用来自连接器的数据，为数据行的空闲字段赋值。
        /// </summary>
        private void RewriteRowEmptyValues(string masterPrimaryKey, DataRow row, MylaFtpDataModel ftpDataModel, MylaFtpDataItemRrToTe test, MylaFtpDataItemRrToTeReVaAsAn item, ref int displayOrder)
        {
            // Each column goes through DataRowHelper.WriteValueIfFieldIsNullOrEmpty; only
            // DISPLAY_ORDER1 and FROM_INSTRUMENT at the end are assigned directly and so are
            // replaced every time.
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "DATA_ID", masterPrimaryKey);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "ID_NUM", ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier + "-" + ftpDataModel.RequestResult.TestOrder.IsolateNumber);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "METHOD", "MIC");
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "SPECIMEN_NUM", ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "INSTRUMENT_MODE", ftpDataModel.Header.SenderName);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "CARD_MODE", test.Result.BmxResultData.Disposable.DisposableType);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "INSTRUCMENT_ANTI_CODE", item.Code);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "INSTRUCMENT_ANTI_NAME", item.Name);
            if (_antiMapItems.ContainsKey(item.Code))
            {
                var mapper = _antiMapItems[item.Code];
                DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "ANTI_CODE", mapper.CamsCode);
                DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "ANTI_NAME", mapper.CamsCnName);
                if (mapper.IsTest)
                {
                    DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "STD_FIELD_CODE", mapper.CamsCode ?? "");
                    DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "STD_FIELD_NAME", mapper.CamsCnName ?? "");
                }
                else
                {
                    DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "STD_FIELD_CODE", mapper.CamsCode + "_NM");
                    DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "STD_FIELD_NAME", mapper.CamsCnName + "（MIC法）");
                }
            }
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "TEST_VALUE", item.HighMic == null ? "" : item.HighMic.FullMicValue);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "TEST_RESULT", item.Category);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "DEDUCE_FLAG", item.DeducedDrug.GetValueOrDefault(false) ? 1 : 0);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "RELIABLE_FLAG", item.SuppressedDrug.GetValueOrDefault(false) ? 0 : 1);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "NEED_REVIEW", item.SuppressedDrug.GetValueOrDefault(false) ? 1 : 0);
            row["DISPLAY_ORDER1"] = displayOrder;
            row["FROM_INSTRUMENT"] = 1;
            displayOrder += 10;
        }

        /// <summary>
        /// 将细菌主体数据写入到 <see cref="DataTable"/>。
        /// </summary>
        private DataTable WriteDataInfoToDataTable(InstrumentConnectorDataResolveResult dataItem, string fileId, DataTable dataTable)
        {
            // ---> 判断数据项是 FTP 还是 COM
            if (dataItem.Data is MylaFtpDataModel)
            {
                // ---> FTP 以及记录插入
                var ftpDataModel = dataItem.Data as MylaFtpDataModel;
                WriteFtpDataInfoToDataTable(ftpDataModel, fileId, dataTable);
            }
            else
            {
                // ---> COM 以及记录插入
                var comDataModel = dataItem.Data as MylaComDataModel;
                WriteComDataInfoToDataTable(comDataModel, fileId, dataTable);
            }

            return dataTable;
        }

        /// <summary>
        /// 将 FTP 口检测到的细菌主体数据对象写入 <see cref="DataTable"/>。
        /// </summary>
        private void WriteFtpDataInfoToDataTable(MylaFtpDataModel ftpDataModel, string fileId, DataTable dataTable)
        {
            // Writes the isolate row. A row found by the caller's lookup is reused and keeps its
            // ID, FILE_ID and CREATE_TIME, so a merged isolate stays linked to the file row it
            // first came from; other columns change only where the code below assigns them.
            DataRow row;

            // ===> 如果存在记录，则更新此行中的大部分字段
            if (dataTable.Rows.Count > 0)
            {
                row = dataTable.Rows[0];
            }
            // ===> 新记录
            else
            {
                row = dataTable.NewRow();
                dataTable.Rows.Add(row);

                // "N" gives 32 hex digits without hyphens.
                row["ID"] = Guid.NewGuid().ToString("N").ToLower();
                row["FILE_ID"] = fileId;
                row["FROM_LIS"] = 0;
                row["FROM_MANUAL"] = 0;
                row["CREATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            // ===> 去掉最后数字, 采用 ----- 标本编号 SpecimenIdentifier - 分离菌株编号 IsolateNumber
            row["ID_NUM"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier + "-" + ftpDataModel.RequestResult.TestOrder.IsolateNumber;
            var patientId = ftpDataModel.RequestResult.PatientInformation.PatientIdentifier;
            // The literal orphan marker and blank values are skipped, leaving a stored PATIENT_ID
            // in place or DBNull on a new row.
            if (!string.IsNullOrWhiteSpace(patientId) && patientId != "!oRPHaN!")
            {
                row["PATIENT_ID"] = patientId;
            }
            row["PATIENT_FULL_NAME"] = ftpDataModel.RequestResult.PatientInformation.LastName;
            // "男" or M maps to "m", "女" or F to "f", with the letters compared case-insensitively;
            // a null or other value matches no case and leaves the column unchanged. The
            // null-conditional calls keep a null Sex from throwing.
            switch (ftpDataModel.RequestResult.PatientInformation.Sex)
            {
                case "男":
                case var added when added?.Equals("M", StringComparison.CurrentCultureIgnoreCase) == true:
                    {
                        row["PATIENT_SEX"] = "m";
                        break;
                    }
                case "女":
                case var added1 when added1?.Equals("F", StringComparison.CurrentCultureIgnoreCase) == true:
                    {
                        row["PATIENT_SEX"] = "f";
                        break;
                    }
                    // 男 女 M F
            }

            // ---> 计算年龄
            if (ftpDataModel.RequestResult.PatientInformation.Birthdate.HasValue)
            {
                var birthDate = ftpDataModel.RequestResult.PatientInformation.Birthdate.Value;
                // GetCurrentAgeInfo turns the birth date into an age and a unit, stored in
                // separate columns next to the date.
                var ageInfo = GetCurrentAgeInfo(birthDate);
                row["PATIENT_BIRTH_DATE"] = birthDate.ToString("yyyy-MM-dd");
                row["PATIENT_AGE"] = ageInfo.age;
                row["PATIENT_AGE_UNIT"] = ageInfo.unit;
            }

            // ---> 各类科室以及病区
            if (!string.IsNullOrEmpty(ftpDataModel.RequestResult.PatientInformation.HospitalService))
            {
                row["LOCATION_CODE"] = ftpDataModel.RequestResult.PatientInformation.HospitalService;
            }
            if (!string.IsNullOrEmpty(ftpDataModel.RequestResult.PatientInformation.HospitalServiceText))
            {
                row["LOCATION_NAME"] = ftpDataModel.RequestResult.PatientInformation.HospitalServiceText;
                row["LOCATION_LOCALNAME"] = ftpDataModel.RequestResult.PatientInformation.HospitalServiceText;
            }

            // ---> 样本 ===> 收样时间，来自样本检测到达时间
            row["SPECIMEN_NUM"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier;
            // The check-in date prefers the received time; without it the collected date is used,
            // but only if the column is still empty, so a merge does not replace a stored date.
            if (ftpDataModel.RequestResult.TestOrder.Specimen.ReceivedDateTime.HasValue)
            {
                row["SPECIMEN_CHECKIN_DATE"] = ftpDataModel.RequestResult.TestOrder.Specimen.ReceivedDateTime.Value.ToString("yyyy-MM-dd");
            }
            else
            {
                if (row.IsNull("SPECIMEN_CHECKIN_DATE"))
                {
                    if (ftpDataModel.RequestResult.TestOrder.Specimen.CollectedDateTime.HasValue)
                    {
                        row["SPECIMEN_CHECKIN_DATE"] = ftpDataModel.RequestResult.TestOrder.Specimen.CollectedDateTime.Value.ToString("yyyy-MM-dd");
                    }
                }
            }

            // ---> 采集时间，如果没有采集时间，则使用到达时间作为采集时间
            if (ftpDataModel.RequestResult.TestOrder.Specimen.CollectedDateTime.HasValue)
            {
                // Mirror of the rule above: the collection date prefers the collected time and
                // falls back to the received time only when the column is empty. With only a
                // received time on a new row, both dates become the received date.
                row["SPECIMEN_COLLECTION_DATE"] = ftpDataModel.RequestResult.TestOrder.Specimen.CollectedDateTime.Value.ToString("yyyy-MM-dd");
            }
            else
            {
                if (row.IsNull("SPECIMEN_COLLECTION_DATE"))
                {
                    if (ftpDataModel.RequestResult.TestOrder.Specimen.ReceivedDateTime.HasValue)
                    {
                        row["SPECIMEN_COLLECTION_DATE"] = ftpDataModel.RequestResult.TestOrder.Specimen.ReceivedDateTime.Value.ToString("yyyy-MM-dd");
                    }
                }
            }

            // Tests is non-empty here, since the caller returned earlier unless some test has
            // group SU. Organism, instrument and card data all come from the first test, whichever
            // group it has.
            var currentTest = ftpDataModel.RequestResult.TestOrder.Tests[0];
            row["SPECIMEN_CODE"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenType;
            row["SPECIMEN_NAME"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenTypeText;

            // ---> 细菌
            row["ORGANISM_NUM"] = ftpDataModel.RequestResult.TestOrder.IsolateRelativeIdentifier;
            if (currentTest.Result.ResultDateTime.HasValue)
            {
                row["ID_DATE"] = currentTest.Result.ResultDateTime.Value.ToString("yyyy-MM-dd");
            }
            string orgCode = currentTest.Result.Value.Identification.SignificantTaxon.Code;
            string orgName = currentTest.Result.Value.Identification.SignificantTaxon.Name;
            row["INS_ORGANISM_CODE"] = orgCode;
            row["INS_ORGANISM_NAME"] = orgName;
            // Unmapped organism codes leave the CAMS organism columns unset; ORGANISM_TYPE is
            // filled only when the mapped CAMS code is found in _camsOrganismDict.
            if (_organismMapItems.ContainsKey(orgCode))
            {
                var mapper = _organismMapItems[orgCode];
                row["ORGANISM_CODE"] = mapper.CamsCode;
                row["ORGANISM_NAME"] = mapper.CamsEnName;
                row["ORGANISM_LOCALNAME"] = mapper.CamsCnName;
                if (_camsOrganismDict.TryGetValue(mapper.CamsCode, out var orgItem))
                {
                    // ---> 细菌类型
                    row["ORGANISM_TYPE"] = orgItem["ORG_TYPE"];
                }
            }

            // ---> 检验
            row["SPECIMEN_NUM"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier;
            // ---> 如果仪器型号为空 - 则使用检验项中的仪器名称
            if (string.IsNullOrEmpty(ftpDataModel.Header.SenderName))
            {
                // The header SenderName wins; the test's InstrumentName is used only when the
                // header is empty, and when both are empty the column keeps its value.
                if (!string.IsNullOrEmpty(currentTest.InstrumentName))
                {
                    row["INSTRUMENT_MODE"] = currentTest.InstrumentName;
                }
            }
            else
            {
                row["INSTRUMENT_MODE"] = ftpDataModel.Header.SenderName;
            }
            // "KB" only when InstrumentType equals "MANUAL" ignoring case; a null or any other
            // type gives "BM".
            row["INSTRUMENT_MAKER_CODE"] = "MANUAL".Equals(currentTest.InstrumentType, StringComparison.CurrentCultureIgnoreCase) ? "KB" : "BM";
            // Same precedence for the serial number: the header first, then the test's value,
            // otherwise the column is unchanged.
            if (string.IsNullOrEmpty(ftpDataModel.Header.SerialNumber))
            {
                if (!string.IsNullOrEmpty(currentTest.InstrumentSerialNumber))
                {
                    row["INSTRUMENT_SERIAL_NO"] = currentTest.InstrumentSerialNumber;
                }
            }
            else
            {
                row["INSTRUMENT_SERIAL_NO"] = ftpDataModel.Header.SerialNumber;
            }

            // Card columns come from the first test's disposable; the expiration date is written
            // only when present.
            row["CARD_MODE"] = currentTest.Result.BmxResultData.Disposable.DisposableType;
            row["CARD_BAR_CODE"] = currentTest.Result.BmxResultData.Disposable.DisposableIdentifier;
            if (currentTest.Result.BmxResultData.Disposable.ExpirationDate.HasValue)
            {
                row["CARD_EXPIRATION_DATE"] = currentTest.Result.BmxResultData.Disposable.ExpirationDate.Value.ToString("yyyy-MM-dd");
            }
            row["CARD_LOT_NUMBER"] = currentTest.Result.BmxResultData.Disposable.LotNumber;

            // 区分病人的唯一性, 因GIID_HashCode字段报错，放在最后加载
            string keys = $"{row["PATIENT_ID"]}_{row["PATIENT_FULL_NAME"]}_{row["SPECIMEN_NUM"]}_{row["SPECIMEN_CHECKIN_DATE"]}_{row["SPECIMEN_CODE"]}_{row["SPECIMEN_NAME"]}_{row["ORGANISM_CODE"]}_{row["ORGANISM_NAME"]}_{row["ORGANISM_LOCALNAME"]}_{row["SPECIMEN_NUM"]}";
            // The key joins ten row values with "_", SPECIMEN_NUM twice, and DBNull renders as an
            // empty string, so a row without PATIENT_ID yields a key starting with "_". It is
            // built last because it reads columns set above, so new assignments to these columns
            // must stay before it.
            string keysHashCode = GetStringHashCode(keys);
            row["KEYDATA_HASHCODE"] = keysHashCode;
            row["FROM_INSTRUMENT"] = 1;
        }

        /// <summary>
        /// 将检验结果数据的关键字段进行 HashCode 的计算，以此来确定数据是否有重复。
        /// </summary>
        /// <param name="value">要计算的字符串</param>
        private string GetStringHashCode(string value)
        {
            // SHA-1 over the UTF-8 bytes; BitConverter gives uppercase hex pairs joined by
            // hyphens, which are stripped, leaving 40 characters.
            byte[] keyBytes = Encoding.UTF8.GetBytes(value);
            byte[] hashBytes = SHA1.Create().ComputeHash(keyBytes);
            string hashCode = BitConverter.ToString(hashBytes).Replace("-", "");
            return hashCode;
        }

        /// <summary>
        /// 将 COM 口检测到的细菌主体数据对象写入 <see cref="DataTable"/>。
        /// </summary>
        private void WriteComDataInfoToDataTable(MylaComDataModel comDataModel, string fileId, DataTable dataTable)
        {
        }

        /// <summary>
        /// 将数据文件信息对象写入 <see cref="DataTable"/>。
        /// </summary>
        private DataTable WriteFileInfoToDataTable(InstrumentConnectorDataResolveResult dataItem, DataTable dataTable)
        {
            // The first row of the lookup is updated in place; otherwise a new row is appended.
            DataRow row;

            // ---> 包装 DataRow
            if (dataTable.Rows.Count > 0)
            {
                row = dataTable.Rows[0];
            }
            else
            {
                row = dataTable.NewRow();
                dataTable.Rows.Add(row);
                // An existing file row keeps its ID, which T_DATA.FILE_ID refers to.
                row["ID"] = Guid.NewGuid().ToString("N").ToLower();
            }

            // ---> 包装对象
            DataFileInfoModel fileInfo = dataItem.DataFileInfo;

            // ---> 给属性赋值
            if (dataItem.Data is MylaFtpDataModel)
            {
                var ftpDataModel = dataItem.Data as MylaFtpDataModel;
                // UID is the specimen identifier, read from whichever model type Data holds.
                row["UID"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier;
            }
            else
            {
                var comDataModel = dataItem.Data as MylaComDataModel;
                row["UID"] = comDataModel.SpecimenId;
            }

            row["FILE_NAME"] = fileInfo.FileName;
            row["FILE_HASHCODE"] = fileInfo.FileHashCode;
            row["FILE_SIZE"] = fileInfo.FileSize;
            row["FILE_FORMAT"] = fileInfo.FileFormat;
            // Times are stored as text in yyyy-MM-dd HH:mm:ss, the same format CREATE_TIME uses.
            row["FILE_RECEVIE_TIME"] = fileInfo.FileReceiveTime.ToString("yyyy-MM-dd HH:mm:ss");
            row["FILE_PATH"] = fileInfo.FilePath;
            row["PROCESS_STATE"] = fileInfo.ProcessState;
            // Without a ProcessTime the column is given null.
            row["PROCESS_TIME"] = fileInfo.ProcessTime.HasValue ? fileInfo.ProcessTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : null;

            return dataTable;
        }

        #endregion 数据持久化方法
    }
}
