/*
 * Loads lookup tables that map instrument codes for antibiotics, organisms and specimens to CAMS
 * codes from a SQLite file. Each Get method opens its own connection, reads one table's rows that
 * have a non-null CAMS_CODE in INSTRUMENT_CODE order, turns each row into a map item and keys it
 * by instrument code, keeping the first row met for a code. A static field per map is returned
 * instead when it is non-null and no refresh is forced; being static, these fields are shared by
 * all instances whatever file each was given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Elledex.InstrumentConnector.Models;
using System.Data.SQLite;

namespace Elledex.InstrumentConnector.Zalrerel
{
    public class ZalrerelDictionaryProvider : IInstrumentDictionaryProvider
    {
        private string _dbFileName = null;

        /// <summary>
        /// Uses the default dictionary file; a call with no arguments binds here rather than to the
        /// optional-parameter overload, though both end with the same path.
        /// </summary>
        public ZalrerelDictionaryProvider()
        {
            _dbFileName = PluginConfig.DictFileName;
        }

        /// <summary>
        /// A null or empty file name also falls back to PluginConfig.DictFileName.
        /// </summary>
        public ZalrerelDictionaryProvider(string dbFileName = null)
        {
            if (string.IsNullOrEmpty(dbFileName))
            {
                dbFileName = PluginConfig.DictFileName;
            }

            _dbFileName = dbFileName;
        }

        protected static IDictionary<string, InstrumentCamsAntiMapItem> _antiMapItems = null;
        protected static IDictionary<string, InstrumentCamsOrganismMapItem> _organismMapItems = null;
        protected static IDictionary<string, InstrumentCamsSpecimenMapItem> _specimenMapItems = null;

        public string GetProviderUniqueName() => "ZalrerelDB";

        public IDictionary<string, InstrumentCamsAntiMapItem> GetAntibioticMapDictionary(bool forceRefresh)
        {
            // With forceRefresh false and a cached map present, no database access happens;
            // otherwise the table is read afresh on each call.
            if (!forceRefresh && _antiMapItems != null) return _antiMapItems;

            var mapDict = new Dictionary<string, InstrumentCamsAntiMapItem>();

            using (SQLiteConnection connection = OpenDatabase(_dbFileName))
            {
                var sql = "SELECT * FROM T_DL_ANTI_MAP WHERE CAMS_CODE IS NOT NULL ORDER BY INSTRUMENT_CODE";
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, connection);

                DataTable dt = new DataTable();
                adapter.Fill(dt);
                // Fill runs the query and reads every row into memory before the loop, and the
                // connection is disposed once the using block ends.
                var cnt = dt.Rows.Count;

                for (int i = 0; i < cnt; i++)
                {
                    DataRow row = dt.Rows[i];
                    var mapItem = BuildInstrumentCamsAntiMapItemFromDataRow(row);
                    // Duplicate instrument codes keep the first row read and drop the rest; a row
                    // whose INSTRUMENT_CODE is null would make ContainsKey throw
                    // ArgumentNullException.
                    if (!mapDict.ContainsKey(mapItem.InstrucmentCode))
                    {
                        mapDict.Add(mapItem.InstrucmentCode, mapItem);
                    }
                }
            }

            return mapDict;
        }

        public IDictionary<string, InstrumentCamsOrganismMapItem> GetOrganismMapDictionary(bool forceRefresh)
        {
            // Same caching rule as the antibiotic map, using the organism cache.
            if (!forceRefresh && _organismMapItems != null) return _organismMapItems;

            var mapDict = new Dictionary<string, InstrumentCamsOrganismMapItem>();

            using (SQLiteConnection connection = OpenDatabase(_dbFileName))
            {
                var sql = "SELECT * FROM T_DL_ORG_MAP WHERE CAMS_CODE IS NOT NULL ORDER BY INSTRUMENT_CODE";
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, connection);

                DataTable dt = new DataTable();
                adapter.Fill(dt);
                var cnt = dt.Rows.Count;

                for (int i = 0; i < cnt; i++)
                {
                    DataRow row = dt.Rows[i];
                    var mapItem = BuildInstrumentCamsOrganismMapItemFromDataRow(row);
                    if (!mapDict.ContainsKey(mapItem.InstrucmentCode))
                    {
                        mapDict.Add(mapItem.InstrucmentCode, mapItem);
                    }
                }
            }

            return mapDict;
        }

        public IDictionary<string, InstrumentCamsSpecimenMapItem> GetSpecimenMapDictionary(bool forceRefresh)
        {
            // Same caching rule as the antibiotic map, using the specimen cache.
            if (!forceRefresh && _specimenMapItems != null) return _specimenMapItems;

            var mapDict = new Dictionary<string, InstrumentCamsSpecimenMapItem>();

            using (SQLiteConnection connection = OpenDatabase(_dbFileName))
            {
                var sql = "SELECT * FROM T_DL_SPEC_MAP WHERE CAMS_CODE IS NOT NULL ORDER BY INSTRUMENT_CODE";
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, connection);

                DataTable dt = new DataTable();
                adapter.Fill(dt);
                var cnt = dt.Rows.Count;

                for (int i = 0; i < cnt; i++)
                {
                    DataRow row = dt.Rows[i];
                    var mapItem = BuildInstrumentCamsSpecimenMapItemFromDataRow(row);
                    if (!mapDict.ContainsKey(mapItem.InstrucmentCode))
                    {
                        mapDict.Add(mapItem.InstrucmentCode, mapItem);
                    }
                }
            }

            return mapDict;
        }

        /// <summary>
        /// Maps one T_DL_ANTI_MAP row: ID and IS_TEST are read as 64-bit integers and throw if
        /// null, only IS_TEST equal to 1 gives true, and CREATE_TIME goes through
        /// Convert.ToDateTime, which gives DateTime.MinValue for null and throws FormatException
        /// for text it cannot parse.
        /// </summary>
        private InstrumentCamsAntiMapItem BuildInstrumentCamsAntiMapItemFromDataRow(DataRow row)
        {
            var item = new InstrumentCamsAntiMapItem()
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
                CreateTime = Convert.ToDateTime(GetStringValueFromDataRow(row, "CREATE_TIME")),
            };

            return item;
        }

        /// <summary>
        /// Same conversions as the antibiotic row minus IS_TEST, which this item leaves at its
        /// default.
        /// </summary>
        private InstrumentCamsOrganismMapItem BuildInstrumentCamsOrganismMapItemFromDataRow(DataRow row)
        {
            var item = new InstrumentCamsOrganismMapItem()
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
                CreateTime = Convert.ToDateTime(GetStringValueFromDataRow(row, "CREATE_TIME")),
            };

            return item;
        }

        /// <summary>
        /// Specimen rows set neither CODE_TYPE nor IS_TEST, so those columns are never read from
        /// T_DL_SPEC_MAP.
        /// </summary>
        private InstrumentCamsSpecimenMapItem BuildInstrumentCamsSpecimenMapItemFromDataRow(DataRow row)
        {
            var item = new InstrumentCamsSpecimenMapItem()
            {
                Id = row.Field<long>("ID"),
                InstrucmentCode = GetStringValueFromDataRow(row, "INSTRUMENT_CODE"),
                InstrucmentEnName = GetStringValueFromDataRow(row, "INSTRUMENT_EN_NAME"),
                InstrucmentCnName = GetStringValueFromDataRow(row, "INSTRUMENT_CN_NAME"),
                CamsCode = GetStringValueFromDataRow(row, "CAMS_CODE"),
                CamsEnName = GetStringValueFromDataRow(row, "CAMS_EN_NAME"),
                CamsCnName = GetStringValueFromDataRow(row, "CAMS_CN_NAME"),

                CreatorId = GetStringValueFromDataRow(row, "CREATOR_ID"),
                CreateTime = Convert.ToDateTime(GetStringValueFromDataRow(row, "CREATE_TIME")),
            };

            return item;
        }

        /// <summary>
        /// Turns a database NULL into a C# null; Field&lt;string&gt; otherwise only casts, so a
        /// column holding a non-text value such as an integer throws InvalidCastException.
        /// </summary>
        private string GetStringValueFromDataRow(DataRow row, string fieldName)
        {
            if (!row.IsNull(fieldName))
            {
                return row.Field<string>(fieldName);
            }

            return null;
        }

        /// <summary>
        /// Returns an already opened connection that the caller owns and must dispose, as each Get
        /// method does with using; an empty name falls back to the default file.
        /// </summary>
        private SQLiteConnection OpenDatabase(string dbFileName = null)
        {
            if (string.IsNullOrEmpty(dbFileName))
            {
                dbFileName = PluginConfig.DictFileName;
            }

            var conn = new SQLiteConnection(BuildSQLiteConnectionString(dbFileName));
            conn.Open();

            return conn;
        }

        private string BuildSQLiteConnectionString(string dbFileName)
        {
            // FailIfMissing makes Open throw when the file is absent instead of creating an empty
            // database, and Foreign Keys turns on foreign key checks for this connection.
            var connectionString = $"Data Source={dbFileName}; Version=3; FailIfMissing=True; Foreign Keys=True;";
            return connectionString;
        }
    }
}
