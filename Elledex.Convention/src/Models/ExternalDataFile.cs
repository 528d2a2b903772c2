/*
 * Holds one data file's id, path and format, together with a raw DataTable and a
 * FileAnalyzeReport; it has no logic of its own.
 */
using System;
using System.Data;

namespace Elledex.Convention.Models
{
    public class ExternalDataFile
    {
        public Guid FileId { get; set; }
        public string FullFileName { get; set; }
        /// <summary>
        /// Null for a null or empty path; otherwise Path.GetFileName keeps only the last segment,
        /// so "/data/in/a.xls" gives "a.xls".
        /// </summary>
        public string FileName => string.IsNullOrEmpty(FullFileName) ? null : System.IO.Path.GetFileName(FullFileName);
        public DataFileFormat FileType { get; set; }
        public DataTable RawData { get; set; }
        public FileAnalyzeReport AnalyzeReport { get; set; }
    }
}
