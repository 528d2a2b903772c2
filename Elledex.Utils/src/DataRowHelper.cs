/*
 * Extension helpers that read typed values from a DataRow through one shared lookup, GetValue,
 * which turns a null row, an unknown column or DBNull into null. The typed readers then convert
 * whatever object the row holds. The writer fills a field only while it is DBNull or an empty
 * string.
 */
using System;
using System.Data;

namespace Elledex.Utils
{
    /// <summary>
    /// DataRow 取值与写值；字段不存在或为 DBNull 时返回 null。
    /// </summary>
    public static class DataRowHelper
    {
        private static object GetValue(DataRow row, string fieldName)
        {
            if (row == null || !row.Table.Columns.Contains(fieldName) || row.IsNull(fieldName))
            {
                return null;
            }

            return row[fieldName];
        }

        public static string GetStringValueFromDataRow(this DataRow row, string fieldName)
        {
            return GetValue(row, fieldName)?.ToString();
        }

        public static int? GetInt32ValueFromDataRow(this DataRow row, string fieldName)
        {
            var value = GetValue(row, fieldName);
            if (value == null)
            {
                return null;
            }

            // Text that is not an integer falls back to Convert.ToInt32. A double 2.5 rounds to
            // even and gives 2, while text such as "abc" throws FormatException.
            return int.TryParse(value.ToString(), out var result) ? result : (int?)Convert.ToInt32(value);
        }

        public static DateTime? GetDateTimeValueFromDataRow(this DataRow row, string fieldName)
        {
            var value = GetValue(row, fieldName);
            if (value == null)
            {
                return null;
            }

            // Values that are not DateTime go through Convert.ToDateTime, so strings are parsed
            // with the current culture and unparsable ones throw.
            return value is DateTime time ? time : Convert.ToDateTime(value);
        }

        /// <summary>
        /// 仅当字段为 DBNull 或空字符串时写入
        /// </summary>
        public static void WriteValueIfFieldIsNullOrEmpty(this DataRow row, string fieldName, object value)
        {
            if (row.IsNull(fieldName) || row[fieldName] as string == string.Empty)
            {
                row[fieldName] = value ?? DBNull.Value;
            }
        }
    }
}
