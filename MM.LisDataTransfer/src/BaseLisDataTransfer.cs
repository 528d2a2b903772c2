/*
 * Base class for device plugins that pull LIS records, correct them against standard dictionaries
 * from the standard SQLite database, and write them into the user lab database. The constructor
 * gets registration info from the derived class and loads every lookup dictionary. The host must
 * then call SetMainAppChannel so the age converter exists before any merge. MergeLisDataToUserDb
 * runs each record not flagged for deletion through the Correct* chain, which edits the model in
 * place and reports through the log callback, then maps it to T_DATA and T_DATA_DETAILS rows and
 * saves it in its own transaction. RemoveLisDataFromUserDb deletes flagged records in one
 * transaction, and the Get*FieldValue helpers let derived classes read DataRows into models.
 */
using AgeModel = Elledex.Convention.Models.AgeModel;
using Elledex.Convention.Services;
using Elledex.LisDataTransfer.Modes;
using Elledex.Plugins.Core;
using Elledex.Sqlite;
using Elledex.Utils;
using Elledex.Whonet;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;

namespace Elledex.LisDataTransfer
{
    /// <summary>
    /// 抽象类：LIS数据接口
    /// </summary>
    public abstract class BaseLisDataTransfer : ILisDataTransfer
    {
        /// <summary>
        /// 主应用程序通讯接口
        /// </summary>
        protected IMainAppChannel _mainAppChannel;

        /// <summary>
        /// 年龄转换服务对象
        /// </summary>
        protected IAgeConverter _ageConverter;

        /// <summary>
        /// 数据接口设备插件的注册信息
        /// </summary>
        protected LisDataTransferRegisterInfoModel _regInfo;

        /// <summary>
        /// 数据标在应用于LIS对码的验证字典
        /// </summary>
        protected LisDataValidatorDictProvider _dictProvider;

        /// <summary>
        /// 抗生素字典
        /// </summary>
        protected IDictionary<string, AntibioticModel> _antibioticDict;

        /// <summary>
        /// 细菌字典
        /// </summary>
        protected IDictionary<string, OrganismModel> _organismDict;

        /// <summary>
        /// 标本字典
        /// </summary>
        protected IDictionary<string, SpecimenModel> _specimenDict;

        /// <summary>
        /// 标准字段字典
        /// </summary>
        protected IDictionary<string, FieldModel> _fieldDict;

        /// <summary>
        /// 需要检测的标准字段字典
        /// </summary>
        protected IDictionary<string, FieldModel> _detectFieldDict;

        /// <summary>
        /// 纠正字段名称已推送的字段名称字典
        /// </summary>
        protected IDictionary<string, CorrectFieldNameModel> _correctFieldNameDict;

        /// <summary>
        /// 校正字段值字典
        /// </summary>
        protected IDictionary<string, CorrectFieldValueModel> _correctFieldValueDict;

        /// <summary>
        /// 校正NORMAL字段值字典
        /// </summary>
        protected IDictionary<string, CorrectFieldValueModel> _normalCorrectFieldValueDict;

        /// <summary>
        /// 校正SEX字段值字典
        /// </summary>
        protected IDictionary<string, CorrectFieldValueModel> _sexCorrectFieldValueDict;

        /// <summary>
        /// 校正ORG_TYPE字段值字典
        /// </summary>
        protected IDictionary<string, CorrectFieldValueModel> _orgTypeCorrectFieldValueDict;

        /// <summary>
        /// 校正Special字段值字典
        /// </summary>
        protected IDictionary<string, CorrectFieldValueModel> _specialCorrectFieldValueDict;

        /// <summary>
        /// 校正DISK字段值字典
        /// </summary>
        protected IDictionary<string, CorrectFieldValueModel> _diskCorrectFieldValueDict;

        /// <summary>
        /// 校正MIC字段值字典
        /// </summary>
        protected IDictionary<string, CorrectFieldValueModel> _micCorrectFieldValueDict;

        /// <summary>
        /// 校正ETEST字段值字典
        /// </summary>
        protected IDictionary<string, CorrectFieldValueModel> _etestCorrectFieldValueDict;

        /// <summary>
        /// 构造函数。
        /// </summary>
        public BaseLisDataTransfer()
        {
            // GetRegisterInfo is abstract and is called from the base constructor. The derived
            // override therefore runs before the derived constructor body, so it must not depend
            // on anything that body sets.
            _regInfo = GetRegisterInfo();

            // The provider must exist before InitDictionaries runs, because every dictionary is
            // read through it.
            _dictProvider = new LisDataValidatorDictProvider();

            // InitDictionaries is virtual, so an override also runs before the derived constructor
            // body. The dictionaries are loaded once here; after that the correction methods only
            // read them.
            InitDictionaries();
        }


        /// <summary>
        /// 初始化数据字典
        /// </summary>
        protected virtual void InitDictionaries()
        {
            using SQLiteConnection conn = _dictProvider.OpenStandardDatabase();

            // One connection, opened by the using declaration above and closed when the method
            // returns, serves every dictionary load in order.
            _antibioticDict = _dictProvider.GetAntibioticDict(conn);
            _organismDict = _dictProvider.GetOrganismDict(conn);
            _specimenDict = _dictProvider.GetSpecimenDict(conn);
            _fieldDict = _dictProvider.GetFieldDict(conn);
            _detectFieldDict = _dictProvider.GetDetectFieldDict(conn);
            _correctFieldNameDict = _dictProvider.GetCorrectFieldNameDict(conn);
            _correctFieldValueDict = _dictProvider.GetCorrectFieldValueDict(conn);

            // The per-field value tables are selected by the exact field-name string, so these
            // names must match the names stored in the standard database.
            _sexCorrectFieldValueDict = _dictProvider.GetFieldValueDictByFieldName("SEX", conn);
            _orgTypeCorrectFieldValueDict = _dictProvider.GetFieldValueDictByFieldName("ORG_TYPE", conn);
            _specialCorrectFieldValueDict = _dictProvider.GetFieldValueDictByFieldName("Special", conn);
            _diskCorrectFieldValueDict = _dictProvider.GetFieldValueDictByFieldName("DISK", conn);
            _micCorrectFieldValueDict = _dictProvider.GetFieldValueDictByFieldName("MIC", conn);
            _etestCorrectFieldValueDict = _dictProvider.GetFieldValueDictByFieldName("MIC", conn);
        }


        /// <summary>
        /// 设置主应用程序通讯接口
        /// 此方法由主程序在加载插件后自动调用
        /// </summary>
        /// <param name="mainAppChannel"></param>
        public void SetMainAppChannel(IMainAppChannel mainAppChannel)
        {
            // The channel is stored first because InitServices reads it to resolve services.
            _mainAppChannel = mainAppChannel;

            // Until this runs, _ageConverter stays null, yet CorrectAge and
            // WriteDataInfoToDataTable dereference it. A merge must therefore come after this
            // call.
            InitServices();
        }

