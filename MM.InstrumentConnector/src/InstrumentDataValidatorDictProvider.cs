/*
 * Reads reference data from a SQLite file named Standard.cdb in the Sys folder under the
 * application's startup directory. OpenStandardDatabase opens that file through SqliteHelper, and
 * the connection it returns is what GetAntibioticDict expects, loading every row of T_DICT_DRUGS
 * into AntibioticModel objects keyed by CODE. Small helpers turn DBNull columns into null.
 */
using Elledex.InstrumentConnector.Models;
using Elledex.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;

namespace Elledex.InstrumentConnector
{
    public class InstrumentDataValidatorDictProvider
    {
        public SQLiteConnection OpenStandardDatabase()
        {
            return SqliteHelper.Open(GetStandardDatabaseFileName());
        }

        public IDictionary<string, AntibioticModel> GetAntibioticDict(SQLiteConnection dbConnection)
        {
            var dt = SqliteHelper.GetData("SELECT * FROM T_DICT_DRUGS", dbConnection);
            var dict = new Dictionary<string, AntibioticModel>();
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                var row = dt.Rows[i];
                var code = row.Field<string>("CODE");
                // The first row for a code wins and later duplicates are dropped; a null CODE
                // would make ContainsKey throw, since Dictionary keys cannot be null.
                if (!dict.ContainsKey(code))
                {
                    // ID and DISABLED are read as non-nullable long, so a null in either throws;
                    // the METHOD_* columns go through GetStringFieldValue and stay null when
                    // empty, and Disabled is true only for the value 1.
                    dict.Add(code, new AntibioticModel
                    {
                        Id = row.Field<long>("ID"),
                        Code = code,
                        Name = row.Field<string>("NAME"),
                        LocalName = row.Field<string>("LOCAL_NAME"),
                        DisplayName = row.Field<string>("DISPLAY_NAME"),
                        Method_Disk = GetStringFieldValue(row, "METHOD_DISK"),
                        Method_Mic = GetStringFieldValue(row, "METHOD_MIC"),
                        Method_Etest = GetStringFieldValue(row, "METHOD_ETEST"),
                        Method_R01 = GetStringFieldValue(row, "METHOD_R01"),
                        Method_R02 = GetStringFieldValue(row, "METHOD_R02"),
                        Method_R03 = GetStringFieldValue(row, "METHOD_R03"),
                        Method_R04 = GetStringFieldValue(row, "METHOD_R04"),
                        Method_R05 = GetStringFieldValue(row, "METHOD_R05"),
                        Disabled = row.Field<long>("DISABLED") == 1,
                    });
                }
            }
            return dict;
        }

        int? GetInt32FieldValue(DataRow row, string fieldName)
        {
            // Convert.ToInt32 accepts any convertible stored type, such as an integer column held
            // as long, but throws when the value is outside int range.
            return row.IsNull(fieldName) ? (int?)null : Convert.ToInt32(row[fieldName]);
        }

        long? GetInt64FieldValue(DataRow row, string fieldName)
        {
            return row.IsNull(fieldName) ? (long?)null : Convert.ToInt64(row[fieldName]);
        }

        string GetStringFieldValue(DataRow row, string fieldName, bool trim = false)
        {
            if (row.IsNull(fieldName))
            {
                return null;
            }
            return trim ? row[fieldName].ToString().Trim() : row[fieldName].ToString();
        }

        DateTime? GetDateTimeFieldValue(DataRow row, string fieldName)
        {
            // The cast needs the column to already hold a DateTime; a date stored as text would
            // throw.
            return row.IsNull(fieldName) ? null : (DateTime?)row[fieldName];
        }

        string GetStandardDatabaseFileName()
        {
            return Application.StartupPath + @"\" + "Sys" + @"\" + "Standard" + ".cdb";
        }
    }
}
