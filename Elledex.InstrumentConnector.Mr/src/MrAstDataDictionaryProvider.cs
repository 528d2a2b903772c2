/*
 * Reads code mappings for antibiotics, organisms and specimen types from a SQLite dictionary file
 * and returns each set as a dictionary keyed by instrument code, holding the matching CAMS codes
 * and names. Every Get*MapDictionary call opens its own connection through OpenDatabase, fills a
 * DataTable with the matching query, converts each row with the matching Build*FromDataRow method
 * and closes the connection afterwards. The three row builders share GetStringValueFromDataRow,
 * which turns database NULLs into null strings. The file path comes from the constructor argument
 * or, if that is empty, from PluginConfig.DictFileName.
 */
using Elledex.InstrumentConnector.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace Elledex.InstrumentConnector.Mr
{
    public class MrAstDataDictionaryProvider : IInstrumentDictionaryProvider
    {

        /// <summary>
        /// Path of the SQLite file, fixed at construction and passed to OpenDatabase on every
        /// lookup.
        /// </summary>
        private readonly string _dbFileName;

        /// <summary>
        /// Mr 抗菌药物映射表查询 sql
        /// </summary>
        const string _SQL_SELECT_ANTI_MAP = "SELECT * FROM T_MR_ANTI_MAP WHERE CAMS_CODE IS NOT NULL ORDER BY INSTRUMENT_CODE";

        /// <summary>
        /// Mr 细菌映射表查询 sql
        /// </summary>
        const string _SQL_SELECT_ORG_MAP = "SELECT * FROM T_MR_ORG_MAP WHERE CAMS_CODE IS NOT NULL ORDER BY INSTRUMENT_CODE";

        /// <summary>
        /// Mr 标本映射表查询 sql
        /// </summary>
        const string _SQL_SELECT_SPEC_MAP = "SELECT * FROM T_MR_SPEC_MAP WHERE CAMS_CODE IS NOT NULL ORDER BY INSTRUMENT_CODE";

        /// <summary>
        /// Checked before querying: when forceRefresh is false and the matching field is non-null,
        /// that field is returned instead of reading the file.
        /// </summary>
        private readonly IDictionary<string, InstrumentCamsAntiMapItem> _antiMapItems;
        private readonly IDictionary<string, InstrumentCamsOrganismMapItem> _organismMapItems;
        private readonly IDictionary<string, InstrumentCamsSpecimenMapItem> _specimenMapItems;

        /// <summary>
        /// 初始化 Mr DataDictionary 实例
        /// </summary>
        public MrAstDataDictionaryProvider()
        {
            // With no argument, the file path comes entirely from PluginConfig.DictFileName.
            _dbFileName = PluginConfig.DictFileName;
        }

        /// <summary>
        /// 初始化 Mr DataDictionary 实例。
        /// </summary>
        /// <param name="dbFileName">字典数据库文件全名（包括全路径）</param>
        public MrAstDataDictionaryProvider(string dbFileName = null)
        {
            // A null or empty argument also falls back to PluginConfig.DictFileName, so passing ""
            // uses the configured file.
            if (string.IsNullOrEmpty(dbFileName))
            {
                dbFileName = PluginConfig.DictFileName;
            }
            _dbFileName = dbFileName;
        }

        public string GetProviderUniqueName()
        {
            // The same constant name is returned on every call.
            return "MrDB";
        }

        /// <summary>
        /// 根据抗菌药物生化仪代码，获取 CAMS 抗菌药物代码映射实例
        /// </summary>
        /// <param name="forceRefresh">如果为真，忽略内部缓存强制从字典数据库读取最新数据</param>
        /// <returns></returns>
        public IDictionary<string, InstrumentCamsAntiMapItem> GetAntibioticMapDictionary(bool forceRefresh)
        {
            if (!forceRefresh && _antiMapItems != null)
                return _antiMapItems;

            var retDict = new Dictionary<string, InstrumentCamsAntiMapItem>();
            // OpenDatabase hands back an open connection, and the using block closes it after the
            // rows are copied, even if Fill or a row conversion throws.
            using (SQLiteConnection conn = OpenDatabase(_dbFileName))
            {
                SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(_SQL_SELECT_ANTI_MAP, conn);
                var dataTbl = new System.Data.DataTable();
                // The query keeps only rows with a non-NULL CAMS_CODE, so instrument codes without
                // a CAMS mapping never appear in the result.
                dAdapter.Fill(dataTbl);

                int dataRowCount = dataTbl.Rows.Count;
                for (int rowIndex = 0; rowIndex < dataRowCount; rowIndex++)
                {
                    var row = dataTbl.Rows[rowIndex];
                    // Conversion can throw: a NULL ID or IS_TEST fails Field<long>, and a NULL
                    // INSTRUMENT_CODE makes the ContainsKey check below throw because dictionary
                    // keys cannot be null.
                    var antiMapItem = BuildInstrumentCamsAntiMapItemFromDataRow(row);

                    // 在添加抗菌药物对应关系前，先检查一下此字典中是否已经存在
                    if (!retDict.ContainsKey(antiMapItem.InstrucmentCode))
                    {
                        // Only the first row for each instrument code is kept and later duplicates
                        // are dropped. ORDER BY INSTRUMENT_CODE places duplicates next to each
                        // other, but it does not decide which of them comes first.
                        retDict.Add(antiMapItem.InstrucmentCode, antiMapItem);
                    }
                }
            }
            return retDict;
        }

        /// <summary>
        /// 根据细菌生化仪代码，获取 CAMS 细菌代码映射实例
        /// </summary>
        /// <param name="forceRefresh">如果为真，忽略内部缓存强制从字典数据库读取最新数据</param>
        /// <returns></returns>
        public IDictionary<string, InstrumentCamsOrganismMapItem> GetOrganismMapDictionary(bool forceRefresh)
        {
            if (!forceRefresh && _organismMapItems != null)
                return _organismMapItems;

            var retDict = new Dictionary<string, InstrumentCamsOrganismMapItem>();
            // Same flow as GetAntibioticMapDictionary, run against T_MR_ORG_MAP; the first row for
            // each instrument code wins.
            using (SQLiteConnection conn = OpenDatabase(_dbFileName))
            {
                SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(_SQL_SELECT_ORG_MAP, conn);
                var dataTbl = new System.Data.DataTable();
                dAdapter.Fill(dataTbl);

                int dataRowCount = dataTbl.Rows.Count;
                for (int rowIndex = 0; rowIndex < dataRowCount; rowIndex++)
                {
                    var row = dataTbl.Rows[rowIndex];
                    var organizmMapItem = BuildInstrumentCamsOrganismMapItemFromDataRow(row);

                    // 在添加细菌对应关系前，先检查一下此字典中是否已经存在
                    if (!retDict.ContainsKey(organizmMapItem.InstrucmentCode))
                    {
                        retDict.Add(organizmMapItem.InstrucmentCode, organizmMapItem);
                    }
                }
            }
            return retDict;
        }

        /// <summary>
        /// 根据标本代码，获取 CAMS 标本代码映射实例
        /// </summary>
        /// <param name="forceRefresh">如果为真，忽略内部缓存强制从字典数据库读取最新数据</param>
        /// <returns></returns>
        public IDictionary<string, InstrumentCamsSpecimenMapItem> GetSpecimenMapDictionary(bool forceRefresh)
        {
            if (!forceRefresh && _specimenMapItems != null)
                return _specimenMapItems;

            var retDict = new Dictionary<string, InstrumentCamsSpecimenMapItem>();
            // Same flow, run against T_MR_SPEC_MAP for specimen types; the first row for each
            // instrument code wins.
            using (SQLiteConnection conn = OpenDatabase(_dbFileName))
            {
                SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(_SQL_SELECT_SPEC_MAP, conn);
                var dataTbl = new System.Data.DataTable();
                dAdapter.Fill(dataTbl);

                int dataRowCount = dataTbl.Rows.Count;
                for (int rowIndex = 0; rowIndex < dataRowCount; rowIndex++)
                {
                    var row = dataTbl.Rows[rowIndex];
                    var specMapItem = BuildInstrumentCamsSpecimenMapItemFromDataRow(row);

                    // 在添加标本对应关系前，先检查一下此字典中是否已经存在
                    if (!retDict.ContainsKey(specMapItem.InstrucmentCode))
                    {
                        retDict.Add(specMapItem.InstrucmentCode, specMapItem);
                    }
                }
            }
            return retDict;
        }

        private InstrumentCamsAntiMapItem BuildInstrumentCamsAntiMapItemFromDataRow(System.Data.DataRow row)
        {
            // Every named column must be present in the SELECT * result, or the row accessor
            // throws ArgumentException. IS_TEST equal to 1 becomes true and any other number
            // becomes false. CREATE_TIME is read as text and parsed with Convert.ToDateTime, so
            // NULL gives DateTime.MinValue and text that cannot be parsed throws FormatException.
            var retItem = new InstrumentCamsAntiMapItem
            {
                Id = row.Field<long>("ID"),
                InstrucmentCode = GetStringValueFromDataRow(row, "INSTRUMENT_CODE"),
                InstrucmentEnName = GetStringValueFromDataRow(row, "INSTRUMENT_EN_NAME"),
                InstrucmentCnName = GetStringValueFromDataRow(row, "INSTRUMENT_CN_NAME"),
                CamsCode = GetStringValueFromDataRow(row, "CAMS_CODE"),
                CamsEnName = GetStringValueFromDataRow(row, "CAMS_EN_NAME"),
                CamsCnName = GetStringValueFromDataRow(row, "CAMS_CN_NAME"),
                CodeType = GetStringValueFromDataRow(row, "CODE_TYPE"),
                IsTest = row.Field<long>("IS_TEST") == 1,
                CreatorId = GetStringValueFromDataRow(row, "CREATOR_ID"),
                CreateTime = Convert.ToDateTime(GetStringValueFromDataRow(row, "CREATE_TIME"))
            };
            return retItem;
        }

        private InstrumentCamsOrganismMapItem BuildInstrumentCamsOrganismMapItemFromDataRow(System.Data.DataRow row)
        {
            // Same columns as the antibiotic mapping, except IS_TEST, which organism items do not
            // carry.
            var retItem = new InstrumentCamsOrganismMapItem
            {
                Id = row.Field<long>("ID"),
                InstrucmentCode = GetStringValueFromDataRow(row, "INSTRUMENT_CODE"),
                InstrucmentEnName = GetStringValueFromDataRow(row, "INSTRUMENT_EN_NAME"),
                InstrucmentCnName = GetStringValueFromDataRow(row, "INSTRUMENT_CN_NAME"),
                CamsCode = GetStringValueFromDataRow(row, "CAMS_CODE"),
                CamsEnName = GetStringValueFromDataRow(row, "CAMS_EN_NAME"),
                CamsCnName = GetStringValueFromDataRow(row, "CAMS_CN_NAME"),
                CodeType = GetStringValueFromDataRow(row, "CODE_TYPE"),
                CreatorId = GetStringValueFromDataRow(row, "CREATOR_ID"),
                CreateTime = Convert.ToDateTime(GetStringValueFromDataRow(row, "CREATE_TIME"))
            };
            return retItem;
        }

        private InstrumentCamsSpecimenMapItem BuildInstrumentCamsSpecimenMapItemFromDataRow(System.Data.DataRow row)
        {
            // Specimen rows carry neither CODE_TYPE nor IS_TEST.
            var retItem = new InstrumentCamsSpecimenMapItem
            {
                Id = row.Field<long>("ID"),
                InstrucmentCode = GetStringValueFromDataRow(row, "INSTRUMENT_CODE"),
                InstrucmentEnName = GetStringValueFromDataRow(row, "INSTRUMENT_EN_NAME"),
                InstrucmentCnName = GetStringValueFromDataRow(row, "INSTRUMENT_CN_NAME"),
                CamsCode = GetStringValueFromDataRow(row, "CAMS_CODE"),
                CamsEnName = GetStringValueFromDataRow(row, "CAMS_EN_NAME"),
                CamsCnName = GetStringValueFromDataRow(row, "CAMS_CN_NAME"),
                CreatorId = GetStringValueFromDataRow(row, "CREATOR_ID"),
                CreateTime = Convert.ToDateTime(GetStringValueFromDataRow(row, "CREATE_TIME"))
            };
            return retItem;
        }

        private string GetStringValueFromDataRow(System.Data.DataRow row, string fieldName)
        {
            // A database NULL becomes a null string, and any other value is read as a string, so
            // the column must hold text.
            return row.IsNull(fieldName) ? null : row.Field<string>(fieldName);
        }

        private SQLiteConnection OpenDatabase(string dbFileName = null)
        {
            // An empty path falls back to PluginConfig.DictFileName, the same rule the constructor
            // uses.
            if (string.IsNullOrEmpty(dbFileName))
            {
                dbFileName = PluginConfig.DictFileName;
            }

            var connStr = BuildSqLiteConnectionString(dbFileName);
            SQLiteConnection conn = new SQLiteConnection(connStr);
            // The connection is returned open, and the caller owns it and must dispose it.
            conn.Open();

            return conn;
        }

        /// <summary>
        /// FailIfMissing=True makes Open throw when the file does not exist instead of creating an
        /// empty database, and Foreign Keys=True turns on foreign-key enforcement for the
        /// connection.
        /// </summary>
        private static string BuildSqLiteConnectionString(string dbFileName)
        {
            // new SQLite connection string
            return "Data Source=" + dbFileName + "; Version=3; FailIfMissing=True; Foreign Keys=True;";
        }
    }
}