        #region 创建注册信息的公共方法
        /// <summary>
        /// 创建一个注册信息的Model对象
        /// </summary>
        /// <param name="id">『唯一标识』字符串，建议为 {厂商缩写}.{设备插件名称}。</param>
        /// <param name="displayName">『显示名称』字符串，建议添加厂商名称。</param>
        /// <param name="version">『最小兼容版本』字符串，本数据接口设备插件的最小兼容版本。</param>
        /// <param name="releaseTime">『发布日期时间』对象。</param>
        /// <param name="comment">『备注』字符串，插件功能特色描述。</param>
        /// <param name="compatibleVersions">字符串数组，兼容的主程序版本列表，主应用程序版本（去\"Elledex.&quot;前缀s）。</param>
        /// <returns>注册信息Model对象。</returns>
        protected virtual LisDataTransferRegisterInfoModel BuildRegisterInfoModel(
            string id,
            string displayName,
            string version,
            string[] compatibleVersions,
            DateTime releaseTime,
            string comment)
        {
            // Production and Author are fixed values here rather than parameters, so every plugin
            // that uses this helper without overriding it reports the same pair.
            LisDataTransferRegisterInfoModel regInfo = new()
            {
                Id = id,
                DisplayName = displayName,
                Version = version,
                CompatibleVersions = compatibleVersions,
                ReleaseTime = releaseTime,
                Production = "示例厂商",
                Author = "Example Vendor",
                Comment = comment
            };
            return regInfo;
        }
        #endregion


        #region 获取配置文件名称的公共方法
        /// <summary>
        /// 获取配置文件名称。
        /// 配置文件的路径和文件名由插件的创建者自己管理。
        /// </summary>
        /// <returns>配置配置文件名称。</returns>
        protected string GetConfigFileName()
        {
            // This overload asks the derived class for fresh registration info instead of reusing
            // _regInfo, so the path follows whatever GetRegisterInfo returns at call time.
            var regInfo = GetRegisterInfo();
            return GetConfigFileName(regInfo);
        }
        /// <summary>
        /// 获取配置文件名称。
        /// 配置文件的路径和文件名由插件的创建者自己管理。
        /// </summary>
        /// <param name="regInfo">注册信息的Model对象。</param>
        /// <returns></returns>
        protected string GetConfigFileName(LisDataTransferRegisterInfoModel regInfo)
        {
            //格式：$"Plugins/LisDataTransfer/{contractId}/{contractId}.json"
            var pluginDir = Application.StartupPath;
            // Example: with a startup path of C:\App and an Id of Vendor.Device, the result is
            // C:\App\Plugins\LisDataTransfer\Vendor.Device\Vendor.Device.json. The Id is used
            // verbatim as both the folder name and the file name, and the separators are
            // hard-coded backslashes.
            var configFileName = $@"{pluginDir}\Plugins\LisDataTransfer\{regInfo.Id}\{regInfo.Id}.json";
            return configFileName;
        }
        #endregion


        #region 将 LIS 数据映射到数据库ORM对象、插入数据库
        /// <summary>
        /// 将Lis数据插入到User.db表中
        /// </summary>
        /// <param name="lisData"></param>
        /// <param name="mergeLisDataLogEvent"></param>
        /// <param name="localDbConnections"></param>
        /// <returns></returns>
        public virtual int MergeLisDataToUserDb(IList<LisDataModel> lisData,
            MergeLisDataLogEvent mergeLisDataLogEvent,
            IDatabaseConnections localDbConnections)
        {
            // Counts only records that were written and committed. Records flagged DELETE or DEL
            // are skipped and not counted.
            int ok = 0;
            using SQLiteConnection conn = (SQLiteConnection)localDbConnections.OpenUserLabDatabase();

            // Each record gets its own transaction below. If one record throws, records committed
            // earlier in the list stay in the database, and the remaining records are not
            // processed.
            foreach (var item in lisData)
            {
                var idNum = item.IdNum;
                //  是否标记为删除的数据
                if (!string.Equals(item.LisDataState, "DELETE", StringComparison.CurrentCultureIgnoreCase)
                    && !string.Equals(item.LisDataState, "DEL", StringComparison.CurrentCultureIgnoreCase))
                {
                    // 病历主数据
                    if (RequiredFieldNullDetect(item) == true)
                    {
                        // This null check runs before correction because CorrectSex,
                        // CorrectOrganism and CorrectSpecimen use Sex, Organism and SpecimenType
                        // as dictionary keys. A null field aborts the whole merge, not only this
                        // record.
                        throw new Exception("发现 T_CASE 关键必填字段为 null，确认为表结构被篡改！请重新初始化数据库！");
                    }

                    // Corrections edit the model in place before any row is built, so stored
                    // values and the key hash use corrected data. rowIndex is ok + 1, which counts
                    // committed records only. Example: with A normal, B deleted and C normal, A is
                    // logged as 1 and C as 2, while the total stays 3. The returned change count
                    // is discarded.
                    _ = CorrectLisModel(item, mergeLisDataLogEvent, ok + 1, lisData.Count);

                    // 病历主表：根据病人的唯一Id获取病例 DataRow
                    SQLiteCommand selectCmd = new("SELECT * FROM T_DATA WHERE ID_NUM = @idNum", conn);
                    // Looks up the master row by the record's ID_NUM with a parameter. Only row 0
                    // of the result is used afterwards.
                    selectCmd.Parameters.Add("@idNum", DbType.String).Value = idNum;

                    // The command builder attached to this adapter later turns the select into the
                    // INSERT or UPDATE that saves the master row.
                    SQLiteDataAdapter dataAdapter = BuildDataAdapter(selectCmd);
                    DataTable dataTable = new();
                    // Fill returns the number of rows read, so isExists is true when a T_DATA row
                    // with this ID_NUM is already stored.
                    bool isExists = dataAdapter.Fill(dataTable) > 0;

                    // Updates the existing row or appends a new one with a fresh ID, so the table
                    // always has a row 0 afterwards.
                    WriteDataInfoToDataTable(item, dataTable);
                    // The master ID links the detail rows. For an existing record it is the stored
                    // ID; for a new record it is the GUID just generated.
                    string masterPrimaryKey = dataTable.Rows[0]["ID"].ToString();

                    // WHERE 1=0 reads no rows but gives the table the T_DATA_DETAILS schema, so
                    // every detail row added afterwards is saved as an insert.
                    string selectSql = $@"SELECT * FROM T_DATA_DETAILS WHERE 1=0";
                    SQLiteDataAdapter detailsDataAdapter = BuildDataAdapter(selectSql, conn);
                    DataTable detailsDataTable = new();
                    detailsDataAdapter.Fill(detailsDataTable);

                    // Details are always built fresh. Together with the delete below, an existing
                    // record's details are replaced as a whole, and a record with no Items ends up
                    // with no details.
                    WriteDataDetailsInfoToDataTable(item, masterPrimaryKey, detailsDataTable);

                    // The transaction starts only after both tables are prepared in memory; the
                    // reads above run outside it.
                    SQLiteTransaction transaction = conn.BeginTransaction();
                    try
                    {
                        if (isExists) //如果病历主表已经存在，则执行先删除：
                        {
                            // Old details are removed by DATA_ID before the new ones are inserted,
                            // so sending the same ID_NUM again does not duplicate detail rows.
                            SQLiteCommand deleteCmd = new SQLiteCommand($@"DELETE FROM T_DATA_DETAILS WHERE DATA_ID = @dataId", conn) { Transaction = transaction };
                            deleteCmd.Parameters.Add("@dataId", DbType.String).Value = masterPrimaryKey;
                            deleteCmd.ExecuteNonQuery();
                        }

                        // The master row is saved before the details, so a new master row exists
                        // by the time detail rows carrying its ID are inserted.
                        dataAdapter.Update(dataTable);
                        detailsDataAdapter.Update(detailsDataTable);
                        transaction.Commit();
                        // Incremented only after a successful commit.
                        ok++;

                        // Progress uses the full list count, including deleted-flagged records, so
                        // the last reported index can be below the total.
                        mergeLisDataLogEvent.Invoke(ok, lisData.Count, "成功", $"流水号 {item.IdNum} 数据处理成功。");
                    }
                    catch
                    {
                        // Rollback undoes this record's delete and writes. The bare rethrow keeps
                        // the original exception and its stack.
                        transaction.Rollback();
                        throw;
                    }
                }
            }

            return ok;
        }

