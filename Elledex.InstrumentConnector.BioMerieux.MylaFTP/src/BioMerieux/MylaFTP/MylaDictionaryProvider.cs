/*
 * Loads lookup tables from a SQLite dictionary file that map Myla antibiotic and organism codes to
 * CAMS codes. Each constructor fixes the file path and falls back to PluginConfig.DictFileName
 * when none is given. A call to GetAntibioticMapDictionary or GetOrganismMapDictionary first
 * checks the matching static field unless a refresh is forced. If that field is null, the call
 * opens its own connection, reads every row that has a CAM code, converts each row through a
 * builder and keys the results by instrument code. Specimen mapping returns null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Elledex.InstrumentConnector.Models;
using Elledex.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Data.SQLite;

namespace Elledex.InstrumentConnector.BioMerieux.MylaFTP
{
    public class MylaDictionaryProvider : IInstrumentDictionaryProvider
    {
        private string _dbFileName;

        /// <summary>
        /// Shared by all instances; when it is non-null and forceRefresh is false, its contents are
        /// returned without touching the database.
        /// </summary>
        protected static IDictionary<string, InstrumentCamsAntiMapItem> _AntiMapItems = null;
        protected static IDictionary<string, InstrumentCamsOrganismMapItem> _OrganismMapItems = null;

        public MylaDictionaryProvider()
        {
            _dbFileName = PluginConfig.DictFileName;
        }
        /// <summary>
        /// A null or empty argument falls back to the configured file, so new
        /// MylaDictionaryProvider(null) ends with the same path as the parameterless constructor.
        /// </summary>
        public MylaDictionaryProvider(string dbFileName = null)
        {
            if (string.IsNullOrEmpty(dbFileName))
            {
                dbFileName = PluginConfig.DictFileName;
            }
            _dbFileName = dbFileName;
        }
        public string GetProviderUniqueName()
        {
            return "BM.MylaFTP";
        }

        /// <summary>
        /// The query leaves out rows without CAM_CODE, so an instrument code with no CAMS mapping
        /// is absent from the dictionary rather than mapped to null.
        /// </summary>
        public IDictionary<string, InstrumentCamsAntiMapItem> GetAntibioticMapDictionary(bool forceRefresh)
        {
            if (!forceRefresh && _AntiMapItems != null)
            {
                return _AntiMapItems;
            }
            var dict = new Dictionary<string, InstrumentCamsAntiMapItem>();
            using (var con = OpenDatabase(_dbFileName))
            {
                SQLiteDataAdapter da = new SQLiteDataAdapter($"SELECT * FROM T_MYLA_ANTI_MAP WHERE CAM_CODE IS NOT NULL ORDER BY INSTRUMENT_MYLA_CODE", con);
                DataTable dt = new DataTable();
                da.Fill(dt);

                for (int i = 0, count = dt.Rows.Count; i < count; i++)
                {
                    var row = dt.Rows[i];
                    var item = BuildInstrumentCamAntiMapItemFromDataRow(row);
                    // Keys stay unique because the first row read for a code is kept and later
                    // rows with the same code are dropped; two rows for code X yield one entry.
                    if (!dict.ContainsKey(item.InstrucmentCode))
                    {
                        dict.Add(item.InstrucmentCode, item);
                    }
                }
                return dict;
            }
        }

        /// <summary>
        /// Follows the same flow as the antibiotic map, reading T_MYLA_ORG_MAP and building
        /// organism items.
        /// </summary>
        public IDictionary<string, InstrumentCamsOrganismMapItem> GetOrganismMapDictionary(bool forceRefresh)
        {
            if (!forceRefresh && _OrganismMapItems != null)
            {
                return _OrganismMapItems;
            }
            var dict = new Dictionary<string, InstrumentCamsOrganismMapItem>();
            using (var con = OpenDatabase(_dbFileName))
            {
                SQLiteDataAdapter da = new SQLiteDataAdapter($"SELECT * FROM T_MYLA_ORG_MAP WHERE CAM_CODE IS NOT NULL ORDER BY INSTRUMENT_MYLA_CODE", con);
                DataTable dt = new DataTable();
                da.Fill(dt);

                for (int i = 0, count = dt.Rows.Count; i < count; i++)
                {
                    var row = dt.Rows[i];
                    var item = BuildInstrumentCamOrganismMapItemFromDataRow(row);
                    if (!dict.ContainsKey(item.InstrucmentCode))
                    {
                        dict.Add(item.InstrucmentCode, item);
                    }
                }
                return dict;
            }
        }

        /// <summary>
        /// Callers get null rather than an empty dictionary and must check for it.
        /// </summary>
        public IDictionary<string, InstrumentCamsSpecimenMapItem> GetSpecimenMapDictionary(bool forceRefresh)
        {
            return null;
        }

        /// <summary>
        /// ID and IS_TEST are read as long, and Field&lt;long&gt; throws on a null in either
        /// column. IS_TEST is true only for 1, so 0 or 2 reads as false. CreateTime takes .Value,
        /// which throws if the helper returns no date.
        /// </summary>
        private InstrumentCamsAntiMapItem BuildInstrumentCamAntiMapItemFromDataRow(DataRow row)
        {
            return new InstrumentCamsAntiMapItem()
            {
                Id = row.Field<long>("ID"),
                InstrucmentCode = DataRowHelper.GetStringValueFromDataRow(row, "INSTRUMENT_MYLA_CODE"),
                InstrucmentEnName = DataRowHelper.GetStringValueFromDataRow(row, "INSTRUMENT_EN_NAME"),
                InstrucmentCnName = DataRowHelper.GetStringValueFromDataRow(row, "INSTRUMENT_CN_NAME"),
                CamsCode = DataRowHelper.GetStringValueFromDataRow(row, "CAM_CODE"),
                CamsEnName = DataRowHelper.GetStringValueFromDataRow(row, "CAM_EN_NAME"),
                CamsCnName = DataRowHelper.GetStringValueFromDataRow(row, "CAM_CN_NAME"),
                CodeType = DataRowHelper.GetStringValueFromDataRow(row, "CODE_TYPE"),
                IsTest = row.Field<long>("IS_TEST") == 1,
                CreatorId = DataRowHelper.GetStringValueFromDataRow(row, "CREATOR_ID"),               
                CreateTime = DataRowHelper.GetDateTimeValueFromDataRow(row, "CREATE_TIME").Value               
            };
        }

        /// <summary>
        /// Uses the same column mapping as the antibiotic builder but without IS_TEST, and throws
        /// in the same way on a null ID or a missing CREATE_TIME.
        /// </summary>
        private InstrumentCamsOrganismMapItem BuildInstrumentCamOrganismMapItemFromDataRow(DataRow row)
        {
            return new InstrumentCamsOrganismMapItem()
            {
                Id = row.Field<long>("ID"),
                InstrucmentCode = DataRowHelper.GetStringValueFromDataRow(row, "INSTRUMENT_MYLA_CODE"),
                InstrucmentEnName = DataRowHelper.GetStringValueFromDataRow(row, "INSTRUMENT_EN_NAME"),
                InstrucmentCnName = DataRowHelper.GetStringValueFromDataRow(row, "INSTRUMENT_CN_NAME"),
                CamsCode = DataRowHelper.GetStringValueFromDataRow(row, "CAM_CODE"),
                CamsEnName = DataRowHelper.GetStringValueFromDataRow(row, "CAM_EN_NAME"),
                CamsCnName = DataRowHelper.GetStringValueFromDataRow(row, "CAM_CN_NAME"),
                CodeType = DataRowHelper.GetStringValueFromDataRow(row, "CODE_TYPE"),
                CreatorId = DataRowHelper.GetStringValueFromDataRow(row, "CREATOR_ID"),
                CreateTime = DataRowHelper.GetDateTimeValueFromDataRow(row, "CREATE_TIME").Value
            };
        }

        /// <summary>
        /// Returns a connection that is already open. The caller owns it and must dispose it, as
        /// the load methods do with using.
        /// </summary>
        private SQLiteConnection OpenDatabase(string dbFileName = null)
        {
            if (string.IsNullOrEmpty(dbFileName))
            {
                dbFileName = PluginConfig.DictFileName;
            }
            SQLiteConnection conn = new SQLiteConnection(BuildSQLiteConnectionString(dbFileName));
            conn.Open();
            return conn;
        }

        /// <summary>
        /// FailIfMissing=True makes Open throw when the file is absent instead of creating an empty
        /// database, and Foreign Keys=True turns on foreign key enforcement for the connection.
        /// </summary>
        private string BuildSQLiteConnectionString(string dbFileName)
        {
            return $"Data Source={dbFileName}; Version=3; FailIfMissing=True; Foreign Keys=True;";
        }

    }
}
