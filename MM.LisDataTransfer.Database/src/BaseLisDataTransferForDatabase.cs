/*
 * Abstract base class for moving LIS case data through a relational database. Subclasses supply
 * the connection, command and adapter objects and every piece of dialect-specific SQL; this class
 * supplies connection handling, schema and version checks, reading, state write-back,
 * initialization scripts and JSON config. ConnectToServer reads the connection string from the
 * config, opens the shared _connection and runs CheckServer. CheckServer probes three tables, then
 * compares the stored version with the registration info. Every retrieve runs a master query on
 * T_CASE, then a detail query on T_CASE_TESTRESULT, and attaches detail rows to their cases by
 * CASE_ID. Most members use _connection, so a connect or script run must open it first.
 */
using Elledex.LisDataTransfer.Database.Models;
using Elledex.LisDataTransfer.Modes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Elledex.LisDataTransfer.Database
{
    /// <summary>
    /// 数据库数据传输模块基类
    /// </summary>
    public abstract class BaseLisDataTransferForDatabase : BaseLisDataTransfer
    {
        /// <summary>
        /// 数据库连接
        /// </summary>
        protected IDbConnection _connection;

        /// <summary>
        /// 创建数据库连接
        /// </summary>
        /// <param name="connStr">连接字符串</param>
        /// <returns>数据库连接</returns>
        protected abstract IDbConnection BuildDbConnection(string connStr);

        /// <summary>
        /// 获取检查表名的 SQL 命令文本
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>SQL 命令文本</returns>
        protected abstract string GetTableExistsSqlText(string tableName);

        /// <summary>
        /// 构建数据库命令
        /// </summary>
        /// <param name="sqlText">SQL 命令文本</param>
        /// <param name="connection">数据库连接</param>
        /// <returns>数据库命令</returns>
        protected abstract IDbCommand BuildDbCommand(string sqlText, IDbConnection connection);

        /// <summary>
        /// 构建数据库命令
        /// </summary>
        /// <param name="sqlText">SQL 命令文本</param>
        /// <param name="connection">数据库连接</param>
        /// <param name="trans">数据库事务</param>
        /// <returns>数据库命令</returns>
        protected abstract IDbCommand BuildDbCommand(string sqlText, IDbConnection connection, IDbTransaction trans);

        /// <summary>
        /// 构建数据适配器
        /// </summary>
        /// <param name="sqlText"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        protected abstract IDbDataAdapter BuildDataAdapter(string sqlText, IDbConnection connection);

        /// <summary>
        /// 获取查询全部数据记录 SQL 文本
        /// </summary>
        /// <param name="topX">获取前表中前 X 条记录，0 代表不获取</param>
        /// <returns></returns>
        protected abstract string GetRetrieveAllDataSqlText(int topX);

        /// <summary>
        /// 获取查询全部数据明细记录 SQL 文本
        /// </summary>
        /// <param name="topX">获取前表中前 X 条记录，0 代表不获取</param>
        /// <returns></returns>
        protected abstract string GetRetrieveAllDetailsDataSqlText(int topX);

        /// <summary>
        /// 获取根据数据状态查询数据记录的 SQL 文本
        /// </summary>
        /// <param name="dataState">数据状态</param>
        /// <param name="topX">获取前表中前 X 条记录，0 代表不获取</param>
        /// <returns></returns>
        protected abstract string GetRetrieveByDataStateSqlText(MmDataState dataState, int topX);

        /// <summary>
        /// 获取根据数据状态查询数据明细记录的 SQL 文本
        /// </summary>
        /// <param name="dataState">数据状态</param>
        /// <param name="topX">获取前表中前 X 条记录，0 代表不获取</param>
        /// <returns></returns>
        protected abstract string GetRetrieveDetailsByDataStateSqlText(MmDataState dataState, int topX);

        /// <summary>
        /// 获取根据主键查询数据记录的 SQL 文本
        /// </summary>
        /// <param name="primaryKeys">数据主键集合</param>
        protected abstract string GetRetrieveByPrimaryKeysSqlText(params string[] primaryKeys);

        /// <summary>
        /// 获取根据主键查询数据明细记录的 SQL 文本
        /// </summary>
        /// <param name="primaryKeys">数据主键集合</param>
        protected abstract string GetRetrieveDetailsByPrimaryKeysSqlText(params string[] primaryKeys);

        /// <summary>
        /// 获取写入数据状态为 [dataState] 所有记录的 SQL 文本
        /// </summary>
        /// <param name="dataState">数据状态</param>
        /// <param name="message">数据状态消息</param>
        /// <returns></returns>
        protected abstract string GetWriteAllDataStateSqlText(MmDataState dataState, string message);

        /// <summary>
        /// 获取根据数据主键写入数据状态的 SQL 文本
        /// </summary>
        /// <param name="primaryKeys">数据主键集合</param>
        protected abstract string GetWriteDataStateSqlText(MmDataState dataState, string message, params string[] primaryKeys);

        /// <summary>
        /// 获取根据数据主键写入数据状态的 SQL 文本
        /// </summary>
        /// <param name="dataState">数据状态</param>
        /// <param name="message">数据状态消息</param>
        /// <param name="primaryKey">数据主键</param>
        protected abstract string GetWriteDataStateByPrimaryKeySqlText(MmDataState dataState, string message, string primaryKey);

        /// <summary>
        /// 获取初始化数据库的 SQL 集合
        /// </summary>
        protected abstract IList<(string sqlText, string description)> GetInitDatabaseScripts();

        /// <summary>
        /// 获取初始化演示数据的 SQL 集合
        /// </summary>

        protected abstract IList<(string sqlText, string description)> GetInitDemoDataScripts();

        /// <summary>
        /// 获取删除数据表的 SQL 命令文本
        /// </summary>
        /// <param name="tableName">表名</param>
        protected abstract string GetDropTableSqlText(string tableName);

        /// <summary>
        /// 根据连接字符串返回 DbConnectionStringBuilder
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        /// <returns></returns>
        public abstract System.Data.Common.DbConnectionStringBuilder GetConnectionStringBuilder(string connectionString);

        /// <summary>
        /// 测试连接
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        /// <param name="errorInfo">连接失败时错误消息</param>
        /// <remarks>连接成功时 <paramref name="errorInfo"/> 为 null ；连接失败时 <paramref name="errorInfo"/> 返回失败消息 </remarks>
        /// <returns>测试连接成功返回 true , 测试连接失败返回 false </returns>
        public virtual bool TestConnection(string connectionString, out string errorInfo)
        {
            try
            {
                // Builds a separate connection, which the using block disposes right after it
                // opens, so the shared _connection is untouched. Any exception from building or
                // opening it, such as a malformed connection string or an unreachable server, is
                // caught below and returned as false with its message, never thrown.
                using (var conn = BuildDbConnection(connectionString))
                {
                    conn.Open();
                }
                errorInfo = null;
                return true;
            }
            catch (Exception ex)
            {
                errorInfo = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 检查数据库状态
        /// </summary>
        /// <returns>数据库状态检查结果</returns>
        public override CheckServerResult CheckServer()
        {
            // The three table probes run in this fixed order and stop at the first missing table,
            // so when several are absent only the first one is reported. They must run before the
            // later steps, because those read T_VERSION and T_CASE directly and would throw on a
            // missing table.
            if (TableExists("T_VERSION") == false)
            {
                return CheckServerResult.TableVersionNotFound;
            }

            if (TableExists("T_CASE") == false)
            {
                return CheckServerResult.TableCaseIsNotFound;
            }

            if (TableExists("T_CASE_TESTRESULT") == false)
            {
                return CheckServerResult.TableCaseTestResultIsNotFound;
            }

            var regInfo = GetRegisterInfo();

            // Only T_CASE rows count here, so a database holding test results but no case rows is
            // treated as having no data.
            var hasData = RetrieveAllDataCount() > 0;

            var version = GetDatabaseVersion();

            // Example: registered version "3" whose compatible list holds "2". A database
            // reporting "2" with at least one T_CASE row gives VersionIsCompatibleWithData. One
            // reporting "1" with an empty T_CASE gives VersionIsNotCompatibleNoData.
            if (version == regInfo.Version)
            {
                if (hasData)
                {
                    return CheckServerResult.VersionIsEqualWithData;
                }
                else
                {
                    return CheckServerResult.VersionIsEqualNoData;
                }
            }
            else // 版本不一致
            {
                if (regInfo.CompatibleVersions.Contains(version))// 版本兼容
                {
                    if (hasData)
                    {
                        return CheckServerResult.VersionIsCompatibleWithData;
                    }
                    else
                    {
                        return CheckServerResult.VersionIsCompatibleNoData;
                    }
                }
                else
                {
                    if (hasData)
                    {
                        return CheckServerResult.VersionIsNotCompatibleWithData;
                    }
                    else
                    {
                        return CheckServerResult.VersionIsNotCompatibleNoData;
                    }
                }
            }
        }

        /// <summary>
        /// 获取数据库版本
        /// </summary>
        /// <returns></returns>
        protected virtual String GetDatabaseVersion()
        {
            // Reads the whole version table but uses only the VERSION column of the first returned
            // row. An empty table yields null, which then fails the equality check in CheckServer.
            // Field<string> throws InvalidCastException if the column holds a non-string type.
            string sqlText = "SELECT * FROM T_VERSION";
            DataTable table = RetrieveDataByCustomSql(sqlText);
            if (table.Rows.Count == 0)
            {
                return null;
            }
            return table.Rows[0].Field<string>("VERSION");
        }

        /// <summary>
        /// 连接 LIS 数据接口服务端
        /// </summary>
        /// <param name="initServerIfServerIsBlank">是否在 LIS 数据接口服务端数据库为空时自动初始化数据库</param>
        /// <returns>数据接口服务端连接结果</returns>
        public override ConnectResult ConnectToServer(bool initServerIfServerIsBlank = false)
        {
            // Disconnect closes the previous connection when it is open or broken, and its result
            // is not checked. _connection is then replaced by a new object built from the
            // configured connection string.
            Disconnect();
            string connectionString = ReadConnectionString();

            _connection = BuildDbConnection(connectionString);
            // Unlike TestConnection, nothing here catches a failure to open, so a bad connection
            // string or an unreachable server reaches the caller as an exception rather than as
            // ConnectResult.Failed.
            _connection.Open();
            var checkResult = CheckServer();

            // The three missing-table results are the only ones that can trigger automatic
            // initialization. Version mismatches, even with an empty database, are only reported,
            // and any result not listed falls to Failed.
            switch (checkResult)
            {
                case CheckServerResult.VersionIsEqualNoData:
                case CheckServerResult.VersionIsEqualWithData:
                    return ConnectResult.Success;
                case CheckServerResult.VersionIsCompatibleNoData:
                case CheckServerResult.VersionIsCompatibleWithData:
                    return ConnectResult.VersionIsCompatible;
                case CheckServerResult.VersionIsNotCompatibleNoData:
                case CheckServerResult.VersionIsNotCompatibleWithData:
                    return ConnectResult.VersionIsNotCompatible;
                case CheckServerResult.TableVersionNotFound:
                case CheckServerResult.TableCaseIsNotFound:
                case CheckServerResult.TableCaseTestResultIsNotFound:
                    {
                        if (initServerIfServerIsBlank)
                        {
                            // Forced initialization skips CheckServer and runs the init scripts
                            // over whatever is present. With the InitServer shown here it either
                            // returns Success or throws from ExecuteSqlScripts, and it also
                            // replaces _connection with a freshly opened one.
                            if (InitServer(true) == InitServerResult.Success)
                            {
                                return ConnectResult.AutoInitializeDatabaseSuccess;
                            }
                            else
                            {
                                return ConnectResult.AutoInitializeDatabaseFailed;
                            }
                        }
                        else
                        {
                            return ConnectResult.NeedInitializeDatabase;
                        }
                    }
                case CheckServerResult.DbIsBlank:
                    return ConnectResult.NeedInitializeDatabase;
                default:
                    return ConnectResult.Failed;
            }
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        /// <returns>操作执行结果</returns>
        public override int Disconnect()
        {
            // Returns 0 when there is nothing to close or the connection was closed, and 1 when
            // the connection is busy connecting, executing or fetching, which leaves it open. The
            // object is never disposed or set to null, so later calls still see the closed
            // instance.
            if (_connection == null)
            {
                return 0;
            }
            if (_connection.State == ConnectionState.Open
                || _connection.State == ConnectionState.Broken)
            {
                _connection.Close();
                return 0;
            }
            else if (_connection.State == ConnectionState.Connecting
                || _connection.State == ConnectionState.Executing
                || _connection.State == ConnectionState.Fetching)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 根据注册信息获取配置文件全名
        /// </summary>
        /// <returns>配置文件全名</returns>
        protected virtual string GetConfigFullFileName()
        {
            // Resolves the current registration info and delegates, so an override of the
            // one-argument overload also governs this call.
            LisDataTransferRegisterInfoModel regInfo = GetRegisterInfo();
            return GetConfigFullFileName(regInfo);
        }

        /// <summary>
        /// 根据指定注册信息获取配置文件全名
        /// </summary>
        /// <param name="regInfo">业务注册信息</param>
        /// <returns>配置文件全名</returns>
        protected virtual string GetConfigFullFileName(LisDataTransferRegisterInfoModel regInfo)
        {
            // Example: a registration Id of "Abc" gives <startup
            // folder>\Plugins\LisDataTransfer\Abc\Abc.json, where the folder and the file name
            // both come from the Id.
            return Application.StartupPath + "\\Plugins\\LisDataTransfer\\" + regInfo.Id + "\\" + regInfo.Id + ".json";
        }

        /// <summary>
        /// 获取数据库连接字符串
        /// </summary>
        /// <returns>连接字符串</returns>
        protected virtual string ReadConnectionString()
        {
            var keyValues = ReadConfig();
            // The IDictionary indexer throws KeyNotFoundException when the config has no
            // ConnectionString entry, rather than returning null.
            return keyValues["ConnectionString"];
        }

        /// <summary>
        /// 通过指定的表名检查表是否存在
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        protected virtual bool TableExists(string tableName)
        {
            // The subclass query must return a count-like scalar, and any value above 0 means the
            // table exists. A query that returns no row gives a null scalar, which Convert.ToInt64
            // turns into 0, so the table counts as missing. A DBNull scalar makes Convert throw.
            string sqlText = GetTableExistsSqlText(tableName);
            var cmd = BuildDbCommand(sqlText, _connection);
            return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
        }

        /// <summary>
        /// 获取所有的数据传输记录条数
        /// </summary>
        /// <returns></returns>
        public override long RetrieveAllDataCount()
        {
            // Counts every case row regardless of state. CheckServer uses this count only to
            // choose between the WithData and NoData results.
            string sqlText = "SELECT COUNT(*) AS TOTAL FROM T_CASE";
            var cmd = BuildDbCommand(sqlText, _connection);
            return Convert.ToInt64(cmd.ExecuteScalar());
        }

        /// <summary>
        /// 获取指定数据状态的数据传输记录条数
        /// </summary>
        /// <param name="dataState"></param>
        /// <returns></returns>
        public override long RetrieveDataCountByDataState(MmDataState dataState)
        {
            // The enum is embedded as its integer value, so a state whose value is 2 produces
            // WHERE CAM_DATA_STATE = 2. No quoting is needed because only a number is
            // interpolated.
            string sqlText = $"SELECT COUNT(*) AS TOTAL FROM T_CASE WHERE CAM_DATA_STATE = {(int)dataState}";
            var cmd = BuildDbCommand(sqlText, _connection);
            return Convert.ToInt64(cmd.ExecuteScalar());
        }

        /// <summary>
        /// 根据指定的SQL文本查询数据
        /// </summary>
        /// <param name="sqlText"></param>
        /// <returns></returns>
        protected IList<LisDataModel> RetrieveDataBySql(string sqlText)
        {
            // The 600-second timeout is set only when the adapter exposes a SelectCommand. Only
            // the first result table is read, and each row in it is validated while it is mapped,
            // so one case row with a null required column aborts the whole query with an
            // exception.
            var adapter = BuildDataAdapter(sqlText, _connection);
            if (adapter.SelectCommand != null)
            {
                adapter.SelectCommand.CommandTimeout = 600;
            }
            DataSet dataset = new DataSet();
            adapter.Fill(dataset);
            return BuildLisDataModelListFromDataTable(dataset.Tables[0]);
        }

        /// <summary>
        /// 根据指定的SQL文本查询数据明细
        /// </summary>
        /// <param name="sqlText"></param>
        /// <param name="lisDataList"></param>
        /// <returns></returns>
        protected IList<LisDataModel> RetrieveDataDetailsBySql(string sqlText, IList<LisDataModel> lisDataList)
        {
            // Fills the Items of the models passed in and returns that same list instance; no new
            // cases are created from detail rows.
            var adapter = BuildDataAdapter(sqlText, _connection);
            if (adapter.SelectCommand != null)
            {
                adapter.SelectCommand.CommandTimeout = 600;
            }
            DataSet dataset = new DataSet();
            adapter.Fill(dataset);
            ExtractDataDetailsFromDataTable(dataset.Tables[0], lisDataList);
            return lisDataList;
        }

        private void ExtractDataDetailsFromDataTable(DataTable dataTable, IList<LisDataModel> lisDataList)
        {
            // For every case, all detail rows are scanned for a CASE_ID that is exactly equal,
            // using ordinal case-sensitive comparison, so the cost grows as cases times details.
            // Detail rows whose CASE_ID matches no loaded case are ignored. A case with no
            // matching rows gets Items set to null, not to an empty list.
            var dataDetails = dataTable.AsEnumerable();
            foreach (var item in lisDataList)
            {
                var currentDataDetails = dataDetails.Where(w => w.Field<string>("CASE_ID") == item.Id);
                item.Items = BuildLisDataModelItemsFromDetailList(currentDataDetails);
            }
        }

        private IList<LisDataTestResultModel> BuildLisDataModelItemsFromDetailList(EnumerableRowCollection<DataRow> dataList)
        {
            // Count() enumerates the filtered rows once just to test for emptiness. An empty match
            // returns null, which is why cases without results end up with null Items.
            if (dataList.Count() == 0)
            {
                return null;
            }
            var list = new List<LisDataTestResultModel>();
            foreach (var row in dataList)
            {
                // The first detail row with a null required column throws a plain Exception. That
                // aborts the whole retrieval and discards every case already mapped.
                if (TestResultRowRequiedFieldNullDetect(row))
                {
                    throw new Exception($"确认表结构被篡改！发现 T_CASE_TESTRESULT 关键必填字段为 null，请重新初始化数据库！");
                }
                list.Add(BuildLisDataModelItemFromDataRow(row));
            }
            return list;
        }

        private IList<LisDataTestResultModel> BuildLisDataModelItemsFromDetailsDataView(DataView dataView)
        {
            // Maps rows in the view's own order, so its sort and filter apply, and returns null
            // for an empty view. Unlike the row-collection variant, it runs no required-field
            // check before mapping.
            int count = dataView.Count;
            if (count == 0)
            {
                return null;
            }

            var list = new List<LisDataTestResultModel>();
            for (int i = 0; i < count; i++)
            {
                list.Add(BuildLisDataModelItemFromDataRow(dataView[i].Row));
            }
            return list;
        }

        private LisDataTestResultModel BuildLisDataModelItemFromDataRow(DataRow row)
        {
            // The two .Value reads rely on CAM_UPDATE_STATE and LIS_UPDATE_STATE having passed
            // TestResultRowRequiedFieldNullDetect before this runs. Here CamDataState is read as a
            // string, while the case model reads the same column as an Int32.
            var model = new LisDataTestResultModel
            {
                Id = GetStringFieldValue(row, "ID"),
                CaseId = GetStringFieldValue(row, "CASE_ID"),
                IdNum = GetStringFieldValue(row, "ID_NUM"),
                SpecimenNum = GetStringFieldValue(row, "SPECIMEN_NUM", true),
                AntibioticCode = GetStringFieldValue(row, "ANTIBIOTIC_CODE", true),
                AntibioticCnName = GetStringFieldValue(row, "ANTIBIOTIC_CNNAME", true),
                FieldCode = GetStringFieldValue(row, "FIELD_CODE", true),
                Method = GetStringFieldValue(row, "METHOD"),
                TestValue = GetStringFieldValue(row, "TEST_VALUE", true),
                TestResult = GetStringFieldValue(row, "TEST_RESULT", true),
                Instrument = GetStringFieldValue(row, "INSTRUMENT", true),
                CardModel = GetStringFieldValue(row, "CARD_MODE", true),

                CreateBy = GetStringFieldValue(row, "CREATE_BY"),
                CreateTime = GetDateTimeFieldValue(row, "CREATE_TIME"),

                CamDataState = GetStringFieldValue(row, "CAM_DATA_STATE", true),
                CamUpdateState = GetInt32FieldValue(row, "CAM_UPDATE_STATE").Value,
                CamUpdateTime = GetDateTimeFieldValue(row, "CAM_UPDATE_TIME"),

                LisDataState = GetStringFieldValue(row, "LIS_DATA_STATE", true),
                LisUpdateState = GetInt32FieldValue(row, "LIS_UPDATE_STATE").Value,
                LisUpdateTime = GetDateTimeFieldValue(row, "LIS_UPDATE_TIME"),
            };
            return model;
        }

        private bool MasterRowRequiedFieldNullDetect(DataRow row)
        {
            // DataRow.IsNull throws ArgumentException for a column the result does not contain.
            // The master SQL from subclasses must therefore select every column listed here, or
            // retrieval fails before any mapping happens.
            return row.IsNull("ID")
                || row.IsNull("ID_NUM")
                || row.IsNull("PATIENT_ID")
                || row.IsNull("NAME")
                || row.IsNull("SEX")
                || row.IsNull("AGE")
                || row.IsNull("WARD_CODE")
                || row.IsNull("WARD_NAME")
                || row.IsNull("SPECIMEN_NUM")
                || row.IsNull("SPECIMEN_TYPE")
                || row.IsNull("SPECIMEN_CHECKIN_DATE")
                || row.IsNull("ORGANISM_CODE")
                || row.IsNull("ORGANISM_NAME")
                || row.IsNull("CAM_DATA_STATE")
                || row.IsNull("CAM_UPDATE_STATE")
                || row.IsNull("LIS_UPDATE_STATE")
                || row.IsNull("CREATE_BY")
                || row.IsNull("CREATE_TIME");
        }

        private bool TestResultRowRequiedFieldNullDetect(DataRow row)
        {
            // Same rule for detail rows: every listed column must be present in the detail query's
            // result. Any null among them triggers the table-tampering exception in the caller.
            return row.IsNull("ID")
                || row.IsNull("CASE_ID")
                || row.IsNull("ID_NUM")
                || row.IsNull("SPECIMEN_NUM")
                || row.IsNull("ANTIBIOTIC_CODE")
                || row.IsNull("ANTIBIOTIC_CNNAME")
                || row.IsNull("FIELD_CODE")
                || row.IsNull("METHOD")
                || row.IsNull("TEST_VALUE")
                || row.IsNull("TEST_RESULT")
                || row.IsNull("CAM_DATA_STATE")
                || row.IsNull("CAM_UPDATE_STATE")
                || row.IsNull("LIS_UPDATE_STATE")
                || row.IsNull("CREATE_BY")
                || row.IsNull("CREATE_TIME");
        }

        /// <summary>
        /// 查询所有数据
        /// </summary>
        /// <param name="topX">获取前 X 条记录，0 代表不获取</param>
        /// <returns></returns>
        public override IList<LisDataModel> RetrieveAllData(int topX)
        {
            // The master and detail queries are built independently from the same topX, and
            // details are attached only to cases in the master result. Whether both limited sets
            // refer to the same cases depends on the SQL the subclass produces.
            string sqlText = GetRetrieveAllDataSqlText(topX);
            var dataList = RetrieveDataBySql(sqlText);

            // 查询所有数据详情
            sqlText = GetRetrieveAllDetailsDataSqlText(topX);
            return RetrieveDataDetailsBySql(sqlText, dataList);
        }

        /// <summary>
        /// 根据数据状态查询数据
        /// </summary>
        /// <param name="dataState">数据状态过滤器</param>
        /// <param name="topX">获取前 X 条记录，0 代表不获取</param>
        /// <returns></returns>
        public override IList<LisDataModel> RetrieveByDataState(MmDataState dataState, int topX)
        {
            string sqlText = GetRetrieveByDataStateSqlText(dataState, topX);
            var dataList = RetrieveDataBySql(sqlText);

            // 查询数据详情
            sqlText = GetRetrieveDetailsByDataStateSqlText(dataState, topX);
            return RetrieveDataDetailsBySql(sqlText, dataList);
        }

        /// <summary>
        /// 根据主键查询数据
        /// </summary>
        /// <param name="primaryKeys">主键集合</param>
        /// <returns></returns>
        public override IList<LisDataModel> RetrieveByPrimaryKeys(params string[] primaryKeys)
        {
            // The limit is checked before any SQL is built, so 101 keys throw at once. A null
            // array passed explicitly makes Length throw NullReferenceException, while an empty
            // array reaches the subclass SQL builders unchanged.
            if (primaryKeys.Length > 100)
            {
                throw new Exception("参数 primaryKeys 数组的长度不能超过 100。");
            }
            string sqlText = GetRetrieveByPrimaryKeysSqlText(primaryKeys);
            var dataList = RetrieveDataBySql(sqlText);

            // 查询数据详情
            sqlText = GetRetrieveDetailsByPrimaryKeysSqlText(primaryKeys);
            return RetrieveDataDetailsBySql(sqlText, dataList);
        }

        /// <summary>
        /// 获取根据主键查询数据记录的 SQL 文本
        /// </summary>
        /// <param name="primaryKey">数据主键</param>
        protected virtual string GetRetrieveByPrimaryKeySqlText(string primaryKey)
        {
            // Single quotes are doubled so the key stays inside the literal; for example O'Neil
            // becomes 'O''Neil'. A null key interpolates as nothing, giving an empty literal.
            return $"SELECT * FROM T_CASE WHERE ID = '{primaryKey?.Replace("'", "''")}'";
        }

        /// <summary>
        /// 获取根据主键查询数据明细记录的 SQL 文本
        /// </summary>
        /// <param name="primaryKey">数据主键</param>
        protected virtual string GetRetrieveDetailsByPrimaryKeySqlText(string primaryKey)
        {
            // Uses the same quote doubling as the master query, so both queries select by the same
            // key text.
            return $"SELECT * FROM T_CASE_TESTRESULT WHERE CASE_ID = '{primaryKey?.Replace("'", "''")}'";
        }

        /// <summary>
        /// 根据主键查询数据
        /// </summary>
        /// <param name="primaryKey"></param>
        /// <returns></returns>
        public override LisDataModel RetrieveByPrimaryKey(string primaryKey)
        {
            // Returns null and skips the detail query when no case matches. If several rows share
            // the key, details are attached to all of them but only the first is returned.
            string sqlText = GetRetrieveByPrimaryKeySqlText(primaryKey);
            var dataList = RetrieveDataBySql(sqlText);
            if (dataList.Count == 0)
            {
                return null;
            }

            // 查询数据详情
            sqlText = GetRetrieveDetailsByPrimaryKeySqlText(primaryKey);
            RetrieveDataDetailsBySql(sqlText, dataList);
            return dataList[0];
        }

        /// <summary>
        /// 查询科室对照
        /// </summary>
        /// <returns></returns>
        public override IList<WardMappingModel> RetrieveWardMapping()
        {
            string sqlText = GetRetrieveWardMappingSqlText();
            IDbDataAdapter adapter = BuildDataAdapter(sqlText, _connection);
            DataSet dataset = new DataSet();
            // Fill returns the number of rows added, which the loop then uses as the row count. No
            // rows gives null instead of an empty list, and unlike RetrieveDataBySql no command
            // timeout is set here.
            int count = adapter.Fill(dataset);
            if (count == 0)
            {
                return null;
            }

            var models = new List<WardMappingModel>();
            var table = dataset.Tables[0];
            // The default query does not select WARD_TYPE, so WardType is filled only when an
            // overriding query adds that column.
            bool hasWardTypeCol = table.Columns.Contains("WARD_TYPE");
            for (int i = 0; i < count; i++)
            {
                var row = table.Rows[i];
                var model = new WardMappingModel();
                model.WardCode = GetStringFieldValue(row, "WARD_CODE", false);
                model.WardName = GetStringFieldValue(row, "WARD_NAME", false);
                model.CarssCode = GetStringFieldValue(row, "CARSS_DEPARTMENT_CODE", false);
                model.CfdssCode = GetStringFieldValue(row, "CHIFUNGI_DEPARTMENT_CODE", false);

                if (hasWardTypeCol)
                {
                    model.WardType = GetStringFieldValue(row, "WARD_TYPE", false);
                }

                models.Add(model);
            }
            return models;
        }

        /// <summary>
        /// 根据类 SQL 语句 ([SELECT] &lt;columns&gt; [FROM] &lt;table&gt; [WHERE] &lt;conditions&gt;) 动态查询数据库数据
        /// </summary>
        /// <param name="sqlText"></param>
        /// <returns></returns>
        protected virtual DataTable RetrieveDataByCustomSql(string sqlText)
        {
            // Returns the first result table unchanged, without the required-field checks or model
            // mapping, for callers such as GetDatabaseVersion that need raw columns.
            IDbDataAdapter adapter = BuildDataAdapter(sqlText, _connection);
            if (adapter.SelectCommand != null)
            {
                adapter.SelectCommand.CommandTimeout = 600;
            }
            DataSet dataset = new DataSet();
            adapter.Fill(dataset);
            return dataset.Tables[0];
        }

        /// <summary>
        /// 获取获取科室对照的 SQL 文本
        /// </summary>
        /// <returns></returns>
        protected virtual string GetRetrieveWardMappingSqlText()
        {
            // DISTINCT applies to all four columns together, so a ward code mapped to two
            // different department codes appears as two rows.
            return "SELECT DISTINCT WARD_CODE, WARD_NAME, CARSS_DEPARTMENT_CODE, CHIFUNGI_DEPARTMENT_CODE FROM T_CASE ORDER BY WARD_CODE";
        }

        /// <summary>
        /// 获取CARSS科室对照按照
        /// </summary>
        /// <returns></returns>
        public override IList<WardMappingModel> RetrieveCarssWardMapping()
        {
            string sqlText = GetRetrieveCarssWardMappingSqlText();
            IDbDataAdapter adapter = BuildDataAdapter(sqlText, _connection);
            DataSet dataset = new DataSet();
            // Follows the same pattern as RetrieveWardMapping but fills only the CARSS code,
            // leaving CfdssCode unset on every model.
            int count = adapter.Fill(dataset);
            if (count == 0)
            {
                return null;
            }

            var models = new List<WardMappingModel>();
            var table = dataset.Tables[0];
            bool hasWardTypeCol = table.Columns.Contains("WARD_TYPE");
            for (int i = 0; i < count; i++)
            {
                var row = table.Rows[i];
                var model = new WardMappingModel();
                model.WardCode = GetStringFieldValue(row, "WARD_CODE", false);
                model.WardName = GetStringFieldValue(row, "WARD_NAME", false);
                model.CarssCode = GetStringFieldValue(row, "CARSS_DEPARTMENT_CODE", false);
                if (hasWardTypeCol)
                {
                    model.WardType = GetStringFieldValue(row, "WARD_TYPE", false);
                }

                models.Add(model);
            }
            return models;
        }

        /// <summary>
        /// 获取获取CARSS科室对照的 SQL 文本
        /// </summary>
        /// <returns></returns>
        protected virtual string GetRetrieveCarssWardMappingSqlText()
        {
            return "SELECT DISTINCT WARD_CODE, WARD_NAME, CARSS_DEPARTMENT_CODE FROM T_CASE ORDER BY WARD_CODE";
        }

        /// <summary>
        /// 查询CFDSS科室对照
        /// </summary>
        /// <returns></returns>
        public override IList<WardMappingModel> RetrieveCfdssWardMapping()
        {
            string sqlText = GetRetrieveCfdssWardMappingSqlText();
            IDbDataAdapter adapter = BuildDataAdapter(sqlText, _connection);
            DataSet dataset = new DataSet();
            // Mirrors the CARSS variant, filling only CfdssCode from the CHIFUNGI_DEPARTMENT_CODE
            // column.
            int count = adapter.Fill(dataset);
            if (count == 0)
            {
                return null;
            }

            var models = new List<WardMappingModel>();
            var table = dataset.Tables[0];
            bool hasWardTypeCol = table.Columns.Contains("WARD_TYPE");
            for (int i = 0; i < count; i++)
            {
                var row = table.Rows[i];
                var model = new WardMappingModel();
                model.WardCode = GetStringFieldValue(row, "WARD_CODE", false);
                model.WardName = GetStringFieldValue(row, "WARD_NAME", false);
                model.CfdssCode = GetStringFieldValue(row, "CHIFUNGI_DEPARTMENT_CODE", false);
                if (hasWardTypeCol)
                {
                    model.WardType = GetStringFieldValue(row, "WARD_TYPE", false);
                }

                models.Add(model);
            }
            return models;
        }

        /// <summary>
        /// 获取获取CFDSS科室对照的 SQL 文本
        /// </summary>
        /// <returns></returns>
        protected virtual string GetRetrieveCfdssWardMappingSqlText()
        {
            return "SELECT DISTINCT WARD_CODE, WARD_NAME, CHIFUNGI_DEPARTMENT_CODE FROM T_CASE ORDER BY WARD_CODE";
        }

        /// <summary>
        /// 将游标转换为 LisDataModel 列表
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        protected virtual IList<LisDataModel> BuildLisDataModelListFromDataTable(DataTable table)
        {
            // An empty table yields an empty list, unlike the ward mapping methods, which return
            // null. A failing row throws before the list is returned, so callers never receive a
            // partial list.
            var modelList = new List<LisDataModel>();

            int count = table.Rows.Count;
            if (count >= 0)
            {
                for (int i = 0; i < count; i++)
                {
                    var row = table.Rows[i];
                    if (MasterRowRequiedFieldNullDetect(row))
                    {
                        throw new Exception($"确认表结构被篡改！发现 T_CASE 关键必填字段为 null，请重新初始化数据库！");
                    }
                    modelList.Add(BuildLisDataModelFromDataRow(row));
                }
            }
            return modelList;
        }

        /// <summary>
        /// 由数据行生成一条 LisDataModel 实例
        /// </summary>
        /// <param name="row">数据行</param>
        /// <returns>LisDataModel 实例</returns>
        protected virtual LisDataModel BuildLisDataModelFromDataRow(DataRow row)
        {
            LisDataModel model = new LisDataModel();
            model.Id = GetStringFieldValue(row, "ID");
            model.InstituteCode = GetStringFieldValue(row, "INSTITUTE_CODE");
            model.IdNum = GetStringFieldValue(row, "ID_NUM");
            model.PatientId = GetStringFieldValue(row, "PATIENT_ID");
            model.Name = GetStringFieldValue(row, "NAME");
            model.Sex = GetStringFieldValue(row, "SEX");
            model.DateOfBirth = GetDateTimeFieldValue(row, "DATE_OF_BIRTH");
            model.DateOfVisit = GetDateTimeFieldValue(row, "DATE_OF_VISIT");
            model.Age = GetStringFieldValue(row, "AGE");
            model.WardCode = GetStringFieldValue(row, "WARD_CODE");
            model.WardName = GetStringFieldValue(row, "WARD_NAME");
            model.CarssDepartment = GetStringFieldValue(row, "CARSS_DEPARTMENT_CODE");
            model.ChifungiDepartment = GetStringFieldValue(row, "CHIFUNGI_DEPARTMENT_CODE");
            model.SpecimenNum = GetStringFieldValue(row, "SPECIMEN_NUM");
            model.SpecimenType = GetStringFieldValue(row, "SPECIMEN_TYPE");
            model.SpecimenCnName = GetStringFieldValue(row, "SPECIMEN_NAME");
            model.ColliectionDate = GetDateTimeFieldValue(row, "SPECIMEN_COLLECTION_DATE");
            // SPECIMEN_CHECKIN_DATE, REPORT_DATE and CARBGENE are read only when the result
            // contains them, so a result without these columns still maps and leaves those
            // properties at their defaults.
            if (row.Table.Columns.Contains("SPECIMEN_CHECKIN_DATE"))
            {
                model.CheckinDate = GetDateTimeFieldValue(row, "SPECIMEN_CHECKIN_DATE");
            }
            if (row.Table.Columns.Contains("REPORT_DATE"))
            {
                model.ReportDate = GetDateTimeFieldValue(row, "REPORT_DATE");
            }

            model.Organism = GetStringFieldValue(row, "ORGANISM_CODE");
            model.OrganismCnName = GetStringFieldValue(row, "ORGANISM_NAME");
            model.OrganismType = GetStringFieldValue(row, "ORGANISM_TYPE");
            model.Diagnosis = GetStringFieldValue(row, "DIAGNOSIS");
            if (row.Table.Columns.Contains("CARBGENE"))
            {
                model.Carbgene = GetStringFieldValue(row, "CARBGENE");
            }
            // These .Value reads depend on CAM_DATA_STATE, CAM_UPDATE_STATE and LIS_UPDATE_STATE
            // being non-null, which MasterRowRequiedFieldNullDetect checks when rows arrive
            // through BuildLisDataModelListFromDataTable.
            model.CamDataState = GetInt32FieldValue(row, "CAM_DATA_STATE").Value;
            model.CamMessage = GetStringFieldValue(row, "CAM_MESSAGE");
            model.CamUpdateState = GetInt32FieldValue(row, "CAM_UPDATE_STATE").Value;
            model.CamUpdateTime = GetDateTimeFieldValue(row, "CAM_UPDATE_TIME");
            model.LisDataState = GetStringFieldValue(row, "LIS_DATA_STATE");
            model.LisUpdateState = GetInt32FieldValue(row, "LIS_UPDATE_STATE").Value;
            model.LisUpdateTime = GetDateTimeFieldValue(row, "LIS_UPDATE_TIME");
            model.CreateBy = GetStringFieldValue(row, "CREATE_BY");
            model.CreateTime = GetDateTimeFieldValue(row, "CREATE_TIME");

            return model;
        }

        /// <summary>
        /// 根据数据状态批量更新数据状态
        /// </summary>
        /// <param name="dataState">数据状态过滤器</param>
        /// <param name="message">数据消息</param>
        /// <returns></returns>
        public override long WriteAllDataState(MmDataState dataState, string message)
        {
            // Each write runs as a single statement on the shared connection with no transaction,
            // and returns the affected row count reported by the provider.
            string sqlText = GetWriteAllDataStateSqlText(dataState, message);
            return ExecuteNoQuerySqlText(sqlText);
        }

        /// <summary>
        /// 根据主键批量写入数据状态
        /// </summary>
        /// <param name="dataState">数据状态过滤器</param>
        /// <param name="message">数据消息</param>
        /// <param name="primaryKeys">主键集合</param>
        /// <returns></returns>
        public override long WriteDataState(MmDataState dataState, string message, params string[] primaryKeys)
        {
            string sqlText = GetWriteDataStateSqlText(dataState, message, primaryKeys);
            return ExecuteNoQuerySqlText(sqlText);
        }

        /// <summary>
        /// 根据主键写入数据状态
        /// </summary>
        /// <param name="dataState">数据状态过滤器</param>
        /// <param name="message">数据消息</param>
        /// <param name="primaryKey">主键</param>
        /// <returns></returns>
        public override long WriteDataStateByPrimaryKey(MmDataState dataState, string message, string primaryKey)
        {
            string sqlText = GetWriteDataStateByPrimaryKeySqlText(dataState, message, primaryKey);
            return ExecuteNoQuerySqlText(sqlText);
        }

        /// <summary>
        /// 执行无返回结果的SQL语句
        /// </summary>
        /// <param name="sqlText">SQL 语句文本</param>
        /// <returns>[sqlText] 影响的记录行数</returns>
        protected long ExecuteNoQuerySqlText(string sqlText)
        {
            // The int from ExecuteNonQuery is widened to long. Provider errors propagate
            // unchanged, with none of the script description that ExecuteSqlScripts adds.
            var cmd = BuildDbCommand(sqlText, _connection);
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 初始化服务端数据库
        /// </summary>
        /// <param name="force">强制初始化数据库（不管是否存在旧的数据）</param>
        public override InitServerResult InitServer(bool force)
        {
            // With force, CheckServer is skipped and the init scripts run even when tables and
            // data already exist.
            if (force)
            {
                InitDatabase();
                return InitServerResult.Success;
            }

            // Only two groups of results lead to initialization: a missing table, or a version
            // mismatch when T_CASE is empty. Equal versions are left alone, and any result not
            // listed here, such as DbIsBlank, gives Failed.
            var checkResult = CheckServer();
            if (checkResult == CheckServerResult.VersionIsEqualNoData || checkResult == CheckServerResult.VersionIsEqualWithData)
            {
                return InitServerResult.NoNeedUpgrade;
            }
            else if (checkResult == CheckServerResult.TableVersionNotFound
                || checkResult == CheckServerResult.TableCaseIsNotFound
                || checkResult == CheckServerResult.TableCaseTestResultIsNotFound
                || checkResult == CheckServerResult.VersionIsCompatibleNoData
                || checkResult == CheckServerResult.VersionIsNotCompatibleNoData)
            {
                InitDatabase();
                return InitServerResult.Success;
            }
            else if (checkResult == CheckServerResult.VersionIsCompatibleWithData
                || checkResult == CheckServerResult.VersionIsNotCompatibleWithData)
            {
                // A mismatched version with existing data is not rebuilt. The caller gets NeedUpgradeWithData
                // and must call again with force to replace it.
                return InitServerResult.NeedUpgradeWithData;
            }

            return InitServerResult.Failed;
        }

        /// <summary>
        /// 初始化数据库
        /// </summary>
        protected virtual void InitDatabase()
        {
            // The scripts run in a single transaction through ExecuteSqlScripts, so a failure
            // part-way leaves the database as it was, to the extent the provider can roll back
            // those statements.
            var sqlScripts = GetInitDatabaseScripts();
            ExecuteSqlScripts(sqlScripts);
        }

        /// <summary>
        /// 初始化演示数据
        /// </summary>
        public override void InitDemoData(bool clearData)
        {
            // Clearing happens only when the marker table exists. Without clearData, the demo
            // scripts run on top of whatever demo rows are already there.
            if (clearData && HasDemoData())
            {
                ClearDemoData();
            }
            var sqlScripts = GetInitDemoDataScripts();
            ExecuteSqlScripts(sqlScripts);
        }

        /// <summary>
        /// 清除演示数据
        /// </summary>
        public override void ClearDemoData()
        {
            // Runs without checking HasDemoData. If T_DEMO_ID_NUMS is absent, the first DELETE's
            // subquery fails, the transaction rolls back and an exception is thrown.
            var sqlScripts = GetClearDemoDataScripts();
            ExecuteSqlScripts(sqlScripts);
        }

        /// <summary>
        /// 数据数据库中是否存在演示数据
        /// </summary>
        /// <returns></returns>
        public override bool HasDemoData()
        {
            // The mere presence of the marker table counts as demo data, even when the table holds
            // no rows.
            if (TableExists("T_DEMO_ID_NUMS") == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取清除演示数据的 SQL 集合
        /// </summary>
        protected virtual IList<(string sqlText, string description)> GetClearDemoDataScripts()
        {
            // The order matters. Test results go before cases, and the marker table is dropped
            // last because both DELETE statements read ID_NUM from it.
            return new List<(string sqlText, string description)>
            {
                ("DELETE FROM T_CASE_TESTRESULT WHERE ID_NUM IN (SELECT ID_NUM FROM T_DEMO_ID_NUMS)","删除 T_CASE_TESTRESULT 表的演示数据"),
                ("DELETE FROM T_CASE WHERE ID_NUM IN (SELECT ID_NUM FROM T_DEMO_ID_NUMS)","删除 T_CASE 表的演示数据"),
                (GetDropTableSqlText("T_DEMO_ID_NUMS"),$"删除 T_DEMO_ID_NUMS 表"),
            };
        }

        /// <summary>
        /// 执行多条 SQL 脚本
        /// </summary>
        /// <param name="sqlScripts">SQL 脚本集合</param>
        /// <exception cref="System.Exception">执行SQL语句时出错</exception>
        protected virtual void ExecuteSqlScripts(IList<(string sqlText, string description)> sqlScripts)
        {
            // These hold the script currently running and are reset after each success. If Commit
            // itself throws, both are null and the error message names no script.
            string errorSql = "";
            string errorDesc = "";

            // Replaces the shared connection with a freshly opened one, which later queries then
            // use. A failure to open happens before the transaction exists and propagates
            // unwrapped.
            Disconnect();
            string connectionString = ReadConnectionString();
            _connection = BuildDbConnection(connectionString);
            _connection.Open();

            // Every script runs in this single transaction, so either all of them commit or none
            // do.
            IDbTransaction trans = _connection.BeginTransaction();
            try
            {
                foreach (var item in sqlScripts)
                {
                    errorSql = item.sqlText;
                    errorDesc = item.description;
                    var cmd = BuildDbCommand(item.sqlText, _connection, trans);
                    cmd.ExecuteNonQuery();
                    errorSql = null;
                    errorDesc = null;
                }
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back first, then wraps the error with the failing script's description and
                // SQL, keeping the provider exception as the inner exception.
                trans.Rollback();
                throw new Exception($"执行{errorDesc}相关SQL时出错：\r\n{errorSql}", ex);
            }
        }

        /// <summary>
        /// 读取业务数据传入模块配置
        /// </summary>
        /// <returns></returns>
        public override System.Collections.Generic.IDictionary<string, string> ReadConfig()
        {
            GetRegisterInfo();
            // File.ReadAllText throws when the config file is missing, so ReadConnectionString,
            // and through it ConnectToServer and ExecuteSqlScripts, fail before any connection is
            // built.
            var json = File.ReadAllText(GetConfigFileName());
            var configModel = JsonConvert.DeserializeObject<DatabaseConnectionModel>(json);
            return configModel.GetKeyValueDictionary();
        }

        /// <summary>
        /// 保存业务数据传入模块配置
        /// </summary>
        /// <param name="keyValues">配置项集合</param>
        public override void WriteConfig(IDictionary<string, string> keyValues)
        {
            // Loads the existing file, applies keyValues onto that model and writes it back
            // indented, so the file must already exist before the first write.
            var json = File.ReadAllText(GetConfigFileName());
            var configModel = JsonConvert.DeserializeObject<DatabaseConnectionModel>(json);
            configModel.SetFromKeyValueDictionary(keyValues);
            File.WriteAllText(GetConfigFileName(), JsonConvert.SerializeObject(configModel, Formatting.Indented));
        }

        /// <summary>
        /// 从业务数据传入模块配置获取连接字符串构造器
        /// </summary>
        /// <returns>连接字符串构造器</returns>
        public virtual System.Data.Common.DbConnectionStringBuilder GetConnectionStringBuilder()
        {
            // Reads the configured connection string and has the subclass parse it into its own
            // provider-specific builder.
            var connectString = ReadConfig()["ConnectionString"];
            return GetConnectionStringBuilder(connectString);
        }
    }
}