        /// <summary>
        /// 从数据库中移除LIS数据
        /// </summary>
        /// <param name="beRemoveLisData"></param>
        /// <param name="removeLisDataLog"></param>
        /// <param name="localDbConnections"></param>
        public int RemoveLisDataFromUserDb(IList<LisDataModel> beRemoveLisData,
            RemoveLisDataLogEvent removeLisDataLog,
            IDatabaseConnections localDbConnections)
        {
            // Unlike the merge, all deletions here share one transaction, so any failure rolls
            // back every deletion in the batch.
            int ok = 0;
            using SQLiteConnection conn = (SQLiteConnection)localDbConnections.OpenUserLabDatabase();
            SQLiteTransaction transaction = conn.BeginTransaction();
            try
            {
                foreach (var item in beRemoveLisData)
                {
                    var idNum = item.IdNum;
                    // Only records flagged DELETE or DEL are removed, compared case-insensitively
                    // in the current culture. Other records are ignored and not counted.
                    if (string.Equals(item.LisDataState, "DELETE", StringComparison.CurrentCultureIgnoreCase)
                        || string.Equals(item.LisDataState, "DEL", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Details are matched by ID_NUM here, whereas the merge deletes details by
                        // DATA_ID. Both columns are filled when details are written.
                        SQLiteCommand deleteDetailsCmd = new SQLiteCommand($@"DELETE FROM T_DATA_DETAILS WHERE ID_NUM = @idNum", conn, transaction);
                        deleteDetailsCmd.Parameters.Add("@idNum", DbType.String).Value = idNum;
                        SQLiteCommand deleteCmd = new SQLiteCommand($@"DELETE FROM T_DATA WHERE ID_NUM = @idNum", conn, transaction);
                        deleteCmd.Parameters.Add("@idNum", DbType.String).Value = idNum;

                        // Details are deleted first so that no detail row is left pointing at a
                        // deleted master row.
                        deleteDetailsCmd.ExecuteNonQuery();
                        deleteCmd.ExecuteNonQuery();
                        // Counts every flagged record, even when no row matched, because the
                        // affected-row count from ExecuteNonQuery is not checked.
                        ok++;
                    }
                }
                transaction.Commit();
            }
            catch
            {
                transaction.Rollback();
                throw;
            }


            return ok;
        }
        #endregion


        #region 将行数据安全的封装为可读取的方法，用于将 DataRow 强类型到 LisDataModel 模型对象使用（减少行解析代码量）
        /// <summary>
        /// 公共方法：将行数据字段安全的值为 Int32? 读取到 LisDataModel 实体
        /// </summary>
        /// <param name="row"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        protected int? GetInt32FieldValue(DataRow row, string fieldName)
        {
            // IsNull throws when the column name is not in the row's table, so fieldName must
            // match the source schema. DBNull yields null. Any other value goes through
            // Convert.ToInt32, which throws for non-numeric text or out-of-range values such as
            // 3000000000.
            if (!row.IsNull(fieldName))
            {
                return Convert.ToInt32(row[fieldName]);
            }
            return (int?)null;
        }
        /// <summary>
        /// 公共方法：将行数据字段安全的值为 Int64? 读取到 LisDataModel 实体
        /// </summary>
        /// <param name="row"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        protected long? GetInt64FieldValue(DataRow row, string fieldName)
        {
            // Same pattern as the Int32 reader, but with the Int64 range.
            if (!row.IsNull(fieldName))
            {
                return Convert.ToInt64(row[fieldName]);
            }
            return (long?)null;
        }
        /// <summary>
        /// 公共方法：将行数据字段安全的值为 string 读取到 LisDataModel 实体
        /// </summary>
        /// <param name="row"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        protected string GetStringFieldValue(DataRow row, string fieldName, bool trim = false)
        {
            // Returns null only for DBNull; an empty string stays empty. With trim set, "  abc "
            // becomes "abc", and an all-whitespace value becomes an empty string, not null.
            if (!row.IsNull(fieldName))
            {
                if (trim == false)
                {
                    return row[fieldName].ToString();
                }
                else
                {
                    return row[fieldName].ToString().Trim();
                }
            }
            return null;
        }
        /// <summary>
        /// 公共方法：将行数据字段安全的值为 DateTime? 读取到 LisDataModel 实体
        /// </summary>
        /// <param name="row"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        protected DateTime? GetDateTimeFieldValue(DataRow row, string fieldName)
        {
            if (!row.IsNull(fieldName))
            {
                // This is a direct unboxing cast, so the column must hold a DateTime. A date
                // stored as text throws InvalidCastException instead of being parsed.
                return (DateTime?)row[fieldName];
            }
            return null;
        }
        #endregion


        #region 中间件基础对码校正中间件推送_LisDataTransferModel 方法
        /// <summary>
        /// 生成LIS的标准化数据
        /// </summary>
        /// <param name="lisDataModel"></param>
        /// <param name="mergeLisDataLogEvent"></param>
        /// <param name="rowIndex"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        private int CorrectLisModel(LisDataModel lisDataModel,
            MergeLisDataLogEvent mergeLisDataLogEvent,
            int rowIndex, int rowCount)
        {
            // Runs the six corrections in a fixed order and sums what they return. The sum mixes
            // meanings: CorrectAge returns a severity of 1 or 2, CorrectAntibioticItems adds at
            // most 1 for the whole list, and the others count one per changed field.
            int changesCount = 0;

            changesCount += CorrectSex(lisDataModel, mergeLisDataLogEvent, rowIndex, rowCount);
            changesCount += CorrectAge(lisDataModel, mergeLisDataLogEvent, rowIndex, rowCount);
            changesCount += CorrectSpecimenDate(lisDataModel, mergeLisDataLogEvent, rowIndex, rowCount);
            changesCount += CorrectOrganism(lisDataModel, mergeLisDataLogEvent, rowIndex, rowCount);
            changesCount += CorrectSpecimen(lisDataModel, mergeLisDataLogEvent, rowIndex, rowCount);
            changesCount += CorrectAntibioticItems(lisDataModel, mergeLisDataLogEvent, rowIndex, rowCount);

            return changesCount;
        }

