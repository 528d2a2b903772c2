/*
 * Copies result files from a VITEK2 host over FTP into a local Temp folder, then parses each file,
 * moves it into a per-day archive folder, and writes FTP-format results into a local SQLite
 * database. Start runs RetrieveData and then ResolveData. A retrieval failure returns result code
 * 1 and parsing is skipped, a parsing failure returns 3, and a full run returns 0. Each phase
 * stores its state in the shared _state field and reports it through progressEvent, so GetState
 * returns the latest phase. For each file, the database write fills three DataTables (file info,
 * test data, details) and commits them in one transaction.
 */
using FluentFTP;
using Elledex.InstrumentConnector.BioMerieux.Vitek2FTP.Models;
using Elledex.InstrumentConnector.Models;
using Elledex.Plugins.Core;
using Elledex.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Elledex.InstrumentConnector.BioMerieux.Vitek2FTP
{
    /// <summary>
    /// One instance keeps the connector state and the two mapping dictionaries between calls. Each
    /// Start call runs one complete retrieve-then-resolve pass over the Temp folder.
    /// </summary>
    public class Vitek2FtpConnector : BaseInstrumentConnector
    {
        #region 字段

        /// <summary>
        /// Holds the phase most recently reached. Connection and resolution steps write it, Close
        /// resets it to Idle, and GetState reads it.
        /// </summary>
        private InstrumentConnectorState _state; //当前状态
        /// <summary>
        /// Created once in the constructor from PluginConfig.DictFileName. ResolveData asks it for
        /// the antibiotic and organism maps on every run that finds files.
        /// </summary>
        private IInstrumentDictionaryProvider _dictProvider; //数据字典接口

        /// <summary>
        /// Keyed by instrument antibiotic code. It stays null until ResolveData loads it, so the
        /// row-writing helpers can only run after that load.
        /// </summary>
        private IDictionary<string, InstrumentCamsAntiMapItem> _antiMapItems; //抗菌药物字典
        /// <summary>
        /// Keyed by instrument organism code and read by WriteFtpDataInfoToDataTable. Like the
        /// antibiotic map, it is loaded in ResolveData before any database write.
        /// </summary>
        private IDictionary<string, InstrumentCamsOrganismMapItem> _organismMapItems; //细菌字典
        #endregion

        #region 构造函数

        /// <summary>
        /// The registration info is built first, and then the dictionary provider is bound to the
        /// configured dictionary file.
        /// </summary>
        public Vitek2FtpConnector()
        {
            // Keeps the registration identity that BuildRegisterInfoInstance builds.
            _registerInfo = BuildRegisterInfoInstance();
            _dictProvider = new Vitek2DictionaryProvider(PluginConfig.DictFileName);
        }
        /// <summary>
        /// Builds the fixed identity of this connector. The CheckNum field is derived from the
        /// other fields after they are all set.
        /// </summary>
        protected override InstrumentConnectorRegisterInfo BuildRegisterInfoInstance()
        {
            var registerInfo = new InstrumentConnectorRegisterInfo
            {
                Id = new Guid("AA0CBF18-B953-4792-A567-D5F03955B60C"),
                Code = "BioMerieux.Vitek2FTP",
                Name = "VITEK2药敏系统 FTP 连接器",
                InstrumentName = "VITEK2",
                Provider = "Contoso Diagnostics",
                PublishDate = new DateTime(2023, 07, 20),
                Version = "1.1.11.9"
            };
            // BuildCheckNum receives the filled-in instance, so this line comes after every other
            // property has been assigned.
            registerInfo.CheckNum = BuildCheckNum(registerInfo);
            return registerInfo;
        }

        #endregion

        #region 方法成员

        /// <summary>
        /// 获取连接器的当前状态。
        /// </summary>
        /// <returns></returns>
        public override InstrumentConnectorState GetState()
        {
            // Before any Start or Close call, this returns the default value of the state enum.
            return _state;
        }


        /// <summary>
        /// 处理获取和解析仪器数据的流程。
        /// </summary>
        /// <param name="writeLogEvent">记录日志的事件</param>
        /// <param name="progressEvent">报告连接器当前进度的事件。</param>
        /// <returns></returns>
        public override InstrumentConnectorResult Start(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // If retrieval throws, parsing is not attempted. Files already sitting in Temp from
            // earlier runs stay there until a later run parses them.
            try
            {
                //从 FTP 主机抓取 VITEK2 数据并保存到本地
                RetrieveData(writeLogEvent, progressEvent);
            }
            catch (Exception ex)
            {
                // The log line gives no detail. The caller gets the message in Message and the
                // whole exception in Data.
                writeLogEvent("错误", $"从 VITEK2 主机获取数据的过程中发生错误！", -1, -1);
                return new InstrumentConnectorResult
                {
                    Result = 1,
                    Message = ex.Message,
                    Data = ex
                };
            }
            // Resolution runs even when nothing was downloaded, because ResolveData scans the Temp
            // folder itself and will also pick up files left by earlier runs.
            try
            {
                //解析已抓取的 VITEK2 数据文件，并将数据写入本地数据库
                ResolveData(writeLogEvent, progressEvent);
                writeLogEvent("成功", "- OK - 所有数据解析完毕。");
            }
            catch (Exception ex)
            {
                // Files handled before the failure have already been archived and written. Only
                // the failing file and those after it stay in Temp.
                writeLogEvent("错误", $"解析数据的过程中发生错误！原因：{ex.Message}");
                return new InstrumentConnectorResult
                {
                    Result = 3,
                    Message = ex.Message,
                    Data = ex
                };
            }
            // Result 0 means both the retrieval phase and the resolution phase completed.
            return new InstrumentConnectorResult { Result = 0 };
        }

        /// <summary>
        /// 断开仪器连接器与仪器的连接。
        /// </summary>
        /// <param name="writeLogEvent">记录日志的事件</param>
        /// <param name="progressEvent">报告连接器当前进度的事件。</param>
        /// <returns></returns>
        public override InstrumentConnectorResult Close(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            //将连接器重置为空闲状态
            _state = InstrumentConnectorState.Idle;
            // Close does not touch any FTP connection, because RetrieveData disposes its client
            // when it returns.
            writeLogEvent("提示", $"连接器已经关闭。");
            // Reports progress as 1 of 1 so that listeners see a finished state.
            progressEvent(_state, 1, 1);
            return new InstrumentConnectorResult { Result = 0 };
        }

        /// <summary>
        /// 读取连接器配置项。
        /// </summary>
        /// <returns></returns>
        public override InstrumentConnectorConfig ReadConfig()
        {
            // Reads the JSON file on every call. A missing or unreadable file throws to the
            // caller.
            var cfg = File.ReadAllText(PluginConfig.ConfigFileName);
            var configInfo = JsonConvert.DeserializeObject<Vitek2FtpConfigInfo>(cfg);
            // Exposes the typed configuration as a flat key/value dictionary for the host.
            var retConfig = new InstrumentConnectorConfig { Items = configInfo.GetKeyValueDictionary() };
            return retConfig;
        }

        /// <summary>
        /// 将配置项存储到配置文件中
        /// </summary>
        /// <param name="config">待存储的配置项</param>
        public override void WriteConfig(InstrumentConnectorConfig config)
        {
            // Loads the current file first and applies the supplied items onto that model. The
            // whole model is then written back as indented JSON, replacing the file.
            var configFileName = PluginConfig.ConfigFileName;
            var cfg = File.ReadAllText(configFileName);
            var configInfo = JsonConvert.DeserializeObject<Vitek2FtpConfigInfo>(cfg);
            configInfo.SetFromKeyValueDictionary(config.Items);
            File.WriteAllText(configFileName, JsonConvert.SerializeObject(configInfo, Formatting.Indented));
        }

        #endregion

        #region 帮助方法

        /// <summary>
        /// 根据当前的 VITEK2 连接配置构造 FTP 客户端实例
        /// </summary>
        /// <returns>FTP 客户端的实例</returns>
        private FtpClient BuildFtpClientInstanceFromJsonConfigFile(Vitek2FtpConfigInfo config)
        {
            // Only builds the client from FtpServer settings and does not connect. The caller sets
            // the timeout and calls Connect.
            var credentials = new NetworkCredential(config.FtpServer.Username, config.FtpServer.Password);
            var ftpClient = new FtpClient(config.FtpServer.Host, credentials, config.FtpServer.Port);
            return ftpClient;
        }

        /// <summary>
        /// 从仪器主机抓取数据文件的过程
        /// </summary>
        /// <param name="writeLogEvent">记录日志的事件</param>
        /// <param name="progressEvent">报告连接器当前进度的事件。</param>
        private void RetrieveData(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            //更新状态为连接主机
            _state = InstrumentConnectorState.Connecting;
            // The first progress report of a run announces the Connecting phase.
            progressEvent(_state);

            //本地数据路径
            var path = PluginConfig.PluginPath + "RawData";
            // ResolveData builds this same Temp path separately from PluginConfig.PluginPath. The
            // two must stay in step, or downloaded files will never be parsed.
            var tempDir = $@"{path}\Temp";

            //存储抓取到的文件路径
            var dataFilePathList = new List<string>();

            //从 PluginConfig 读取 vitek2 配置项
            var cfg = File.ReadAllText(PluginConfig.ConfigFileName);
            // The typed model is deserialized again here, rather than taken from ReadConfig,
            // because the nested FtpServer settings are needed.
            var vitek2Config = JsonConvert.DeserializeObject<Vitek2FtpConfigInfo>(cfg);

            //检查数据根目录节点是否为空
            var remoteDataDir = string.IsNullOrEmpty(vitek2Config.FtpServer.RootDir) ? "\\upload" : vitek2Config.FtpServer.RootDir;

            //创建 FTP 客户端
            using (var ftpClient = BuildFtpClientInstanceFromJsonConfigFile(vitek2Config))
            {
                //根据映射规则查找到指定位置
                if (!Directory.Exists(tempDir))
                {
                    // The Temp folder is created before connecting, so the download step always
                    // has a target.
                    Directory.CreateDirectory(tempDir);
                }

                //尝试与 VITEK2 主机建立连接
                try
                {
                    // The configured timeout is in seconds and is converted to milliseconds; a
                    // null value falls back to 30 seconds. For example, Timeout 15 gives
                    // ConnectTimeout 15000, and null gives 30000.
                    ftpClient.Config.ConnectTimeout = (vitek2Config.FtpServer?.Timeout ?? 30) * 1000;
                    ftpClient.Connect();
                    //更新状态为已连接
                    _state = InstrumentConnectorState.Connected;
                    // Connected is reported only after Connect returns without throwing.
                    progressEvent(_state);
                }
                catch (Exception ex)
                {
                    //更新状态为已断开
                    _state = InstrumentConnectorState.Disconnected;
                    writeLogEvent("错误", $"无法连接 VITEK2 主机！");
                    progressEvent(_state);
                    // Wraps the connection failure with host, port, the timeout in milliseconds
                    // and the username, with the password masked. The original exception is kept
                    // as InnerException, and Start turns this into result code 1.
                    throw new Exception($"无法连接 VITEK2 主机: {ftpClient.Host}:{ftpClient.Port} Timeout参数:{ftpClient.Config.ConnectTimeout}毫秒,凭据:{vitek2Config.FtpServer.Username}|******", ex);
                }

                try
                {
                    // From this point on, any failure is handled by the catch below, which marks
                    // the state Disconnected and rethrows.
                    writeLogEvent("提示", $"连接成功...");
                    //更新状态为主机上准备要下载的数据文件
                    _state = InstrumentConnectorState.Prepared;
                    writeLogEvent("提示", $"正在检索需要抓取的数据...");
                    progressEvent(_state);

                    //获取目录中的所有条目
                    var dataItems = ftpClient.GetListing(remoteDataDir);
                    // An empty listing is only logged. The client still goes through the normal
                    // disconnect below.
                    if (dataItems.Length == 0)
                    {
                        writeLogEvent("提示", $"未发现任何可以抓取的数据。");
                    }
                    else
                    {
                        //遍历所有文件
                        writeLogEvent("提示", $"发现 {dataItems.Length} 个数据文件，开始抓取...");
                        // cnt counts completed downloads for the "[n - total]" log text and for
                        // progress. For example, the third of ten entries logs [3 - 10].
                        int cnt = 0;
                        int totalCount = dataItems.Length;
                        foreach (var li in dataItems)
                        {
                            // Every entry returned by GetListing is downloaded. Entries are not
                            // filtered by type.
                            var fileName = li.FullName;
                            // Only the file-name part of the remote path is kept. Two remote
                            // entries with the same name would therefore map to one local path in
                            // Temp.
                            var localPath = tempDir + "\\" + Path.GetFileName(fileName);
                            // FluentFTP takes the local path first and the remote path second.
                            ftpClient.DownloadFile(localPath, fileName);
                            dataFilePathList.Add(localPath);// 记录已下载的的文件名
                            cnt++;
                            // Gives up the rest of the time slice to other ready threads between
                            // downloads.
                            Thread.Sleep(0); // 对外吐出CPU
                            writeLogEvent("提示", $"[{cnt} - {totalCount}] {fileName} 抓取成功。");
                            // Progress stays in the Prepared state while count and total advance,
                            // for example 4 of 12.
                            progressEvent(InstrumentConnectorState.Prepared, cnt, totalCount);
                        }
                        writeLogEvent("提示", $"全部数据文件抓取完成，共 {totalCount} 个。");
                    }

                    //断开与 VITEK2 主机的连接
                    ftpClient.Disconnect();
                    //更新状态为与主机断开连接
                    _state = InstrumentConnectorState.Disconnected;
                    // Remote files are not deleted, so every run downloads the whole listing
                    // again. Repeats are reconciled later by the FILE_NAME and ID_NUM lookups in
                    // the database writer.
                    writeLogEvent("提示", $"与 VITEK2 主机的连接已成功断开。");
                    progressEvent(_state);
                }
                catch
                {
                    //更新状态为已断开
                    _state = InstrumentConnectorState.Disconnected;
                    // State becomes Disconnected before rethrowing. The using block still disposes
                    // the client, and Start reports result code 1.
                    writeLogEvent("错误", $"抓取数据的过程中发生错误！");
                    progressEvent(_state);
                    // A bare throw keeps the original exception and its stack trace.
                    throw;
                }
            }
        }

        /// <summary>
        /// 数据解析的过程
        /// </summary>
        /// <param name="writeLogEvent">记录日志的事件</param>
        /// <param name="progressEvent">报告连接器当前进度的事件。</param>
        private void ResolveData(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            //更新状态为解析数据文件
            _state = InstrumentConnectorState.Resolving;
            // Parsing starts by announcing the Resolving phase, even if the Temp folder turns out
            // to be empty.
            progressEvent(_state);

            //获取当天的日期
            var today = DateTime.Today.ToString("yyyy-MM-dd");
            // All paths below are built from PluginPath by string concatenation, matching the Temp
            // path used in RetrieveData.
            var pluginPath = PluginConfig.PluginPath;

            var path = pluginPath + "RawData";
            var tempDir = pluginPath + @"RawData\Temp";
            // Archive folders are split by source type and by day, with one subfolder per day
            // named yyyy-MM-dd.
            var destFilesPathFtp = path + $@"\Completed\Ftp\{today}\";
            var destFilesPathCom = path + $@"\Completed\Com\{today}\";
            // Both archive folders are created up front, so the copy steps in the loop cannot fail
            // on a missing directory.
            if (!Directory.Exists(destFilesPathFtp))
            {
                Directory.CreateDirectory(destFilesPathFtp);
            }
            if (!Directory.Exists(destFilesPathCom))
            {
                Directory.CreateDirectory(destFilesPathCom);
            }

            //创建 VITEK2 FTP 数据解析器
            var dataResolver = new BioVitek2DataResolver();
            // Counts files visited. It is also the running position in log lines and the total
            // shown in the final summary.
            var curIndex = 0;

            // Takes every file in Temp, whichever run downloaded it.
            var pathList = Directory.GetFiles(tempDir);
            // Returns before the dictionaries are loaded, so the map fields keep their earlier
            // values or stay null.
            if (pathList.Length == 0)
            {
                writeLogEvent("提示", "未发现要解析的数据文件。");
                return;
            }

            //加载字典
            _antiMapItems = _dictProvider.GetAntibioticMapDictionary(false);
            _organismMapItems = _dictProvider.GetOrganismMapDictionary(false);

            writeLogEvent("提示", $"发现 {pathList.Length} 个数据文件需要解析，开始解析...");

            //存储文件目的路径
            var destPathList = new List<string>();

            // Counts files that end up neither inserted nor merged: FTP files with no
            // susceptibility results, COM files, and files that could not be parsed.
            int illegalFileCount = 0; //忽略的文件数量
            // Counts files whose result produced a new T_DATA row.
            int successCount = 0; //新增的数量
            // Counts files whose result matched an existing T_DATA row.
            int mergeCount = 0; //合并的数量

            // Each iteration handles one file, advances curIndex and reports progress, so progress
            // reaches pathList.Length even when files fail to parse.
            while (curIndex < pathList.Length)
            {
                //脱粒后的 VITEK2 FTP 数据文件
                var dataFile = pathList[curIndex];

                //解析数据文件
                var dataResolveResult = dataResolver.Resolve(dataFile);

                //检查解析是否成功
                if (dataResolveResult.Data != null)
                {
                    //判断数据类型
                    var fileName = Path.GetFileName(dataFile);
                    // The type of the parsed model decides the branch. Any non-null result that is
                    // not the FTP model goes to the COM branch.
                    if (dataResolveResult.Data is Vitek2FtpDataModel)
                    {
                        //写入数据库之前，先让出 CPU
                        Thread.Sleep(0);
                        //注入数据文件信息
                        dataResolveResult.DataFileInfo.FilePath = destFilesPathFtp;

                        //尝试写入数据库
                        var writeToDB = WriteFtpDataItemToDatabase(dataResolveResult, writeLogEvent, progressEvent);

                        //拷贝文件到目的路径
                        var destPath = destFilesPathFtp + fileName;
                        // The database write happens before this copy. If the write throws, the
                        // file is never moved and stays in Temp for the next run. Copy with
                        // overwrite followed by Delete works as a move that replaces any archived
                        // file of the same name.
                        File.Copy(dataFile, destPath, true);
                        File.Delete(dataFile);

                        //记录已处理文件路径
                        destPathList.Add(destPath);
                        Thread.Sleep(0);//让出 CPU

                        // The writer returns 0 for a new record and 1 for a merge into an existing
                        // one. Any other value, in practice 9 when there are no susceptibility
                        // results, counts as ignored, yet the file is still archived above.
                        if (writeToDB == 0) //写入成功
                        {
                            successCount++;
                            writeLogEvent("提示", $"[{curIndex + 1} - {pathList.Length}] 成功插入，类型：FTP，文件名：{fileName}。");
                        }
                        else if (writeToDB == 1) //合并成功
                        {
                            mergeCount++;
                            writeLogEvent("提示", $"[{curIndex + 1} - {pathList.Length}] 成功合并，类型：FTP，文件名：{fileName}。");
                        }
                        else
                        {
                            illegalFileCount++;
                            writeLogEvent("警告", $"[{curIndex + 1} - {pathList.Length}] 无药敏结果，忽略！类型：FTP，文件名：{fileName}。");
                        }

                    }
                    else //COM口
                    {
                        //写入数据库之前，先让出 CPU
                        Thread.Sleep(0);

                        // COM files are archived and counted as ignored without any database
                        // write.
                        illegalFileCount++;
                        //注入数据文件信息
                        dataResolveResult.DataFileInfo.FilePath = destFilesPathCom;
                        //拷贝文件到目的路径
                        var destPath = destFilesPathCom + fileName;
                        // Same move pattern as the FTP branch, but into the COM archive folder.
                        File.Copy(dataFile, destPath, true);
                        File.Delete(dataFile);

                        //记录已处理文件路径
                        destPathList.Add(destPath);
                        Thread.Sleep(0);//让出 CPU
                        writeLogEvent("提示", $"[{curIndex + 1} - {pathList.Length}] 类型：COM，文件名：{fileName} 处理完，属于重复数据不存入数据库！");
                    }
                }
                else
                {
                    // When no model comes back, the file is neither moved nor deleted. It stays in
                    // Temp and is tried again on every later run.
                    illegalFileCount++;
                    writeLogEvent("错误", $"[{curIndex + 1} - {pathList.Length}] 文件 {Path.GetFileName(dataFile)} 无法处理！");
                }
                curIndex++;
                // Progress is reported after curIndex is incremented, so the last file reports n
                // of n.
                progressEvent(InstrumentConnectorState.Resolving, curIndex, pathList.Length);
                Thread.Sleep(0); //对外吐出CPU
            }
            // curIndex equals the file count here. For example, 5 files might give 3 new, 1 merged
            // and 1 ignored, because every file adds to exactly one counter.
            writeLogEvent("成功", $"成功解析 {curIndex} 个文件，新增 {successCount} 株细菌，" +
                $"合并 {mergeCount} 株细菌，" +
                $"忽略 {illegalFileCount} " +
                $"个无药敏结果文件！",
                -1, -1);
        }

        #region 写入数据库相关

        /// <summary>
        /// 获取用户本地数据库的完整路径
        /// </summary>
        /// <returns>本地数据库的完整路径</returns>
        private string GetUserDatabaseFileName()
        {
            // The database sits under the application's startup folder, not under the plugin
            // folder.
            return Application.StartupPath + @"\UserData\LabData.cdb";
        }

        /// <summary>
        /// 打开本地数据文件
        /// </summary>
        /// <returns>SQLiteConnection 实例</returns>
        private SQLiteConnection OpenUserDatabase()
        {
            // Each call opens a new connection. The caller owns it and disposes it through using.
            return Sqlite.SqliteHelper.Open(GetUserDatabaseFileName());
        }

        /// <summary>
        /// 打开用户本地数据文件，将 FTP VITEK2 数据写入到本地数据库
        /// </summary>
        /// <param name="dataItem">FTP VITEK2 数据</param>
        /// <param name="writeLogEvent">记录日志的事件</param>
        /// <param name="progressEvent">状态报告事件</param>
        private int WriteFtpDataItemToDatabase(InstrumentConnectorDataResolveResult dataItem, WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            // The caller only passes results whose Data is a Vitek2FtpDataModel, so this cast
            // yields the model.
            var ftpModel = dataItem.Data as Vitek2FtpDataModel;
            // An identification-only test ("ID", case-insensitive under the current culture)
            // returns 9 before the database is opened. Nothing is written for that file.
            if (ftpModel.RequestResult.TestOrder.Test.UniversalIdentifier.TestIdentifier.Equals("ID", StringComparison.CurrentCultureIgnoreCase))
            {
                //无药敏结果，忽略
                return 9;
            }

            using (var conn = OpenUserDatabase())
            {
                //==========================================================================================
                //把文件信息插入 T_INSTRUMENT_DATAFILE
                //==========================================================================================
                //查找 T_INSTRUMENT_DATAFILE 是否有满足条件的记录
                var cmd = new SQLiteCommand("SELECT * FROM T_INSTRUMENT_DATAFILE WHERE FILE_NAME = @fileName", conn);
                // The file record is matched by file name only. A re-downloaded file with the same
                // name updates the existing T_INSTRUMENT_DATAFILE row instead of adding one.
                cmd.Parameters.Add("@fileName", DbType.String).Value = dataItem.DataFileInfo.FileName;
                // The adapter gets a command builder, so Update later inserts or updates whatever
                // the row helpers put into ds1.
                var dataAdapter1 = BuildDataAdapter(cmd);
                var ds1 = new DataTable();
                dataAdapter1.Fill(ds1);

                //向 DataTable 中插入或更新一行
                WriteFileInfoToDataTable(dataItem, ds1);

                //==========================================================================================
                //把检验数据插入 T_DATA
                //==========================================================================================

                //获取 T_INSTRUMENT_DATAFILE 主键
                var fileId = ds1.Rows[0]["ID"].ToString();

                //计算检探编号 ID_NUM，样本编号 + 菌编号
                //样本编号
                var specimenId = ftpModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier;
                //菌编号
                var isolateNumber = ftpModel.RequestResult.TestOrder.IsolateNumber;
                //检探编号 ID_NUM = 样本编号-菌编号
                var idNum = specimenId + "-" + isolateNumber;

                //查找 FILE_ID 或 ID_NUM 是否存在对应的记录
                cmd = new SQLiteCommand($"SELECT * FROM T_DATA WHERE FILE_ID = @fileId OR ID_NUM = @idNum", conn);
                // Matching on FILE_ID or ID_NUM means either a known file or the same
                // specimen-isolate pair finds the existing row. For example, specimen 1001 with
                // isolate 2 matches ID_NUM "1001-2". When several rows match, the writer updates
                // only Rows[0].
                cmd.Parameters.Add("@fileId", DbType.String).Value = fileId;
                cmd.Parameters.Add("@idNum", DbType.String).Value = idNum;
                var dataAdapter2 = BuildDataAdapter(cmd);
                var ds2 = new DataTable();
                // A match marks this write as a merge. That decides the MIC delete inside the
                // transaction and the return value of 1.
                var found = dataAdapter2.Fill(ds2) > 0;

                //向 DataTable 中插入或更新一行
                WriteDataInfoToDataTable(dataItem, fileId, ds2);

                //==========================================================================================
                //将数据明细存储到 T_DATA_DETAILS
                //==========================================================================================

                //获取 T_DATA 主键
                var masterPrimaryKey = ds2.Rows[0]["ID"].ToString();
                //构建从表查询语句
                cmd = new SQLiteCommand("SELECT * FROM T_DATA_DETAILS WHERE DATA_ID = @dataId", conn);
                // ds2.Rows[0] always exists at this point, because WriteFtpDataInfoToDataTable
                // adds a row when none was found. A new record uses its freshly generated ID.
                cmd.Parameters.Add("@dataId", DbType.String).Value = masterPrimaryKey;
                var dataAdapter3 = BuildDataAdapter(cmd);
                var ds3 = new DataTable();
                // The loaded detail rows stay Unchanged, and the _New helper appends one new row
                // per antibiotic. On a merge, the MIC delete below keeps the old MIC rows from
                // standing next to the new ones.
                dataAdapter3.Fill(ds3);

                //向 DataTable 中插入或更新若干行
                WriteDataDetailsInfoToDataTable_New(dataItem, masterPrimaryKey, ds3, 3);
                //==========================================================================================
                //后续处理
                //==========================================================================================

                //开启事务处理
                var transaction = conn.BeginTransaction();
                // The transaction opens only after all three tables are prepared in memory, so it
                // stays short. The adapters run on the same connection.
                try
                {
                    //在操作之前，先删掉 MIC 法的数据，确保重复数据能够覆盖上去
                    //这样做的前提是，一个 MIC 方法的结果数据行只能出现一次，否则会有问题
                    if (found)
                    {
                        // Only MIC rows of this record are removed, so detail rows of any other
                        // METHOD survive a merge. Loaded rows are Unchanged, so Update does not
                        // write them back.
                        var delCmd = new SQLiteCommand("DELETE FROM T_DATA_DETAILS WHERE DATA_ID = @dataId AND METHOD = 'MIC'", conn);
                        delCmd.Transaction = transaction;
                        delCmd.Parameters.Add("@dataId", DbType.String).Value = masterPrimaryKey;
                        delCmd.ExecuteNonQuery();
                    }

                    //更新 T_INSTRUMENT_DATAFILE 表
                    dataAdapter1.Update(ds1);
                    //更新 T_DATA 表
                    dataAdapter2.Update(ds2);
                    //更新 T_DATA_DETAILS 表
                    dataAdapter3.Update(ds3);
                    //提交事务
                    transaction.Commit();
                }
                catch
                {
                    //回滚事务
                    transaction.Rollback();
                    // After rollback none of the three tables has changed. The rethrow aborts
                    // ResolveData with this file still in Temp, and Start returns 3.
                    throw;
                }

                // Reaching here means the commit succeeded, and the return value tells ResolveData
                // whether to count a merge or a new record.
                if (found)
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
        /// 构建 DataAdapter 实例并加载 CommandBuilder
        /// </summary>
        /// <param name="sqlCmd">SqliteCommand</param>
        /// <returns>DataAdapter 实例</returns>
        private SQLiteDataAdapter BuildDataAdapter(SQLiteCommand sqlCmd)
        {
            //构建表数据访问适配器
            var dataAdapter = new SQLiteDataAdapter(sqlCmd);

            //自动构造更新命令
            var cb = new SQLiteCommandBuilder(dataAdapter);

            //返回数据适配器实例
            return dataAdapter;
        }

        /// <summary>
        /// 构建 DataAdapter 实例并加载 CommandBuilder
        /// </summary>
        /// <param name="sqlText">SQL 查询语句</param>
        /// <param name="conn">本地数据库连接的 Connection</param>
        /// <returns>数据适配器实例</returns>
        private SQLiteDataAdapter BuildDataAdapter(string sqlText, SQLiteConnection conn)
        {
            //构建表数据访问适配器
            var dataAdapter = new SQLiteDataAdapter(sqlText, conn);

            //自动构造更新命令
            var cb = new SQLiteCommandBuilder(dataAdapter);

            //返回数据适配器实例
            return dataAdapter;
        }

        /// <summary>
        /// 将 COM 数据以及解析结果写入数据库。
        /// </summary>
        /// <param name="dataItem">待写入的数据项，含解析结果</param>
        /// <param name="writeLogEvent">记录日志的事件</param>
        /// <param name="progressEvent">状态报告事件</param>
        private void WriteComDataItemToDatabase(InstrumentConnectorDataResolveResult dataItem, WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent)
        {
            _ = dataItem.Data as Vitek2ComDataModel;

            // Follows the same three-table, single-transaction pattern as the FTP writer, but
            // looks up the dependent tables only when their parent was already found.
            using (var conn = OpenUserDatabase())
            {
                //==========================================================================================
                //把文件信息插入 T_INSTRUMENT_DATAFILE
                //==========================================================================================
                //查找 T_INSTRUMENT_DATAFILE 是否有满足条件的记录
                var command = new SQLiteCommand("SELECT * FROM T_INSTRUMENT_DATAFILE WHERE FILE_NAME = @fileName", conn);
                command.Parameters.Add("@fileName", DbType.String).Value = dataItem.DataFileInfo.FileName;
                var dataAdapter = new SQLiteDataAdapter(command);
                _ = new SQLiteCommandBuilder(dataAdapter);
                var ds = new DataTable();
                // found tells whether a file record with this name already exists. Only then is an
                // existing T_DATA row looked up.
                var found = dataAdapter.Fill(ds) > 0;

                //DataTable 写入一行
                WriteFileInfoToDataTable(dataItem, ds);

                //==========================================================================================
                //把检验数据插入 T_DATA
                //==========================================================================================
                //查找 T_DATA 是否有满足条件的记录
                var ds1 = new DataTable();
                //获取 T_INSTRUMENT_DATAFILE 主键
                var fileId = ds.Rows[0]["ID"].ToString();
                // "WHERE 1=0" returns no rows but still gives the DataTable its column schema. The
                // adapter and its command builder can therefore insert new rows. The query is
                // switched to a FILE_ID lookup only when the file row already existed.
                var dataCommand = new SQLiteCommand("SELECT * FROM T_DATA WHERE 1=0", conn);
                if (found)
                {
                    dataCommand.CommandText = "SELECT * FROM T_DATA WHERE FILE_ID = @fileId";
                    dataCommand.Parameters.Add("@fileId", DbType.String).Value = fileId;
                }
                var dataAdapter1 = new SQLiteDataAdapter(dataCommand);
                _ = new SQLiteCommandBuilder(dataAdapter1);
                // foundData decides whether existing detail rows are loaded by DATA_ID or an empty
                // schema-only table is used.
                var foundData = dataAdapter1.Fill(ds1) > 0;

                //向 DataTable 中插入或更新一行
                WriteDataInfoToDataTable(dataItem, fileId, ds1);

                //==========================================================================================
                //将数据明细存储到 T_DATA_DETAILS
                //==========================================================================================
                var ds2 = new DataTable();
                // Uses the same empty-schema technique for T_DATA_DETAILS when no data row was
                // found.
                var detailsCommand = new SQLiteCommand("SELECT * FROM T_DATA_DETAILS WHERE 1=0", conn);
                if (foundData)
                {
                    detailsCommand.CommandText = "SELECT * FROM T_DATA_DETAILS WHERE DATA_ID = @dataId";
                    detailsCommand.Parameters.Add("@dataId", DbType.String).Value = ds1.Rows[0]["ID"];
                }
                var dataAdapter2 = new SQLiteDataAdapter(detailsCommand);
                _ = new SQLiteCommandBuilder(dataAdapter2);
                dataAdapter2.Fill(ds2);

                //获取 T_DATA 主键
                var masterPrimaryKey = ds1.Rows[0].Field<string>("ID");
                //向 DataTable 中插入或更新若干行
                WriteDataDetailsInfoToDataTable(dataItem, masterPrimaryKey, ds, 3);

                //==========================================================================================
                //后续处理
                //==========================================================================================
                //开启事务处理
                var transaction = conn.BeginTransaction();
                // All three adapters update inside one transaction, in parent-to-child order.
                try
                {
                    //更新 T_INSTRUMENT_DATAFILE 表
                    dataAdapter.Update(ds);
                    //更新 T_DATA 表
                    dataAdapter1.Update(ds1);
                    //更新 T_DATA_DETAILS 表
                    dataAdapter2.Update(ds2);
                    //提交事务
                    transaction.Commit();

                }
                catch
                {
                    //回滚事务
                    transaction.Rollback();
                    // On failure the transaction is rolled back and the exception goes to the
                    // caller.
                    throw;
                }
            }
        }

        /// <summary>
        /// 将 VITEK2 采集的细菌鉴定数据写入到 DataTable 中
        /// </summary>
        /// <param name="dataItem">一份解析后的 VITEK 2 数据</param>
        /// <param name="dataTable">要写入数据的 DataTable 对象</param>
        private DataTable WriteDataDetailsInfoToDataTable(InstrumentConnectorDataResolveResult dataItem, string masterPrimaryKey, DataTable dataTable,int overrideMode)
        {
            // Results that are not FTP models return the table unchanged.
            var ftpDataModel = dataItem.Data as Vitek2FtpDataModel;
            if (ftpDataModel == null)
            {
                return dataTable;
            }
            // Identification-only tests have no antibiotic rows, so the table is returned
            // untouched.
            if (ftpDataModel.RequestResult.TestOrder.Test.UniversalIdentifier.TestIdentifier.Equals("ID", StringComparison.CurrentCultureIgnoreCase))
            {
                //无药敏结果，忽略
                return dataTable;
            }

            var antibiotics = ftpDataModel.RequestResult.TestOrder.Test.Result.Value.Ast.Antibiotics;
            // Display order starts at 10 and the row helpers add 10 after each row they write.
            // Three new rows get 10, 20 and 30.
            int displayOrder = 10;
            foreach (var item in antibiotics)
            {
                //检查明细表中是否存在方法为 MIC，仪器抗菌药物字典项存在的记录
                bool isFound = false;
                DataRow row = null;
                // A linear search over the loaded rows finds the first row with the same
                // instrument antibiotic code. After the loop, row holds the last row visited,
                // whether or not it matched.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    row = dataTable.Rows[i];
                    // A DBNull cell turns into an empty string here, so it only matches an item
                    // whose code is empty.
                    if (row["INSTRUCMENT_ANTI_CODE"].ToString().Equals(item.Code))
                    {
                        isFound = true;
                        break;
                    }
                }

                // Mode 1 rewrites the matched row and mode 2 fills only its blank fields. Any
                // other mode, such as the 3 passed by callers, leaves the row untouched and does
                // not advance displayOrder.
                if (isFound)
                {
                    if (overrideMode == 1)
                    {
                        //无条件强制覆盖，一律重写
                        ForceRewriteRow(masterPrimaryKey, row, ftpDataModel, item, ref displayOrder);
                    }
                    else if (overrideMode == 2)
                    {
                        //目标字段空值覆盖
                        RewriteRowEmptyValues(masterPrimaryKey, row, ftpDataModel, item, ref displayOrder);
                    }
                }
                else
                {
                    //不选方法，有义务把数据写入数据表
                    WriteNewRowToDataTable(masterPrimaryKey, dataTable, ftpDataModel, item, ref displayOrder);
                }
            }

            return dataTable;
        }
        /// <summary>
        /// Unlike WriteDataDetailsInfoToDataTable, this appends a new row for every antibiotic
        /// without looking at rows already in the table, and overrideMode is not consulted.
        /// </summary>
        private DataTable WriteDataDetailsInfoToDataTable_New(InstrumentConnectorDataResolveResult dataItem, string masterPrimaryKey, DataTable dataTable, int overrideMode)
        {
            var ftpDataModel = dataItem.Data as Vitek2FtpDataModel;
            if (ftpDataModel == null)
            {
                return dataTable;
            }
            if (ftpDataModel.RequestResult.TestOrder.Test.UniversalIdentifier.TestIdentifier.Equals("ID", StringComparison.CurrentCultureIgnoreCase))
            {
                //无药敏结果，忽略
                return dataTable;
            }

            // Each antibiotic in the susceptibility result produces one detail row, in the order
            // the parser returns them.
            var antibiotics = ftpDataModel.RequestResult.TestOrder.Test.Result.Value.Ast.Antibiotics;
            int displayOrder = 10;
            foreach (var item in antibiotics)
            {
                //不选方法，有义务把数据写入数据表
                WriteNewRowToDataTable(masterPrimaryKey, dataTable, ftpDataModel, item, ref displayOrder);
                // WriteNewRowToDataTable already adds 10, so each step here moves by 20 in total.
                // Three antibiotics get orders 10, 30 and 50.
                displayOrder += 10;
            }

            return dataTable;
        }

        /// <summary>
        /// Builds one MIC detail row for a single antibiotic and advances the shared display order
        /// by 10.
        /// </summary>
        private void WriteNewRowToDataTable(string masterPrimaryKey, DataTable dataTable, Vitek2FtpDataModel ftpDataModel, Vitek2FtpDataItemRrToTeReVaAsAn item, ref int displayOrder)
        {
            //添加数据行 MIC
            var row = dataTable.NewRow();
            // The row joins the table before its fields are set, so the adapter will insert it on
            // Update.
            dataTable.Rows.Add(row);
            row["DATA_ID"] = masterPrimaryKey;
            // Uses the same specimen-isolate format as the ID_NUM lookup in
            // WriteFtpDataItemToDatabase, for example "1001-2".
            row["ID_NUM"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier + "-" +
                                ftpDataModel.RequestResult.TestOrder.IsolateNumber;
            row["METHOD"] = "MIC";
            row["REVIEW_FLAG"] = "否";
            row["FROM_INSTRUMENT"] = 1;
            row["FROM_LIS"] = 0;
            row["FROM_MANUAL"] = 0;
            // The creation time is a local-time string, not a DateTime value.
            row["CREATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            row["SPECIMEN_NUM"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier;
            row["INSTRUMENT_MODE"] = ftpDataModel.Header.SenderName;
            row["CARD_MODE"] =
                ftpDataModel.RequestResult.TestOrder.Test.Result.BmxResultData.Disposable.DisposableType;
            row["INSTRUCMENT_ANTI_CODE"] = item.Code;
            row["INSTRUCMENT_ANTI_NAME"] = item.Name;

            // When the instrument code is not in the map, ANTI_CODE, ANTI_NAME and both STD_FIELD
            // columns stay empty on a new row.
            if (_antiMapItems.ContainsKey(item.Code))
            {
                var antMapItem = _antiMapItems[item.Code];
                row["ANTI_CODE"] = antMapItem.CamsCode;
                row["ANTI_NAME"] = antMapItem.CamsCnName;
                // A map item flagged IsTest uses the CAMS code and name directly. Otherwise the
                // code gets "_NM" and the name gets "（MIC法）": "AMP" becomes "AMP_NM", and a null
                // code yields just "_NM".
                if (antMapItem.IsTest)
                {
                    row["STD_FIELD_CODE"] = antMapItem.CamsCode ?? "";
                    row["STD_FIELD_NAME"] = antMapItem.CamsCnName ?? "";
                }
                else
                {
                    row["STD_FIELD_CODE"] = antMapItem.CamsCode + "_NM";
                    row["STD_FIELD_NAME"] = antMapItem.CamsCnName + "（MIC法）";
                }
            }

            // TEST_VALUE is an empty string when there is no HighMic, not DBNull.
            row["TEST_VALUE"] = item.HighMic == null ? "" : item.HighMic.FullMicValue;
            row["TEST_RESULT"] = item.Category;
            // Null flags count as false. A suppressed drug gets RELIABLE_FLAG 0 and NEED_REVIEW 1,
            // and a drug that is not suppressed gets 1 and 0.
            row["DEDUCE_FLAG"] = item.DeducedDrug.GetValueOrDefault(false) ? 1 : 0;
            row["RELIABLE_FLAG"] = item.SuppressedDrug.GetValueOrDefault(false) ? 0 : 1;
            row["NEED_REVIEW"] = item.SuppressedDrug.GetValueOrDefault(false) ? 1 : 0;
            row["DISPLAY_ORDER1"] = displayOrder;
            // The row takes the current order and the shared counter moves on by 10 for the next
            // row.
            displayOrder = displayOrder + 10;
        }

        /// <summary>
        /// Overwrites the instrument-derived fields of an existing row. REVIEW_FLAG, FROM_LIS,
        /// FROM_MANUAL and CREATE_TIME keep their stored values.
        /// </summary>
        private void ForceRewriteRow(string masterPrimaryKey, DataRow row, Vitek2FtpDataModel ftpDataModel, Vitek2FtpDataItemRrToTeReVaAsAn item, ref int displayOrder)
        {
            row["DATA_ID"] = masterPrimaryKey;
            row["ID_NUM"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier + "-" +
                                ftpDataModel.RequestResult.TestOrder.IsolateNumber;
            row["METHOD"] = "MIC";
            row["FROM_INSTRUMENT"] = 1;
            row["SPECIMEN_NUM"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier;
            row["INSTRUMENT_MODE"] = ftpDataModel.Header.SenderName;
            row["CARD_MODE"] =
                ftpDataModel.RequestResult.TestOrder.Test.Result.BmxResultData.Disposable.DisposableType;
            row["INSTRUCMENT_ANTI_CODE"] = item.Code;
            row["INSTRUCMENT_ANTI_NAME"] = item.Name;

            // For an unmapped code, the row keeps whatever mapping values it already had.
            if (_antiMapItems.ContainsKey(item.Code))
            {
                var antMapItem = _antiMapItems[item.Code];
                row["ANTI_CODE"] = antMapItem.CamsCode;
                row["ANTI_NAME"] = antMapItem.CamsCnName;
                if (antMapItem.IsTest)
                {
                    row["STD_FIELD_CODE"] = antMapItem.CamsCode ?? "";
                    row["STD_FIELD_NAME"] = antMapItem.CamsCnName ?? "";
                }
                else
                {
                    row["STD_FIELD_CODE"] = antMapItem.CamsCode + "_NM";
                    row["STD_FIELD_NAME"] = antMapItem.CamsCnName + "（MIC法）";
                }
            }

            row["TEST_VALUE"] = item.HighMic == null ? "" : item.HighMic.FullMicValue;
            row["TEST_RESULT"] = item.Category;
            row["DEDUCE_FLAG"] = item.DeducedDrug.GetValueOrDefault(false) ? 1 : 0;
            row["RELIABLE_FLAG"] = item.SuppressedDrug.GetValueOrDefault(false) ? 0 : 1;
            row["NEED_REVIEW"] = item.SuppressedDrug.GetValueOrDefault(false) ? 1 : 0;
            row["DISPLAY_ORDER1"] = displayOrder;
            displayOrder = displayOrder + 10;
        }

        /// <summary>
        /// Every instrument-derived field goes through
        /// DataRowHelper.WriteValueIfFieldIsNullOrEmpty. DISPLAY_ORDER1 and FROM_INSTRUMENT are
        /// assigned without condition below.
        /// </summary>
        private void RewriteRowEmptyValues(string masterPrimaryKey, DataRow row, Vitek2FtpDataModel ftpDataModel, Vitek2FtpDataItemRrToTeReVaAsAn item, ref int displayOrder)
        {
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "DATA_ID", masterPrimaryKey);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "ID_NUM", ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier + "-" + ftpDataModel.RequestResult.TestOrder.IsolateNumber);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "METHOD", "MIC");
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "SPECIMEN_NUM", ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "INSTRUMENT_MODE", ftpDataModel.Header.SenderName);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "CARD_MODE", ftpDataModel.RequestResult.TestOrder.Test.Result.BmxResultData.Disposable.DisposableType);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "INSTRUCMENT_ANTI_CODE", item.Code);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "INSTRUCMENT_ANTI_NAME", item.Name);

            // Mapping columns are offered only when the instrument code exists in the antibiotic
            // map, using the same IsTest rule as new rows.
            if (_antiMapItems.ContainsKey(item.Code))
            {
                var antMapItem = _antiMapItems[item.Code];
                DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "ANTI_CODE", antMapItem.CamsCode);
                DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "ANTI_NAME", antMapItem.CamsCnName);
                if (antMapItem.IsTest)
                {
                    DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "STD_FIELD_CODE", (antMapItem.CamsCode ?? ""));
                    DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "STD_FIELD_NAME", (antMapItem.CamsCnName ?? ""));
                }
                else
                {
                    DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "STD_FIELD_CODE", (antMapItem.CamsCode + "_NM"));
                    DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "STD_FIELD_NAME", (antMapItem.CamsCnName + "（MIC法）"));
                }

            }

            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "TEST_VALUE", item.HighMic == null ? "" : item.HighMic.FullMicValue);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "TEST_RESULT", item.Category);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "DEDUCE_FLAG", item.DeducedDrug.GetValueOrDefault(false) ? 1 : 0);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "RELIABLE_FLAG", item.SuppressedDrug.GetValueOrDefault(false) ? 0 : 1);
            DataRowHelper.WriteValueIfFieldIsNullOrEmpty(row, "NEED_REVIEW", item.SuppressedDrug.GetValueOrDefault(false) ? 1 : 0);
            // Display order is always replaced and advanced, so rewritten rows follow the same
            // 10-step sequence as new ones.
            row["DISPLAY_ORDER1"] = displayOrder;
            row["FROM_INSTRUMENT"] = 1;
            displayOrder = displayOrder + 10;
        }

        /// <summary>
        /// 将一份 FTP VITEK2 数据写入到指定的 DataTable 对象中
        /// </summary>
        /// <param name="dataItem">一份解析后的 FTP VITEK2 数据项</param>
        /// <param name="fileId">主键</param>
        /// <param name="dataTable">要写入数据的 DataTable 对象</param>
        private DataTable WriteDataInfoToDataTable(InstrumentConnectorDataResolveResult dataItem, string fileId, DataTable dataTable)
        {
            // Any result that is not the FTP model goes to the COM branch. There, the as-cast
            // yields null when Data is neither type.
            if (dataItem.Data is Vitek2FtpDataModel ftpDataModel)
            {
                //如果是 FTP 上传的数据
                WriteFtpDataInfoToDataTable(ftpDataModel, fileId, dataTable);
            }
            else
            {
                //如果是 COM 口自动上传的数据
                var comDataModel = dataItem.Data as Vitek2ComDataModel;
                WriteComDataInfoToDataTable(comDataModel, fileId, dataTable);
            }
            return dataTable;
        }

        /// <summary>
        /// 将 FTP VITEK2 数据写入到 DataTable 中
        /// </summary>
        /// <param name="ftpDataModel">FTP VITEK2 数据</param>
        /// <param name="fileId">FILE_ID 字段值</param>
        /// <param name="dataTable">要写入数据的 DataTable 对象</param>
        private void WriteFtpDataInfoToDataTable(
                Vitek2FtpDataModel ftpDataModel,
                string fileId,
                DataTable dataTable)
        {
            // T_DATA is updated in place when the lookup found a row and inserted otherwise. Only
            // Rows[0] is ever used.
            DataRow row;
            if (dataTable.Rows.Count > 0)
            {
                //如果 FTP 路径下的文件有改动，则修改更新这条记录，覆盖原数据
                row = dataTable.Rows[0];
            }
            else
            {
                row = dataTable.NewRow();
                dataTable.Rows.Add(row);
                // A new key is 32 lowercase hex digits without hyphens (Guid format "N").
                row["ID"] = Guid.NewGuid().ToString("N").ToLower();
                // FILE_ID, FROM_LIS, FROM_MANUAL and CREATE_TIME are set only on insert. A merged
                // row keeps the FILE_ID of the file that first created it.
                row["FILE_ID"] = fileId;
                row["FROM_LIS"] = 0;
                row["FROM_MANUAL"] = 0;
                row["CREATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            // Every field from here on is refreshed on both insert and merge.
            row["ID_NUM"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier + "-" + ftpDataModel.RequestResult.TestOrder.IsolateNumber;
            row["PATIENT_ID"] = ftpDataModel.RequestResult.PatientInformation.PatientIdentifier;
            row["PATIENT_FULL_NAME"] = ftpDataModel.RequestResult.PatientInformation.LastName;
            row["SPECIMEN_NUM"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier;
            // Without a collection time, today's date is used, formatted as yyyy-MM-dd.
            row["SPECIMEN_CHECKIN_DATE"] = (ftpDataModel.RequestResult.TestOrder.Specimen.CollectedDateTime ?? DateTime.Now).ToString("yyyy-MM-dd");
            row["SPECIMEN_CODE"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenType;
            row["SPECIMEN_NAME"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenTypeText;
            row["ORGANISM_NUM"] = ftpDataModel.RequestResult.TestOrder.IsolateRelativeIdentifier;
            // Without a result time, ID_DATE keeps its stored value on a merge and stays empty on
            // a new row.
            if (ftpDataModel.RequestResult.TestOrder.Test.Result.ResultDateTime.HasValue)
            {
                row["ID_DATE"] = ftpDataModel.RequestResult.TestOrder.Test.Result.ResultDateTime.Value.ToString("yyyy-MM-dd");
            }

            //细菌编码
            var instOrgCode = ftpDataModel.RequestResult.TestOrder.Test.Result.Value.Identification.SignificantTaxon.Code;
            //仪器细菌名称
            var instOrgName = ftpDataModel.RequestResult.TestOrder.Test.Result.Value.Identification.SignificantTaxon.Name;

            row["INS_ORGANISM_CODE"] = instOrgCode;
            row["INS_ORGANISM_NAME"] = instOrgName;

            // For an unmapped organism code, the ORGANISM_* columns stay empty on a new row or
            // keep their old values on a merged one.
            if (_organismMapItems.ContainsKey(instOrgCode))
            {
                var organismMapItem = _organismMapItems[instOrgCode];
                row["ORGANISM_CODE"] = organismMapItem.CamsCode;
                row["ORGANISM_NAME"] = organismMapItem.CamsEnName;
                row["ORGANISM_LOCALNAME"] = organismMapItem.CamsCnName;
                // ORGANISM_TYPE is copied from the ORG_TYPE column of the entry found for the
                // mapped CAMS code. It is set only when that lookup succeeds.
                if (_camsOrganismDict.TryGetValue(organismMapItem.CamsCode, out var demoRow))
                {
                    row["ORGANISM_TYPE"] = demoRow["ORG_TYPE"];
                }
            }

            row["SPECIMEN_NUM"] = ftpDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier;
            row["INSTRUMENT_MODE"] = ftpDataModel.Header.SenderName;
            row["INSTRUMENT_SERIAL_NO"] = ftpDataModel.Header.SerialNumber;
            // The maker code is a fixed value for every record this connector writes.
            row["INSTRUMENT_MAKER_CODE"] = "BM";
            row["CARD_MODE"] = ftpDataModel.RequestResult.TestOrder.Test.Result.BmxResultData.Disposable.DisposableType;
            row["CARD_BAR_CODE"] = ftpDataModel.RequestResult.TestOrder.Test.Result.BmxResultData.Disposable.DisposableIdentifier;
            // The card expiration date is written only when present, using yyyy-MM-dd.
            if (ftpDataModel.RequestResult.TestOrder.Test.Result.BmxResultData.Disposable.ExpirationDate.HasValue)
            {
                row["CARD_EXPIRATION_DATE"] = ftpDataModel.RequestResult.TestOrder.Test.Result.BmxResultData.Disposable.ExpirationDate.Value.ToString("yyyy-MM-dd");
            }
            row["CARD_LOT_NUMBER"] = ftpDataModel.RequestResult.TestOrder.Test.Result.BmxResultData.Disposable.LotNumber;

            // The key string joins ten values with "_", and SPECIMEN_NUM appears twice. DBNull
            // cells become empty text. The values are read after assignment, so the hash follows
            // the stored patient, specimen and organism data, while instrument and card fields do
            // not affect it.
            var toBeHashCodeString = $"{row["PATIENT_ID"]}_{row["PATIENT_FULL_NAME"]}_{row["SPECIMEN_NUM"]}_{row["SPECIMEN_CHECKIN_DATE"]}_{row["SPECIMEN_CODE"]}_{row["SPECIMEN_NAME"]}_{row["ORGANISM_CODE"]}_{row["ORGANISM_NAME"]}_{row["ORGANISM_LOCALNAME"]}_{row["SPECIMEN_NUM"]}";
            var hashCode = GetStringHashCode(toBeHashCodeString);
            // Any change to those key fields between two files for the same record changes
            // KEYDATA_HASHCODE.
            row["KEYDATA_HASHCODE"] = hashCode;
            row["FROM_INSTRUMENT"] = 1;
        }

        /// <summary>
        /// Returns the SHA-1 of the UTF-8 bytes as 40 uppercase hex characters. BitConverter gives
        /// "AB-CD-…", and removing the hyphens leaves 20 bytes times 2 characters.
        /// </summary>
        private string GetStringHashCode(string value)
        {
            byte[] stringBytes = Encoding.UTF8.GetBytes(value);

            var hash = SHA1.Create().ComputeHash(stringBytes);

            //需要转换成字符串
            return BitConverter.ToString(hash).Replace("-", "");
        }

        private void WriteComDataInfoToDataTable(Vitek2ComDataModel comDataModel, string fileId, DataTable dataTable)
        {
        }

        /// <summary>
        /// 将数据文件的信息写入到 DataTable 中。
        /// </summary>
        /// <param name="dataItem">数据文件的解析结果对象。</param>
        /// <param name="dataTable">需要写入数据的 DataTable。</param>
        /// <returns>包含已写入的数据文件信息的 DataTable。</returns>
        private DataTable WriteFileInfoToDataTable(InstrumentConnectorDataResolveResult dataItem, DataTable dataTable)
        {
            // T_INSTRUMENT_DATAFILE is updated in place when a row with this file name was loaded
            // and inserted otherwise. Only Rows[0] is used.
            DataRow row;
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
            
            var dataFileInfo = dataItem.DataFileInfo;

            //上传方式：FTP/COM
            if (dataItem.Data is Vitek2FtpDataModel dataDataModel)
            {
                // UID holds the specimen identifier, taken from the FTP model or from the COM
                // model's SpecimenId.
                row["UID"] = dataDataModel.RequestResult.TestOrder.Specimen.SpecimenIdentifier;
            }
            else
            {
                var model = dataItem.Data as Vitek2ComDataModel;
                row["UID"] = model.SpecimenId;
            }
            // The file name written here is the value the next run's lookup matches against.
            row["FILE_NAME"] = dataFileInfo.FileName;
            row["FILE_HASHCODE"] = dataFileInfo.FileHashCode;
            row["FILE_SIZE"] = dataFileInfo.FileSize;
            row["FILE_FORMAT"] = dataFileInfo.FileFormat;
            // The receive time is stored as a local-time string in yyyy-MM-dd HH:mm:ss format.
            row["FILE_RECEVIE_TIME"] = dataFileInfo.FileReceiveTime.ToString("yyyy-MM-dd HH:mm:ss");
            // ResolveData sets FilePath to the archive folder before the write, so the record
            // points to where the file is moved afterwards.
            row["FILE_PATH"] = dataFileInfo.FilePath;
            row["PROCESS_STATE"] = dataFileInfo.ProcessState;
            // PROCESS_TIME is stored as null when the file has no processing time, or formatted
            // like the receive time when it has one.
            row["PROCESS_TIME"] = dataFileInfo.ProcessTime == null ? null : dataFileInfo.ProcessTime.Value.ToString("yyyy-MM-dd HH:mm:ss");
            return dataTable;
        }
        #endregion

        #endregion
    }
}
