/*
 * Loads instrument-to-CAMS code mappings for antibiotics and organisms from a SQLite dictionary
 * file and returns them as dictionaries keyed by instrument code. Each map method opens its own
 * connection through OpenDatabase, fills a DataTable from one mapping table, converts each row
 * with a builder method and keeps the first row seen for each code. The static fields are shared
 * by all instances: a call without forceRefresh returns them whenever they are non-null.
 */
using Elledex.InstrumentConnector.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace Elledex.InstrumentConnector.BD.EpiCenter
{
    public class EpiCenterDictionaryProvider : IInstrumentDictionaryProvider
    {
        /// <summary>
        /// Path of the SQLite dictionary; never null or empty after construction, since both
        /// constructors fall back to PluginConfig.DictFileName.
        /// </summary>
        private string _dbFileName;

        /// <summary>
        /// EpiCenter 映射 静态
        /// </summary>
        protected static IDictionary<string, InstrumentCamsAntiMapItem> _AntiMapItems;
        /// <summary>
        /// EpiCenter 映射 静态
        /// </summary>
        protected static IDictionary<string, InstrumentCamsOrganismMapItem> _OrganismMapItems;


        public EpiCenterDictionaryProvider()
        {
            _dbFileName = PluginConfig.DictFileName;
        }

        public EpiCenterDictionaryProvider(string dbFileName = null)
        {
            if (string.IsNullOrEmpty(dbFileName)) { dbFileName = PluginConfig.DictFileName; }
            _dbFileName = dbFileName;
        }

        public string GetProviderUniqueName()
        {
            return "BD.EpiCenterDB";
        }

        public IDictionary<string, InstrumentCamsAntiMapItem> GetAntibioticMapDictionary(bool forceRefresh)
        {
            // The database is read only when a refresh is forced or the static field is null.
            if (!forceRefresh && _AntiMapItems != null) { return _AntiMapItems; }
            IDictionary<string, InstrumentCamsAntiMapItem> map
                = new Dictionary<string, InstrumentCamsAntiMapItem>();

            using (SQLiteConnection cnn = OpenDatabase(_dbFileName))
            {
                // Rows without a CAMS code are filtered out in SQL, but every remaining row needs
                // a non-null INSTRUMENT_CODE, because it becomes a Dictionary key and Dictionary
                // rejects null keys.
                SQLiteDataAdapter sqlDA = new SQLiteDataAdapter("SELECT * FROM T_EPI_ANTI_MAP WHERE CAMS_CODE IS NOT NULL ORDER BY INSTRUMENT_CODE", cnn);
                DataTable dataTable = new DataTable();
                sqlDA.Fill(dataTable);
                var rows = dataTable.Rows;
                var rowCount = rows.Count;
                for (var i = 0; i < rowCount; i++)
                {
                    var row = rows[i];
                    var mapItem = BuildInstrumentCamAntiMapItemFromDataRow(row);
                    // A duplicate instrument code keeps the first row the query returned and skips
                    // the rest, where Add alone would throw; rows A(ID 5) then A(ID 9) yield only
                    // ID 5.
                    if (!map.ContainsKey(mapItem.InstrucmentCode))
                    {
                        map.Add(mapItem.InstrucmentCode, mapItem);
                    }
                }
            }
            return map;
        }

        public IDictionary<string, InstrumentCamsOrganismMapItem> GetOrganismMapDictionary(bool forceRefresh)
        {
            if (!forceRefresh && _OrganismMapItems != null) { return _OrganismMapItems; }
            IDictionary<string, InstrumentCamsOrganismMapItem> map
                = new Dictionary<string, InstrumentCamsOrganismMapItem>();

            using (SQLiteConnection cnn = OpenDatabase(_dbFileName))
            {
                // Same steps as the antibiotic map, against T_EPI_ORG_MAP, with the same null-key
                // and first-row-wins rules.
                SQLiteDataAdapter sqlDA = new SQLiteDataAdapter("SELECT * FROM T_EPI_ORG_MAP WHERE CAMS_CODE IS NOT NULL ORDER BY INSTRUMENT_CODE", cnn);
                DataTable dataTable = new DataTable();
                sqlDA.Fill(dataTable);
                var rows = dataTable.Rows;
                var rowCount = rows.Count;
                for (var i = 0; i < rowCount; i++)
                {
                    var row = rows[i];
                    var mapItem = BuildInstrumentCamOrganismMapItemFromDataRow(row);
                    if (!map.ContainsKey(mapItem.InstrucmentCode))
                    {
                        map.Add(mapItem.InstrucmentCode, mapItem);
                    }
                }
            }
            return map;
        }

        public IDictionary<string, InstrumentCamsSpecimenMapItem> GetSpecimenMapDictionary(bool forceRefresh)
        {
            return null;
        }

        /// <summary>
        /// ID and IS_TEST are read as non-nullable longs, so they must hold integers; IS_TEST gives
        /// true only for exactly 1, so 0 and 2 both give false. A null CREATE_TIME reaches
        /// Convert.ToDateTime as null and becomes DateTime.MinValue; other text is parsed with the
        /// current culture.
        /// </summary>
        private InstrumentCamsAntiMapItem BuildInstrumentCamAntiMapItemFromDataRow(DataRow row)
        {
            return new InstrumentCamsAntiMapItem
            {
                Id = row.Field<long>("ID"),
                InstrucmentCode = GetStringValueFromDataRow(row, "INSTRUMENT_CODE"),
                InstrucmentEnName = GetStringValueFromDataRow(row, "INSTRUMENT_EN_NAME"),
                InstrucmentCnName = GetStringValueFromDataRow(row, "INSTRUMENT_CN_NAME"),
                CamsCode = GetStringValueFromDataRow(row, "CAMS_CODE"),
                CamsEnName = GetStringValueFromDataRow(row, "CAMS_EN_NAME"),
                CamsCnName = GetStringValueFromDataRow(row, "CAMS_CN_NAME"),
                CodeType = GetStringValueFromDataRow(row, "CODE_TYPE"),
                IsTest = (row.Field<long>("IS_TEST") == 1),
                CreatorId = GetStringValueFromDataRow(row, "CREATOR_ID"),
                CreateTime = Convert.ToDateTime(GetStringValueFromDataRow(row, "CREATE_TIME"))
            };
        }
        /// <summary>
        /// Same column mapping as the antibiotic builder, without IS_TEST.
        /// </summary>
        private InstrumentCamsOrganismMapItem BuildInstrumentCamOrganismMapItemFromDataRow(DataRow row)
        {
            return new InstrumentCamsOrganismMapItem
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
        }
        /// <summary>
        /// Checks DBNull first so an empty column comes back as null; a column name absent from the
        /// table makes IsNull throw.
        /// </summary>
        private string GetStringValueFromDataRow(DataRow row, string fieldName)
        {
            if (!row.IsNull(fieldName))
            {
                return row.Field<string>(fieldName);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns an opened connection that the caller owns and must dispose, as the using blocks
        /// do.
        /// </summary>
        private SQLiteConnection OpenDatabase(string dbFileName = null)
        {
            if (string.IsNullOrEmpty(dbFileName)) { dbFileName = PluginConfig.DictFileName; }
            SQLiteConnection connection = new SQLiteConnection(BuildSQLiteConnectionString(dbFileName));
            connection.Open();
            return connection;
        }
        private string BuildSQLiteConnectionString(string dbFileName)
        {
            // FailIfMissing makes Open throw when the file is absent instead of creating an empty
            // database, and Foreign Keys turns on foreign-key enforcement for this connection.
            return $"Data Source={dbFileName}; Version=3; FailIfMissing=True; Foreign Keys=True;";
        }


    }
}