        /// <summary>
        /// 纠正病人性别
        /// </summary>
        /// <param name="lisDataModel"></param>
        /// <param name="mergeLisDataLogEvent"></param>
        /// <param name="rowIndex"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        private int CorrectSex(LisDataModel lisDataModel,
            MergeLisDataLogEvent mergeLisDataLogEvent,
            int rowIndex, int rowCount)
        {
            int changesCount = 0;

            // A blank or missing sex is logged as an error but is neither changed nor thrown, so
            // the record is still saved.
            if (!string.IsNullOrWhiteSpace(lisDataModel.Sex))
            {
                // The raw value is the key. A match with IsEqual true means the value is already
                // standard, and nothing changes.
                if (_sexCorrectFieldValueDict.TryGetValue(lisDataModel.Sex, out var dictFieldValueModel))
                {
                    if (dictFieldValueModel.IsEqual == false)
                    {
                        // Only a match with IsEqual false replaces the value, and only that case
                        // counts as a change.
                        lisDataModel.Sex = dictFieldValueModel.CorrectValue;
                        string info = $"性别由“{dictFieldValueModel.ErrorValue}”修正为“{dictFieldValueModel.CorrectValue}”";
                        mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”{info}。");
                        changesCount++;
                    }
                }
                else
                {
                    // Unknown values stay as sent; only an error line is logged.
                    string info = $"性别无法识别“{lisDataModel.Sex}”标准代码为 f 或 m";
                    mergeLisDataLogEvent(rowIndex, rowCount, "错误", $"LIS推送数据有误！流水号“{ lisDataModel.IdNum}”{info}。");
                }
            }
            else
            {
                string info = "性别缺失，不符合数据规范要求。";
                mergeLisDataLogEvent(rowIndex, rowCount, "错误", $"LIS推送数据有误！流水号“{ lisDataModel.IdNum}”{info}。");
            }

            return changesCount;
        }
        /// <summary>
        /// 纠正病人年龄
        /// </summary>
        /// <param name="lisDataModel"></param>
        /// <param name="mergeLisDataLogEvent"></param>
        /// <param name="rowIndex"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        private int CorrectAge(LisDataModel lisDataModel,
            MergeLisDataLogEvent mergeLisDataLogEvent,
            int rowIndex, int rowCount)
        {
            string info;

            int emptyCount = 0;
            // Returns 1 for a missing age, 2 for an unparseable one and 0 otherwise. A reformat
            // also returns 0, so the result grades severity rather than counting changes.
            if (string.IsNullOrWhiteSpace(lisDataModel.Age))
            {
                mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”年龄缺失！。");
                return emptyCount + 1; //无法为空
            }

            //00Y-00M-01D-00h
            AgeModel age = _ageConverter.ToAge(lisDataModel.Age);
            // ToAge returning null, or a model whose Value is null, both count as unparseable. In
            // that case the original string is left untouched.
            if (age?.Value == null)
            {
                info = $"年龄“{lisDataModel.Age}”格式错误，请人工修正！";
                mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”{info}。");
                return emptyCount + 2;  //处理成功，但影响比空值更严重
            }

            // The converter's string form is compared with the input. If they differ, the input is
            // rewritten to that form, so the later GetAgeNumber and GetAgeUnit calls see the
            // normalised text.
            string lisAge = age.ToString(); // 将转换为 AgeModel 的字符串 //00Y-00M-01D-00h，修正为标准格式结果：//00Y-00M-01D-00h
            if (lisDataModel.Age != lisAge)
            {
                info = $"年龄由“{lisDataModel.Age}”修正为“{lisAge}”";
                lisDataModel.Age = lisAge;
                mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”{info}。");
            }
            return emptyCount;
        }
        /// <summary>
        /// 纠正标本采集日期和核收日期
        /// </summary>
        /// <param name="lisDataModel"></param>
        /// <param name="mergeLisDataLogEvent"></param>
        /// <param name="rowIndex"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        private int CorrectSpecimenDate(LisDataModel lisDataModel,
            MergeLisDataLogEvent mergeLisDataLogEvent,
            int rowIndex, int rowCount)
        {
            // Fills whichever of the two dates is missing from the other. If both are missing or
            // both are present, nothing changes and 0 is returned; otherwise 1.
            int emptyCount = 0;

            // 如果采集日期为空，且核收日期不为空，就以核收日期补采集日期
            if (lisDataModel.CheckinDate.HasValue && !lisDataModel.ColliectionDate.HasValue)
            {
                // Early return: after this fill both dates are set, so the second check could not
                // apply anyway.
                lisDataModel.ColliectionDate = lisDataModel.CheckinDate;
                emptyCount++;
                mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”标本采集日期缺失，同步为标本核收日期“{lisDataModel.CheckinDate.Value:yyyy-MM-dd}”。");
                return emptyCount;
            }

            // 如果核收日期为空，且采集日期不为空，就以采集日期补核收日期
            if (lisDataModel.ColliectionDate.HasValue && !lisDataModel.CheckinDate.HasValue)
            {
                // In the merge path this branch cannot run, because RequiredFieldNullDetect
                // already rejects a record whose CheckinDate is null.
                lisDataModel.CheckinDate = lisDataModel.ColliectionDate;
                emptyCount++;
                mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”标本核收日期缺失，同步为标本采集日期“{lisDataModel.CheckinDate.Value:yyyy-MM-dd}”。");
            }

            return emptyCount;
        }
        /// <summary>
        /// 纠正细菌类型和细菌名称
        /// </summary>
        /// <param name="lisDataModel"></param>
        /// <param name="mergeLisDataLogEvent"></param>
        /// <param name="rowIndex"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        private int CorrectOrganism(LisDataModel lisDataModel,
            MergeLisDataLogEvent mergeLisDataLogEvent,
            int rowIndex, int rowCount)
        {
            int changesCount = 0;

            // Organism is the lookup key; in the merge path it was checked for null before this
            // call. Name and type are compared separately, so the return value ranges from 0 to 2.
            if (_organismDict.TryGetValue(lisDataModel.Organism, out OrganismModel organism))
            {
                bool isNameChange = false;
                string nameFrom = lisDataModel.OrganismCnName;
                if (lisDataModel.OrganismCnName != organism.LocalName)
                {
                    lisDataModel.OrganismCnName = organism.LocalName; //改为从字典中获取标准友好的名称，而不使用 LIS 接口提供的任何信息
                    isNameChange = true;
                    changesCount++;
                };

                bool isTypeChange = false;
                string typeFrom = lisDataModel.OrganismType;
                if (lisDataModel.OrganismType != organism.OrgType)
                {
                    lisDataModel.OrganismType = organism.OrgType; //改为从字典中获取标准友好的细菌类型，而不使用 LIS 接口提供的任何信息
                    isTypeChange = true;
                    changesCount++;
                };

                // Builds one log line that joins whichever changes happened with 、. If both
                // changed, the line has the name part, 、, then the type part; if only the type
                // changed, it has just the type part.
                var info = "";
                if (isNameChange)
                {
                    info = $"{info}细菌名称由“{nameFrom}”更正为“{lisDataModel.OrganismCnName}”";
                }
                if (isTypeChange)
                {
                    if (!string.IsNullOrEmpty(info))
                        info += "、";
                    info = $"{info}细菌类型由“{typeFrom}”更正为“{lisDataModel.OrganismType}”";
                }
                if (!string.IsNullOrEmpty(info))
                {
                    mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”{info}。");
                };
            }
            else
            {
                string info;
                // An empty code and an unknown code produce different messages. Neither stops the
                // merge, and the name and type stay as sent.
                if (string.IsNullOrEmpty(lisDataModel.Organism))
                {
                    info = $"细菌代码（ORGANISM_CODE）缺失！";
                }
                else
                {
                    info = $"未找到对应的细菌代码 {lisDataModel.Organism}！";
                }
                mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”{info}。");
            }

            return changesCount;
        }
        /// <summary>
        /// 纠正标本类型和标本名称
        /// </summary>
        /// <param name="lisDataModel"></param>
        /// <param name="mergeLisDataLogEvent"></param>
        /// <param name="rowIndex"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        private int CorrectSpecimen(LisDataModel lisDataModel,
            MergeLisDataLogEvent mergeLisDataLogEvent,
            int rowIndex, int rowCount)
        {
            int changesCount = 0;
            // Only the specimen name is corrected; the code is never changed. Returns 0 or 1.
            if (_specimenDict.TryGetValue(lisDataModel.SpecimenType, out SpecimenModel specimen))
            {
                string info = "";
                var nameFrom = lisDataModel.SpecimenCnName;
                if (lisDataModel.SpecimenCnName != specimen.LocalName)
                {
                    lisDataModel.SpecimenCnName = specimen.LocalName; //改为从字典中获取标准友好的标本类型名称，而不使用 LIS 接口提供的任何信息
                    info = $"{info}标本名称由“{nameFrom}”更正为“{lisDataModel.SpecimenCnName}”";
                    mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”{info}。");
                    changesCount++;
                }
            }
            else
            {
                string info;
                if (string.IsNullOrEmpty(lisDataModel.SpecimenType))
                {
                    info = $"标本代码字段（SPECIMEN_TYPE）缺失！";
                }
                else
                {
                    info = $"无法识别标本代码 {lisDataModel.SpecimenType}！";
                }
                // Unknown or empty codes are only logged as warnings; the record is still saved
                // with the values as sent.
                mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”{info}。");
            }

            return changesCount;
        }
        /// <summary>
        /// 纠正药敏数据
        /// </summary>
        /// <param name="lisDataModel"></param>
        /// <param name="mergeLisDataLogEvent"></param>
        /// <param name="rowIndex"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private int CorrectAntibioticItems(LisDataModel lisDataModel,
            MergeLisDataLogEvent mergeLisDataLogEvent,
            int rowIndex, int rowCount)
        {
            int changesCount = 0;

            // A null Items list means there are no drug results. Nothing changes here, and the
            // details step writes no rows for this record.
            if (lisDataModel.Items == null) return changesCount;


            // Set by any change in the standard-field branch, so the method adds at most 1 to the
            // count, however many items changed.
            bool lisMmChangesOk = false;
            foreach (LisDataTestResultModel item in lisDataModel.Items)
            {
                string info;

                // FIELD_CODE （药敏标准字段）如果为 null，判断数据库结构被篡改并拒绝处理，报错终止；
                if (item.FieldCode == null)
                {
                    // A null or blank FIELD_CODE throws and ends the whole merge, not just this
                    // item. The log line is written first so the reason is recorded.
                    info = $"LIS推送数据有误！流水号“{lisDataModel.IdNum}”药敏字段“FIELD_CODE”为 NULL，中间件交换数据库结构被人为篡改，需要重新初始化数据库，请遵循中间件技术文档中描述的正确方式接入，严禁篡改交换数据库的结构和规则！";
                    mergeLisDataLogEvent(rowIndex, rowCount, "错误", info);
                    throw new Exception(info);
                }
                // FIELD_CODE （药敏标准字段）如果是 ""，告知药敏字段缺失且为必填项，报错终止；
                if (string.IsNullOrWhiteSpace(item.FieldCode))
                {
                    info = $"LIS推送数据有误！流水号“{lisDataModel.IdNum}”药敏字段“FIELD_CODE”为必填项，请遵循中间件技术文档对码表补充对码！";
                    mergeLisDataLogEvent(rowIndex, rowCount, "错误", info);
                    throw new Exception(info);
                }

                // The values as sent are saved before any edit, so later log lines can show what
                // arrived.
                string antiNameFrom = item.AntibioticCnName;

                string fieldCodeFrom = item.FieldCode;
                string fieldNameFrom = item.FieldName;

                //修正推送数据：根据字典修正不规范推送的情况，如提出药敏标准字段“COL_SP”的情况，改为标准字段“COL”
                if (_correctFieldNameDict.TryGetValue(fieldCodeFrom, out CorrectFieldNameModel dictCorrectModel))
                {
                    // A correction entry maps a nonstandard code to its standard one. Only a
                    // differing standard name is applied, and the _fieldDict lookup below then
                    // uses the corrected code.
                    if (fieldCodeFrom != dictCorrectModel.StandardFieldName)
                    {
                        item.FieldCode = dictCorrectModel.StandardFieldName; ;
                        mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”药敏字段代码由“{fieldCodeFrom}”更正为“{dictCorrectModel.StandardFieldName}”");
                        lisMmChangesOk = true;
                    }
                }

                // There are two paths. When FieldCode is a standard field, names, method and
                // DETECT results are filled from the field definition. Otherwise the item is
                // matched by AntibioticCode, and its FieldCode is derived from that antibiotic's
                // per-method field codes.
                if (_fieldDict.TryGetValue(item.FieldCode, out FieldModel field))
                {
                    // The antibiotic name is filled only when it was sent empty; a non-empty name
                    // is kept in this branch. The antibiotic dictionary name is preferred;
                    // otherwise the field's local name is used.
                    if (string.IsNullOrEmpty(antiNameFrom))
                    {
                        if (_antibioticDict.TryGetValue(item.AntibioticCode, out AntibioticModel anti))
                        {
                            item.AntibioticCnName = anti.LocalName;
                            if (!string.IsNullOrEmpty(antiNameFrom))
                            {
                                mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”药敏字段名称由“{antiNameFrom}”更正为“{anti.LocalName}”");
                            }
                            lisMmChangesOk = true;
                        }
                        else
                        {
                            // Takes the text before the first '('. Example: a local name of
                            // "Name(MIC)" yields "Name"; a name with no '(' is used whole.
                            string localName = field.FieldLocalName.Split('(')[0];
                            if (antiNameFrom != localName)
                            {
                                item.AntibioticCnName = localName;
                                if (!string.IsNullOrEmpty(antiNameFrom))
                                {
                                    mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”药敏字段名称由“{antiNameFrom}”更正为“{localName}”");
                                }
                                lisMmChangesOk = true;
                            }
                        }
                    }

                    // FIELD_NAME
                    if (string.IsNullOrEmpty(fieldNameFrom))
                    {
                        // FIELD_NAME
                        item.FieldName = field.FieldLocalName;
                        lisMmChangesOk = true;
                    }

                    // FIELD_CODE 是标准字段
                    // FIELD_TYPE 以 STD_FIED 的 FIELD_TYPE 为准，忽话抗生素
                    string methodFrom = item.Method;
                    // Method always follows the standard field's FieldType, so a sent value that
                    // differs is replaced. A FieldName sent empty was filled just above from the
                    // field's local name; a non-empty one is kept.
                    if (methodFrom != field.FieldType)
                    {
                        item.Method = field.FieldType;
                        mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”的“{item.AntibioticCnName}”药敏字段类型由“{methodFrom}”更正为“{field.FieldType}”");
                        lisMmChangesOk = true;
                    }


                    // 药敏检测结果(不考虑 MIC，字典中为空的情况，细菌不存在的情况)
                    if (field.FieldType == "DETECT")
                    {
                        // For DETECT fields, TestValue is looked up as sent, while TestResult is
                        // lowercased first. Results therefore match only lowercase keys, unless
                        // the dictionary ignores case.
                        if (!string.IsNullOrEmpty(item.TestValue))
                        {
                            string valueFrom = item.TestValue;
                            if (_specialCorrectFieldValueDict.TryGetValue(valueFrom, out CorrectFieldValueModel specialCorrectFieldValue))
                            {
                                if (specialCorrectFieldValue.IsEqual == false)
                                {
                                    item.TestValue = specialCorrectFieldValue.CorrectValue;
                                    mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”的“{item.AntibioticCnName}”试验结果由“{valueFrom}”更正为“{item.TestValue}”");
                                    lisMmChangesOk = true;
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(item.TestResult))
                        {
                            string resultFrom = item.TestResult.ToLower();
                            if (_specialCorrectFieldValueDict.TryGetValue(resultFrom, out CorrectFieldValueModel specialCorrectFieldValue))
                            {
                                if (specialCorrectFieldValue.IsEqual == false)
                                {
                                    item.TestResult = specialCorrectFieldValue.CorrectValue;
                                    mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”的“{item.AntibioticCnName}”试验结果由“{resultFrom}”更正为“{item.TestResult}”");
                                    lisMmChangesOk = true;
                                }
                            }
                        }
                        else if (!string.IsNullOrEmpty(item.TestValue))
                        {
                            // A missing result is copied from TestValue. At this point TestValue
                            // already holds the corrected value if the lookup above changed it.
                            item.TestResult = item.TestValue;
                            mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”的“{item.AntibioticCnName}”试验结果缺失已补全为“{item.TestValue}”");
                            lisMmChangesOk = true;
                        }
                    }

                    // 【 G-负菌 】庆大霉素，链霉素是低浓度的药敏，不是高浓度！！！表里有个 GEN 的药品值为：庆大-低浓度，需要换成 GEH-高浓度庆大 的编号
                    // 【 G-负菌 】庆大霉素，链霉素是低浓度的药敏，不是高浓度！！！表里有个 STR 的药品值为：链霉-低浓度，需要换成 STH-高浓度链 的编号
                    if ((!string.IsNullOrWhiteSpace(item.TestValue) &&
                        (item.TestValue.Equals(@"SYN-S", StringComparison.OrdinalIgnoreCase) || item.TestValue.Equals(@"SYN-R", StringComparison.OrdinalIgnoreCase)))
                        || (!string.IsNullOrWhiteSpace(item.TestResult) &&
                        (item.TestResult.Equals(@"SYN-S", StringComparison.OrdinalIgnoreCase) || item.TestResult.Equals(@"SYN-R", StringComparison.OrdinalIgnoreCase))))
                    {
                        // Applies only when TestValue or TestResult is SYN-S or SYN-R, compared
                        // ordinally and ignoring case. GEN and STR are rewritten to GEH and STH
                        // with fixed names, method MIC and fixed field codes. GEH and STH keep
                        // their code but are forced to MIC. These rewrites do not set the change
                        // flag.
                        switch (item.AntibioticCode.ToUpper())
                        {
                            case "GEN":  //庆大霉素 -：低浓度
                                {
                                    item.AntibioticCode = @"GEH";  //高浓度庆大霉素
                                    item.AntibioticCnName = @"高浓度庆大霉素";
                                    item.Method = @"MIC";
                                    item.FieldCode = @"GEH_NM";
                                    item.FieldName = @"高浓度庆大霉素(MIC法)";
                                    mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{item.IdNum}”庆大霉素写入高浓度庆大霉素结果，已修正为高浓度庆大霉素！");
                                    break;
                                }

                            case "STR":  //高浓度链霉素：低浓度
                                {
                                    item.AntibioticCode = @"STH";
                                    item.AntibioticCnName = @"高浓度链霉素";
                                    item.Method = @"MIC";
                                    item.FieldCode = @"STH_NM";
                                    item.FieldName = @"高浓度链霉素(MIC法)";
                                    mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{item.IdNum}”链霉素写入高浓度链霉素结果，已修正为高浓度链霉素！");
                                    break;
                                }

                            case "GEH":
                                {
                                    if (item.Method != @"MIC")
                                    {
                                        string gehMethodFrom = item.Method;
                                        item.Method = @"MIC";
                                        mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{item.IdNum}”高浓度庆大霉素药敏方法由“{gehMethodFrom}”更正为“MIC”！");
                                    }
                                    break;
                                }

                            case "STH":
                                {
                                    if (item.Method != @"MIC")
                                    {
                                        string sthMethodFrom = item.Method;
                                        item.Method = @"MIC";
                                        mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{item.IdNum}”高浓度链霉素药敏方法由“{sthMethodFrom}”更正为“MIC”！");
                                    }
                                    break;
                                }
                        }
                    }
                }
                // 有些生物化学检测项目和药敏无关，判断生物化学检测项目标本没有定义在标准库里，需要筛选出来，不参与纠正
                // 紫外线照射C3糖，邻硝基苯-bD 吡喃半乳糖苷ONPG等，与药敏检测无关的生化检测
                // 有些药敏字段实际药敏结构无此药物，比如 FOT 头孢他啶舒巴坦，查药物字典表，没有对应药物

                else if (item.AntibioticCode == null)
                {
                    // Reached only when FieldCode is not a standard field. A null or blank
                    // ANTIBIOTIC_CODE then throws and stops the merge.
                    info = $"LIS推送数据有误！流水号“{lisDataModel.IdNum}”抗生素代码字段“ANTIBIOTIC_CODE”为 NULL，中间件交换数据库结构被人为篡改，需要重新初始化数据库，请遵循中间件技术文档中描述的正确方式接入，严禁篡改交换数据库的结构和规则！";
                    mergeLisDataLogEvent(rowIndex, rowCount, "错误", info);
                    throw new Exception(info);
                }
                else if (string.IsNullOrWhiteSpace(item.AntibioticCode))
                {
                    info = $"LIS推送数据有误！流水号“{lisDataModel.IdNum}”抗生素代码字段“ANTIBIOTIC_CODE”为必填项，请遵循中间件技术文档对码表进行对码！";
                    mergeLisDataLogEvent(rowIndex, rowCount, "错误", info);
                    throw new Exception(info);
                }
                else if (_antibioticDict.TryGetValue(item.AntibioticCode, out AntibioticModel anti))
                {
                    // For a known antibiotic, the name is replaced whenever it differs from the
                    // dictionary name. The standard-field branch, by contrast, only fills empty
                    // names.
                    if (item.AntibioticCnName != anti.LocalName)
                    {
                        item.AntibioticCnName = anti.LocalName;
                        mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”抗生素名称“{antiNameFrom}”更正为“{anti.LocalName}”");
                    }

                    // Method chooses which of the antibiotic's per-method field codes replaces
                    // FieldCode; a null Method falls to the default case. If the chosen per-method
                    // code is empty in the dictionary, FieldCode stays unchanged.
                    switch ((item.Method ?? string.Empty).ToUpper())
                    {
                        case "MIC":
                            if (item.FieldCode != anti.Method_Mic && !string.IsNullOrEmpty(anti.Method_Mic))
                            {
                                item.FieldCode = anti.Method_Mic;
                                mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”药敏字段代码由“{fieldCodeFrom}”更正为“{anti.Method_Mic}”");
                            }
                            break;

                        // KB is always rewritten to DISK, whether or not the field code changes.
                        // Example: with Method KB and a Method_Disk that differs from FieldCode,
                        // FieldCode takes Method_Disk, Method becomes DISK, and one combined log
                        // line is written.
                        case "KB":
                            if (item.FieldCode != anti.Method_Disk && !string.IsNullOrEmpty(anti.Method_Disk))
                            {
                                item.FieldCode = anti.Method_Disk;
                                mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”药敏字段代码由“{fieldCodeFrom}”更正为“{anti.Method_Disk}”，药敏方法由“{item.Method}”更正为“DISK”");
                                item.Method = "DISK";
                            }
                            else
                            {
                                string kbMethodFrom = item.Method;
                                item.Method = "DISK";
                                mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”药敏方法由“{kbMethodFrom}”更正为“DISK”");
                            }
                            break;

                        case "DISK":
                            if (item.FieldCode != anti.Method_Disk && !string.IsNullOrEmpty(anti.Method_Disk))
                            {
                                item.FieldCode = anti.Method_Disk;
                                mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”药敏字段代码由“{fieldCodeFrom}”更正为“{anti.Method_Disk}”");
                            }
                            break;

                        case "ETEST":
                            if (item.FieldCode != anti.Method_Etest && !string.IsNullOrEmpty(anti.Method_Etest))
                            {
                                item.FieldCode = anti.Method_Etest;
                                mergeLisDataLogEvent(rowIndex, rowCount, "警告", $"流水号“{lisDataModel.IdNum}”药敏字段代码由“{fieldCodeFrom}”更正为“{anti.Method_Etest}”");
                            }
                            break;

                        // DETECT with a known antibiotic is only logged as unrecognised, and the
                        // item is left as is.
                        case "DETECT":
                            mergeLisDataLogEvent(rowIndex, rowCount, "错误", $"LIS推送数据有误！流水号“{lisDataModel.IdNum}”无法识别抗生素代码“{item.AntibioticCode}”。");
                            break;

                        default:
                            mergeLisDataLogEvent(rowIndex, rowCount, "错误", $"LIS推送数据有误！流水号“{lisDataModel.IdNum}”无法识别药敏字段“FIELD_CODE={item.FieldCode}”、药敏方法字段“METHOD={item.Method}”、抗生素字段“ANTIBIOTIC_CODE={item.AntibioticCode}”。");
                            break;
                    }
                }
                else
                {
                    // Neither a standard field nor a known antibiotic: all identifying values are
                    // logged, and the item is still written to the details table unchanged.
                    mergeLisDataLogEvent(rowIndex, rowCount, "错误", $"LIS推送数据有误！流水号“{lisDataModel.IdNum}”无法识别药敏字段“FIELD_CODE={item.FieldCode}”、药敏方法字段“METHOD={item.Method}”、抗生素字段“ANTIBIOTIC_CODE={item.AntibioticCode}”、抗生素名称字段“ANTIBIOTIC_NAME={item.AntibioticCnName}”。");
                }
            }
            // Collapses any number of item changes into a single count.
            if (lisMmChangesOk)
            {
                changesCount++;
            }

            return changesCount;
        }
        #endregion


        #region ADO.NET 数据库操作的方法
        /// <summary>
        /// 返回用户数据文件名路径
        /// </summary>
        /// <returns></returns>
        private string GetUserDatabaseFileName()
        {
            // The path is the startup folder plus a hard-coded relative part. The merge itself
            // opens the user database through IDatabaseConnections, not through this helper.
            var fileName = Application.StartupPath + @"\UserData\LabData.cdb";
            return fileName;
        }

        private SQLiteConnection OpenUserDatabase()
        {
            var fileName = GetUserDatabaseFileName();
            var connection = SqliteHelper.Open(fileName);
            return connection;
        }
        /// <summary>
        /// 返回标准库数据文件名路径
        /// </summary>
        /// <returns></returns>
        private string GetStandardDatabaseFileName()
        {
            // Same pattern for the standard database. InitDictionaries opens its connection
            // through the dictionary provider instead.
            var fileName = Application.StartupPath + @"\Sys\Standard.cdb";
            return fileName;
        }
        private SQLiteConnection OpenStandardDatabase()
        {
            var fileName = GetStandardDatabaseFileName();
            var connection = SqliteHelper.Open(fileName);
            return connection;
        }
        private SQLiteDataAdapter BuildDataAdapter(SQLiteCommand sqlCmd)
        {
            var dataAdapter = new SQLiteDataAdapter(sqlCmd);
            // The builder attaches itself to the adapter and generates INSERT, UPDATE and DELETE
            // commands from the select when Update runs, so its reference can be dropped.
            // Generating these commands needs the selected table to have a primary key or unique
            // column.
            _ = new SQLiteCommandBuilder(dataAdapter);
            return dataAdapter;
        }
        private SQLiteDataAdapter BuildDataAdapter(string sqlText, SQLiteConnection conn)
        {
            // Overload that takes plain SQL text and a connection; it is used for the details
            // table.
            var dataAdapter = new SQLiteDataAdapter(sqlText, conn);
            _ = new SQLiteCommandBuilder(dataAdapter);
            return dataAdapter;
        }
        private DataTable WriteDataDetailsInfoToDataTable(LisDataModel dataModel, string masterPrimaryKey, DataTable dataTable)
        {
            //明细信息
            if (dataModel.Items?.Count > 0)
            {
                // DISPLAY_ORDER1 runs 10, 20, 30 and so on in Items order, leaving gaps of 10
                // between entries.
                int displayOrder = 10;
                foreach (var item in dataModel.Items)
                {
                    DataRow detailsRow = dataTable.NewRow();
                    // The row is added before it is filled. Every row here is new, so the adapter
                    // inserts each one.
                    dataTable.Rows.Add(detailsRow);

                    // Each detail is linked to the master ID and also carries ID_NUM, which
                    // RemoveLisDataFromUserDb uses to delete details.
                    detailsRow["DATA_ID"] = masterPrimaryKey;
                    detailsRow["ID_NUM"] = dataModel.IdNum;     //主键
                    detailsRow["METHOD"] = item.Method;
                    // Fixed flags mark every detail as coming from LIS, reviewed, not deduced,
                    // reliable and needing no retest. CREATE_TIME is local time stored as text.
                    detailsRow["REVIEW_FLAG"] = "是";
                    detailsRow["FROM_INSTRUMENT"] = 0;
                    detailsRow["FROM_LIS"] = 1;
                    detailsRow["FROM_MANUAL"] = 0;
                    detailsRow["CREATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    detailsRow["SPECIMEN_NUM"] = dataModel.SpecimenNum;
                    detailsRow["ANTI_CODE"] = item.AntibioticCode;
                    detailsRow["ANTI_NAME"] = item.AntibioticCnName;
                    detailsRow["STD_FIELD_CODE"] = item.FieldCode;
                    detailsRow["STD_FIELD_NAME"] = item.FieldName;
                    detailsRow["TEST_VALUE"] = item.TestValue;
                    detailsRow["TEST_RESULT"] = item.TestResult;
                    detailsRow["DEDUCE_FLAG"] = 0;
                    detailsRow["RELIABLE_FLAG"] = 1;
                    detailsRow["NEED_REVIEW"] = 0; //是否复测 = 0
                    detailsRow["DISPLAY_ORDER1"] = displayOrder;
                    displayOrder += 10;
                }
            }

            return dataTable;
        }
        private DataTable WriteDataInfoToDataTable(LisDataModel dataModel, DataTable dataTable)
        {
            DataRow row;
            // An existing record reuses row 0 of the filled table, keeping its ID, source flags
            // and CREATE_TIME. Only a new row gets those values set.
            if (dataTable.Rows.Count > 0)
                row = dataTable.Rows[0];
            else
            {
                //如果是空表，则创建新的数据行，需要初始化的数据在此处初始化
                row = dataTable.NewRow();
                dataTable.Rows.Add(row);
                // Format "N" gives 32 hex digits without hyphens.
                row["ID"] = Guid.NewGuid().ToString("N").ToLower();
                row["FROM_INSTRUMENT"] = 0;
                row["FROM_LIS"] = 1;
                row["FROM_MANUAL"] = 0;
                row["CREATE_TIME"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            //需要更新的数据字段在此处添加
            row["ID_NUM"] = dataModel.IdNum;
            // Every field from here on is overwritten on each merge, including for an existing
            // record.
            row["PATIENT_ID"] = dataModel.PatientId;
            row["PATIENT_FULL_NAME"] = dataModel.Name;
            row["PATIENT_SEX"] = dataModel.Sex;

            // Number and unit come from the age string that CorrectAge normalised. A null number
            // leaves PATIENT_AGE and PATIENT_AGE_TYPE unset, and a null unit leaves
            // PATIENT_AGE_UNIT unset, so an existing row keeps its old values.
            string patientAge = _ageConverter.GetAgeNumber(dataModel.Age);
            if (patientAge != null)
            {
                row["PATIENT_AGE"] = patientAge;  //新生儿转换有问题
                row["PATIENT_AGE_TYPE"] = AgeTypeHelper.GetAgeTypeByAgeValue(dataModel.Age);
            }
            string patientAgeType = _ageConverter.GetAgeUnit(dataModel.Age);
            if (patientAgeType != null)
            {
                row["PATIENT_AGE_UNIT"] = patientAgeType;  //新生儿转换有问题
            }

            if (dataModel.DateOfBirth.HasValue)
            {
                // Dates are stored as yyyy-MM-dd text, which drops the time part.
                row["PATIENT_BIRTH_DATE"] = dataModel.DateOfBirth.Value.ToString("yyyy-MM-dd");
            }

            row["LOCATION_CODE"] = dataModel.WardCode;
            row["LOCATION_NAME"] = dataModel.WardName;
            // The ward name fills both the name and the local-name columns. The specimen and
            // organism names below follow the same pattern.
            row["LOCATION_LOCALNAME"] = dataModel.WardName;

            row["SPECIMEN_NUM"] = dataModel.SpecimenNum;
            // After CorrectSpecimenDate, this is null only when both the collection and check-in
            // dates were missing.
            row["SPECIMEN_COLLECTION_DATE"] = dataModel.ColliectionDate.HasValue ? dataModel.ColliectionDate.Value.ToString("yyyy-MM-dd") : null;
            row["SPECIMEN_CHECKIN_DATE"] = dataModel.CheckinDate.HasValue ? dataModel.CheckinDate.Value.ToString("yyyy-MM-dd") : null;
            row["REPORT_DATE"] = dataModel.ReportDate.HasValue ? dataModel.ReportDate.Value.ToString("yyyy-MM-dd") : null;
            row["SPECIMEN_CODE"] = dataModel.SpecimenType;
            row["SPECIMEN_NAME"] = dataModel.SpecimenCnName;
            row["SPECIMEN_LOCALNAME"] = dataModel.SpecimenCnName;

            row["ORGANISM_TYPE"] = dataModel.OrganismType;
            row["ORGANISM_NUM"] = dataModel.OrganismNum;
            row["ORGANISM_CODE"] = dataModel.Organism;
            row["ORGANISM_NAME"] = dataModel.OrganismCnName;
            row["ORGANISM_LOCALNAME"] = dataModel.OrganismCnName;
            row["DIAGNOSIS"] = dataModel.Diagnosis;
            row["CARBGENE"] = dataModel.Carbgene;

            //由于LIS没有传这两个字段，所以在这里进行填充。这两个字段也很重要，可在导出时用来判断是否重复。
            string inStr = $"{row["PATIENT_ID"]}_{row["PATIENT_FULL_NAME"]}_{row["SPECIMEN_NUM"]}_{row["SPECIMEN_COLLECTION_DATE"]}_{row["SPECIMEN_CODE"]}_{row["SPECIMEN_NAME"]}_{row["ORGANISM_CODE"]}_{row["ORGANISM_NAME"]}_{row["ORGANISM_LOCALNAME"]}_{row["SPECIMEN_NUM"]}";
            // SHA-1 hash of the row values joined with underscores. Changing any of these fields,
            // or their date format, changes the hash. SPECIMEN_NUM appears twice in the input, and
            // DBNull values appear as empty text between the underscores.
            string keyData_hashCode = EncryptionHelper.GetStringSHA1HashCode(inStr);
            row["KEYDATA_HASHCODE"] = keyData_hashCode;

            return dataTable;
        }
        #endregion


        /// <summary>
        /// 初始化相关服务
        /// </summary>
        private void InitServices()
        {
            // The converter is fetched only once. Later SetMainAppChannel calls keep the first
            // converter, even if the channel changes.
            if (_ageConverter == null)
                _ageConverter = _mainAppChannel.GetService<IAgeConverter>();
        }

        /// <summary>
        /// Returns true when any of thirteen key fields is null. Empty strings pass, because only
        /// null is treated as a broken table structure; values are checked individually by the
        /// correction methods.
        /// </summary>
        private bool RequiredFieldNullDetect(LisDataModel item)
        {
            //验证必须字段必须有值，中间件结构不能被篡改
            if (item.IdNum == null
                || item.PatientId == null
                || item.Name == null
                || item.Sex == null
                || item.Age == null
                || item.WardCode == null
                || item.WardName == null
                || item.SpecimenNum == null
                || item.SpecimenType == null
                || item.SpecimenCnName == null
                || item.CheckinDate == null
                || item.Organism == null
                || item.OrganismCnName == null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Called from the base constructor, so overrides must work before the derived constructor
        /// body has run.
        /// </summary>
        public abstract LisDataTransferRegisterInfoModel GetRegisterInfo();

        /// <summary>
        /// The remaining members are operations each device plugin implements itself: connection,
        /// retrieval, write-back of data state, configuration and demo data. This class supplies
        /// none of their behaviour.
        /// </summary>
        public abstract ConnectResult ConnectToServer(bool initServerIfServerIsBlank = false);
        public abstract int Disconnect();
        public abstract CheckServerResult CheckServer();
        public abstract long RetrieveAllDataCount();
        public abstract long RetrieveDataCountByDataState(MmDataState dataState);
        public abstract IList<LisDataModel> RetrieveAllData(int topX);
        public abstract IList<LisDataModel> RetrieveByDataState(MmDataState dataState, int topX);
        public abstract IList<LisDataModel> RetrieveByPrimaryKeys(params string[] primaryKeys);
        public abstract LisDataModel RetrieveByPrimaryKey(string primaryKey);
        public abstract IList<WardMappingModel> RetrieveWardMapping();
        public abstract IList<WardMappingModel> RetrieveCarssWardMapping();
        public abstract IList<WardMappingModel> RetrieveCfdssWardMapping();
        /// <summary>
        /// The merge and remove methods here do not call the data-state writers; writing data state
        /// back is left to the caller.
        /// </summary>
        public abstract long WriteAllDataState(MmDataState dataState, string message);
        public abstract long WriteDataState(MmDataState dataState, string message, params string[] primaryKeys);
        public abstract long WriteDataStateByPrimaryKey(MmDataState dataState, string message, string primaryKey);
        public abstract IDictionary<string, string> ReadConfig();
        public abstract void WriteConfig(IDictionary<string, string> keyValues);
        public abstract InitServerResult InitServer(bool force);
        public abstract void InitDemoData(bool clearData);
        public abstract void ClearDemoData();
        public abstract bool HasDemoData();
    }
}
