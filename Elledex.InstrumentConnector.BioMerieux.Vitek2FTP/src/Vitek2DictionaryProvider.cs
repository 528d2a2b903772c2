/*
 * Loads the VITEK2 antibiotic and organism code maps from an SQLite dictionary file into
 * dictionaries keyed by instrument code. Each map is built by ReadMap from a table name, a
 * row-to-item builder and a key selector. Both maps are cached in static fields, so every instance
 * shares them. The first call fills a cache, and later calls return the same dictionary object
 * until a call passes forceRefresh, which rereads that table from the calling instance's file. An
 * instance built with a different file therefore sees its own data only after a forced refresh or
 * while the cache is still empty.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Elledex.InstrumentConnector.Models;
using Elledex.Utils;

namespace Elledex.InstrumentConnector.BioMerieux.Vitek2FTP
{
    /// <summary>
    /// VITEK2 仪器代码与标准代码的映射，读自 SQLite 字典库（T_VITEK2_ANTI_MAP、T_VITEK2_ORG_MAP）。
    /// </summary>
    public class Vitek2DictionaryProvider : IInstrumentDictionaryProvider
    {
        /// <summary>
        /// A null or empty argument at construction means the plugin's Config\Vitek2FTP.dict.cdb
        /// under the application startup folder.
        /// </summary>
        private readonly string _dbFileName;

        private static IDictionary<string, InstrumentCamsAntiMapItem> _AntiMapItems;
        private static IDictionary<string, InstrumentCamsOrganismMapItem> _OrganismMapItems;

        public Vitek2DictionaryProvider(string dbFileName = null)
        {
            _dbFileName = string.IsNullOrEmpty(dbFileName) ? PluginConfig.DictFileName : dbFileName;
        }

        public string GetProviderUniqueName()
        {
            return "BM.Vitek2FTP";
        }

        public IDictionary<string, InstrumentCamsAntiMapItem> GetAntibioticMapDictionary(bool forceRefresh)
        {
            // The cache is assigned only after ReadMap returns, so a refresh that throws leaves
            // the previous dictionary in place.
            if (forceRefresh || _AntiMapItems == null)
            {
                // ID and IS_TEST are read as long, so a NULL in either throws while casting;
                // IsTest is true only for the value 1. CreateTime uses .Value, so a row with no
                // CREATE_TIME throws InvalidOperationException and the whole load fails.
                _AntiMapItems = ReadMap("T_VITEK2_ANTI_MAP", row => new InstrumentCamsAntiMapItem
                {
                    Id = row.Field<long>("ID"),
                    InstrucmentCode = DataRowHelper.GetStringValueFromDataRow(row, "INSTRUMENT_VITEK2_CODE"),
                    InstrucmentEnName = DataRowHelper.GetStringValueFromDataRow(row, "INSTRUMENT_EN_NAME"),
                    InstrucmentCnName = DataRowHelper.GetStringValueFromDataRow(row, "INSTRUMENT_CN_NAME"),
                    CamsCode = DataRowHelper.GetStringValueFromDataRow(row, "CAM_CODE"),
                    CamsEnName = DataRowHelper.GetStringValueFromDataRow(row, "CAM_EN_NAME"),
                    CamsCnName = DataRowHelper.GetStringValueFromDataRow(row, "CAM_CN_NAME"),
                    CodeType = DataRowHelper.GetStringValueFromDataRow(row, "CODE_TYPE"),
                    IsTest = row.Field<long>("IS_TEST") == 1,
                    CreatorId = DataRowHelper.GetStringValueFromDataRow(row, "CREATOR_ID"),
                    CreateTime = DataRowHelper.GetDateTimeValueFromDataRow(row, "CREATE_TIME").Value
                }, item => item.InstrucmentCode);
            }
            return _AntiMapItems;
        }

        public IDictionary<string, InstrumentCamsOrganismMapItem> GetOrganismMapDictionary(bool forceRefresh)
        {
            if (forceRefresh || _OrganismMapItems == null)
            {
                // Same columns as the antibiotic map minus IS_TEST; a NULL ID or CREATE_TIME fails
                // the load in the same way.
                _OrganismMapItems = ReadMap("T_VITEK2_ORG_MAP", row => new InstrumentCamsOrganismMapItem
                {
                    Id = row.Field<long>("ID"),
                    InstrucmentCode = DataRowHelper.GetStringValueFromDataRow(row, "INSTRUMENT_VITEK2_CODE"),
                    InstrucmentEnName = DataRowHelper.GetStringValueFromDataRow(row, "INSTRUMENT_EN_NAME"),
                    InstrucmentCnName = DataRowHelper.GetStringValueFromDataRow(row, "INSTRUMENT_CN_NAME"),
                    CamsCode = DataRowHelper.GetStringValueFromDataRow(row, "CAM_CODE"),
                    CamsEnName = DataRowHelper.GetStringValueFromDataRow(row, "CAM_EN_NAME"),
                    CamsCnName = DataRowHelper.GetStringValueFromDataRow(row, "CAM_CN_NAME"),
                    CodeType = DataRowHelper.GetStringValueFromDataRow(row, "CODE_TYPE"),
                    CreatorId = DataRowHelper.GetStringValueFromDataRow(row, "CREATOR_ID"),
                    CreateTime = DataRowHelper.GetDateTimeValueFromDataRow(row, "CREATE_TIME").Value
                }, item => item.InstrucmentCode);
            }
            return _OrganismMapItems;
        }

        /// <summary>
        /// 本仪器没有标本映射
        /// </summary>
        public IDictionary<string, InstrumentCamsSpecimenMapItem> GetSpecimenMapDictionary(bool forceRefresh)
        {
            // forceRefresh is ignored here. Callers get null rather than an empty dictionary and
            // must check for it.
            return null;
        }

        /// <summary>
        /// 读取映射表中有标准代码的行；仪器代码重复时保留第一行
        /// </summary>
        private IDictionary<string, T> ReadMap<T>(string tableName, System.Func<DataRow, T> build, System.Func<T, string> key)
        {
            var dict = new Dictionary<string, T>();
            // FailIfMissing=True makes Open throw when the file does not exist, instead of
            // creating an empty database.
            using (var con = new SQLiteConnection($"Data Source={_dbFileName}; Version=3; FailIfMissing=True; Foreign Keys=True;"))
            {
                con.Open();
                var dt = new DataTable();
                // tableName goes straight into the SQL text, and only the two fixed table names
                // above are passed. Rows without a standard code are already dropped by the
                // query's WHERE clause.
                new SQLiteDataAdapter($"SELECT * FROM {tableName} WHERE CAM_CODE IS NOT NULL ORDER BY INSTRUMENT_VITEK2_CODE", con).Fill(dt);
                foreach (DataRow row in dt.Rows)
                {
                    var item = build(row);
                    // A NULL instrument code gives a null key, which Dictionary rejects with
                    // ArgumentNullException. If two rows share code X, the row the query returns
                    // first is kept and the other is skipped.
                    if (!dict.ContainsKey(key(item)))
                    {
                        dict.Add(key(item), item);
                    }
                }
            }
            return dict;
        }
    }
}
