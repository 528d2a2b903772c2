using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Data;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 导出数据文件选项
    /// </summary>
    public class ExportDataFileOption
    {
        /// <summary>
        /// 数据源
        /// </summary>
        public DataTable DataSource { get; set; }

        /// <summary>
        /// 文件格式
        /// </summary>
        public ExportDataFileFormat FileFormat { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }
    }
}
