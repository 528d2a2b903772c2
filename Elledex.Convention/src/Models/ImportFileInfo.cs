/*
 * Pairs a file path with its DataFileFormat and a boolean status flag; no logic.
 */
namespace Elledex.Convention.Models
{
    public class ImportFileInfo
    {
        /// <summary>
        /// 文件全名
        /// </summary>
        public string FullFileName { get; set; }

        /// <summary>
        /// 格式
        /// </summary>
        public DataFileFormat Format { get; set; }

        public bool status { get; set; }

    }
}
