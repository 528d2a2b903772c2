/*
 * Loads the lookup tables of a SQLite standard database into in-memory dictionaries keyed by a
 * code or by a wrong value: drugs, organisms, specimens, fields, detection methods and value
 * corrections. Each getter runs one or more SELECT queries through SqliteHelper.GetData on a
 * connection the caller passes in, walks the returned DataTable row by row and maps each row to a
 * model object. A caller can open the connection once with OpenStandardDatabase and hand it to
 * every getter, since the getters keep no state of their own. Most getters keep the first row for
 * a repeated key, while the two correction-value getters add without checking and so throw on a
 * repeat. Nullable columns go through small private helpers that turn database NULL into a C#
 * null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Elledex.LisDataTransfer.Modes;
using Elledex.Sqlite;
using Application = System.Windows.Forms.Application;


namespace Elledex.LisDataTransfer
{
    public class LisDataValidatorDictProvider
    {
        /// <summary>
        /// The path comes from GetStandardDatabaseFileName, so the database file must sit in the
        /// Sys folder beside the running executable.
        /// </summary>
        public SQLiteConnection OpenStandardDatabase()
        {
            return @SqliteHelper.Open(GetStandardDatabaseFileName());
        }

        public IDictionary<string, AntibioticModel> GetAntibioticDict(SQLiteConnection dbConnection)
        {
            // ID, NAME and DISABLED are read with Field<T>, so a NULL ID or DISABLED throws
            // because Int64 cannot hold null, while the METHOD_ columns go through
            // GetStringFieldValue and may be NULL.
            DataTable dt = SqliteHelper.GetData($"SELECT * FROM T_DICT_DRUGS", dbConnection);
            Dictionary<string, AntibioticModel> results = new Dictionary<string, AntibioticModel>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dtRow = dt.Rows[i];
                // Field<string> yields null for a NULL CODE, and ContainsKey(null) then throws
                // ArgumentNullException, so every row needs a code.
                string key = dtRow.Field<string>("CODE");

                // For a repeated code the first row in query order wins and later rows are
                // dropped, e.g. two rows with CODE X keep only the first row's names and methods.
                if (!results.ContainsKey(key))
                {
                    // DISABLED equal to 1 marks the drug disabled; 0 or any other number leaves it
                    // enabled.
                    results.Add(key, new AntibioticModel()
                    {
                        Id = dtRow.Field<Int64>("ID"),
                        Code = key,
                        Name = dtRow.Field<string>("NAME"),
                        LocalName = dtRow.Field<string>("LOCAL_NAME"),
                        DisplayName = dtRow.Field<string>("DISPLAY_NAME"),
                        Method_Disk = GetStringFieldValue(dtRow, "METHOD_DISK"),
                        Method_Mic = GetStringFieldValue(dtRow, "METHOD_MIC"),
                        Method_Etest = GetStringFieldValue(dtRow, "METHOD_ETEST"),
                        Method_R01 = GetStringFieldValue(dtRow, "METHOD_R01"),
                        Method_R02 = GetStringFieldValue(dtRow, "METHOD_R02"),
                        Method_R03 = GetStringFieldValue(dtRow, "METHOD_R03"),
                        Method_R04 = GetStringFieldValue(dtRow, "METHOD_R04"),
                        Method_R05 = GetStringFieldValue(dtRow, "METHOD_R05"),
                        Diabled = dtRow.Field<Int64>("DISABLED") == 1
                    });
                }
            }

            return results;
        }

        public IDictionary<string, OrganismModel> GetOrganismDict(SQLiteConnection dbConnection)
        {
            // The WHERE clause keeps only rows whose DISABLED is the text '0', so the Diabled flag
            // computed below comes out false for each returned organism.
            DataTable dt = SqliteHelper.GetData($"SELECT * FROM V_DICT_ORGANISM WHERE DISABLED = '0'", dbConnection);
            Dictionary<string, OrganismModel> results = new Dictionary<string, OrganismModel>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dtRow = dt.Rows[i];
                // Keys are case-sensitive under the default string comparer, so codes differing
                // only in letter case become separate entries.
                string key = dtRow.Field<string>("CODE");

                if (!results.ContainsKey(key))
                {
                    results.Add(key, new OrganismModel()
                    {
                        Id = dtRow.Field<Int64>("ID"),
                        Code = key,
                        Name = dtRow.Field<string>("NAME"),
                        LocalName = dtRow.Field<string>("LOCAL_NAME"),
                        DisplayName = dtRow.Field<string>("DISPLAY_NAME"),
                        OrgType = dtRow.Field<string>("ORG_TYPE"),
                        Diabled = dtRow.Field<string>("DISABLED") == "1"
                    });
                }
            }

            return results;
        }

        public IDictionary<string, SpecimenModel> GetSpecimenDict(SQLiteConnection dbConnection)
        {
            DataTable dt = SqliteHelper.GetData($"SELECT * FROM V_DICT_SPEC", dbConnection);
            Dictionary<string, SpecimenModel> results = new Dictionary<string, SpecimenModel>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dtRow = dt.Rows[i];
                string key = dtRow.Field<string>("CODE");

                if (!results.ContainsKey(key))
                {
                    // The CLASS_ columns are read through the nullable helpers, so a specimen
                    // without class data gets null class properties instead of an exception.
                    results.Add(key, new SpecimenModel()
                    {
                        Id = dtRow.Field<Int64>("ID"),
                        Code = key,
                        Name = dtRow.Field<string>("NAME"),
                        LocalName = dtRow.Field<string>("LOCAL_NAME"),
                        DisplayName = dtRow.Field<string>("DISPLAY_NAME"),
                        ClassId = GetInt64FieldValue(dtRow, "CLASS_ID"),
                        ClassCode = GetStringFieldValue(dtRow, "CLASS_CODE"),
                        ClassName = GetStringFieldValue(dtRow, "CLASS_NAME"),
                        ClassDisplayName = GetStringFieldValue(dtRow, "CLASS_DISPLAY_NAME"),
                        Diabled = dtRow.Field<Int64>("DISABLED") == 1
                    });
                }
            }

            return results;
        }

        public IDictionary<string, FieldModel> GetFieldDict(SQLiteConnection dbConnection)
        {
            // Only the highest GUIDELINE_ID is used, e.g. rows with ids 1, 2 and 3 load the fields
            // of guideline 3. On an empty table MAX returns NULL, which Convert.ToInt64 cannot
            // turn into a number, so the call throws.
            long GUIDELINE_ID = Convert.ToInt64(SqliteHelper.GetData($"SELECT MAX(GUIDELINE_ID) AS MAX_VALUE FROM T_DICT_ANTI_FIELDS", dbConnection).Rows[0][0]);
            // The id is a long, so interpolating it straight into the SQL text needs no quoting.
            DataTable dt = SqliteHelper.GetData($"SELECT * FROM T_DICT_ANTI_FIELDS WHERE GUIDELINE_ID = {GUIDELINE_ID}", dbConnection);
            Dictionary<string, FieldModel> results = new Dictionary<string, FieldModel>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dtRow = dt.Rows[i];
                string key = dtRow.Field<string>("FIELD_CODE");

                if (!results.ContainsKey(key))
                {
                    results.Add(key, new FieldModel()
                    {
                        Id = dtRow.Field<Int64>("ID"),
                        FieldCode = key,
                        FieldName = dtRow.Field<string>("FIELD_NAME"),
                        FieldLocalName = dtRow.Field<string>("FIELD_LOCAL_NAME"),
                        FieldType = dtRow.Field<string>("FIELD_TYPE"),
                        Diabled = dtRow.Field<Int64>("DISABLED_STATUS") == 1
                    });
                }
            }

            // 检验方法也归于字段
            dt = SqliteHelper.GetData($"SELECT * FROM T_DICT_DETECT", dbConnection);

            // Detection methods are merged after the guideline fields, so a detection CODE equal
            // to a FIELD_CODE already present is skipped and the guideline field wins.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dtRow = dt.Rows[i];
                string key = dtRow.Field<string>("CODE");

                if (!results.ContainsKey(key))
                {
                    // Detection entries leave Id unset and are always enabled, with the fixed type
                    // DETECT telling them apart from guideline fields.
                    results.Add(key, new FieldModel()
                    {
                        FieldCode = key,
                        FieldName = dtRow.Field<string>("NAME"),
                        FieldLocalName = dtRow.Field<string>("LOCAL_NAME"),
                        FieldType = "DETECT",
                        Diabled = false
                    });
                }
            }

            return results;
        }

        /// <summary>
        /// Builds the detection-method entries alone, mapped exactly as the second half of
        /// GetFieldDict.
        /// </summary>
        public IDictionary<string, FieldModel> GetDetectFieldDict(SQLiteConnection dbConnection)
        {
            DataTable dt = SqliteHelper.GetData($"SELECT MAX(GUIDELINE_ID) AS MAX_VALUE FROM T_DICT_ANTI_FIELDS", dbConnection);
            dt = SqliteHelper.GetData($"SELECT * FROM T_DICT_DETECT", dbConnection);
            Dictionary<string, FieldModel> results = new Dictionary<string, FieldModel>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dtRow = dt.Rows[i];
                string key = dtRow.Field<string>("CODE");

                if (!results.ContainsKey(key))
                {
                    results.Add(key, new FieldModel()
                    {
                        FieldCode = key,
                        FieldName = dtRow.Field<string>("NAME"),
                        FieldLocalName = dtRow.Field<string>("LOCAL_NAME"),
                        FieldType = "DETECT",
                        Diabled = false
                    });
                }
            }

            return results;
        }

        public IDictionary<string, CorrectFieldNameModel> GetCorrectFieldNameDict(SQLiteConnection dbConnection)
        {
            DataTable dt = SqliteHelper.GetData($"SELECT * FROM T_DICT_CORRECT_FIELD", dbConnection);
            Dictionary<string, CorrectFieldNameModel> results = new Dictionary<string, CorrectFieldNameModel>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dtRow = dt.Rows[i];
                // The key is the misspelled name so a lookup by the incoming name finds its
                // standard form; a repeated wrong name keeps the first row.
                string key = dtRow.Field<string>("WRONG_FIELDNAME");

                if (!results.ContainsKey(key))
                {
                    results.Add(key, new CorrectFieldNameModel()
                    {
                        Id = dtRow.Field<Int64>("ID"),
                        WrongFieldName = key,
                        StandardFieldName = dtRow.Field<string>("STANDARD_FIELDNAME"),
                        Category = dtRow.Field<string>("CATEGORY")
                    });
                }
            }

            return results;
        }

        public IDictionary<string, CorrectFieldValueModel> GetCorrectFieldValueDict(SQLiteConnection dbConnection)
        {
            DataTable dt = SqliteHelper.GetData($"SELECT * FROM T_DICT_CORRECT_FIELDVALUE", dbConnection);
            Dictionary<string, CorrectFieldValueModel> results = new Dictionary<string, CorrectFieldValueModel>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dtRow = dt.Rows[i];
                // The key joins field name and wrong value with an underscore, e.g. FIELD_NAME
                // GENDER and ERROR_VALUE F give GENDER_F, and FIELD_NAME A_B with ERROR_VALUE C
                // gives the same key A_B_C as A with B_C.
                string key = $"{dtRow["FIELD_NAME"]}_{dtRow["ERROR_VALUE"]}";
                
                // Dictionary.Add throws ArgumentException when the same key appears twice, so the
                // table must hold each field and wrong-value pair only once.
                results.Add(key, new CorrectFieldValueModel()
                {
                    Id = dtRow.Field<Int64>("ID"),
                    FieldName = dtRow.Field<string>("FIELD_NAME"),
                    ErrorValue = dtRow.Field<string>("ERROR_VALUE"),
                    CorrectValue = dtRow.Field<string>("CORRECT_VALUE")
                });
            }

            return results;
        }

        /// <summary>
        /// 根据字段名获取数值映射
        /// </summary>
        public IDictionary<string, CorrectFieldValueModel> GetFieldValueDictByFieldName(string fieldName, SQLiteConnection dbConnection)
        {
            // Single quotes in the name are doubled before it goes into the SQL literal, e.g.
            // O'Neil becomes 'O''Neil'.
            DataTable dt = SqliteHelper.GetData($"SELECT * FROM T_DICT_CORRECT_FIELDVALUE WHERE FIELD_NAME='{fieldName?.Replace("'", "''")}'", dbConnection);
            Dictionary<string, CorrectFieldValueModel> results = new Dictionary<string, CorrectFieldValueModel>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dtRow = dt.Rows[i];
                // The key is the wrong value alone, since every row here already shares the
                // requested field name.
                string key = $"{dtRow["ERROR_VALUE"]}";
                // A repeated ERROR_VALUE for the field makes Add throw ArgumentException.
                results.Add(key, new CorrectFieldValueModel()
                {
                    Id = dtRow.Field<Int64>("ID"),
                    FieldName = dtRow.Field<string>("FIELD_NAME"),
                    ErrorValue = dtRow.Field<string>("ERROR_VALUE"),
                    CorrectValue = dtRow.Field<string>("CORRECT_VALUE")
                });
            }

            return results;
        }

        /// <summary>
        /// Returns null for a database NULL; a stored number outside the Int32 range makes
        /// Convert.ToInt32 throw OverflowException.
        /// </summary>
        private int? GetInt32FieldValue(DataRow row, string fieldName)
        {
            if (!row.IsNull(fieldName))
            {
                return Convert.ToInt32(row[fieldName]);
            }

            return null;
        }

        /// <summary>
        /// Returns null for a database NULL, otherwise the value converted with Convert.ToInt64, so
        /// numeric text also converts.
        /// </summary>
        private Int64? GetInt64FieldValue(DataRow row, string fieldName)
        {
            if (!row.IsNull(fieldName))
            {
                return Convert.ToInt64(row[fieldName]);
            }

            return null;
        }

        /// <summary>
        /// Returns null rather than an empty string for a database NULL; with trim set, leading and
        /// trailing white space is cut from the text form of the value.
        /// </summary>
        private string GetStringFieldValue(DataRow row, string fieldName, bool trim = false)
        {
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
        /// The plain cast needs the column to hold a DateTime; text or a number throws
        /// InvalidCastException.
        /// </summary>
        private DateTime? GetDateTimeFieldValue(DataRow row, string fieldName)
        {
            if (!row.IsNull(fieldName))
            {
                return (DateTime)row[fieldName];
            }

            return null;
        }

        /// <summary>
        /// Application.StartupPath is the folder of the running executable, so the result is that
        /// folder followed by Sys\Standard.cdb.
        /// </summary>
        private String GetStandardDatabaseFileName()
        {
            return Application.StartupPath + "\\Sys\\Standard.cdb";
        }
    }
}
