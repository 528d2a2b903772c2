/*
 * Carries the settings for one export of the ward association configuration: a data source string,
 * a format string and a full file path, from which FileName derives the bare name.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 导出科室关联关系配置选项
    /// </summary>
    public class ExportWardConfigOption
    {
        /// <summary>
        /// 数据源
        /// </summary>
        public string DataSource { get; set; }

        /// <summary>
        /// 文件格式
        /// </summary>
        public string FileFormat { get; set; }

        /// <summary>
        /// 完整的文件名
        /// </summary>
        public string FullFileName { get; set; }

        /// <summary>
        /// 仅文件名
        /// </summary>
        public string FileName
        {
            get
            {
                // A null or empty FullFileName yields null without calling Path.GetFileName;
                // otherwise a path ending in "wards.json" gives "wards.json".
                if (!string.IsNullOrEmpty(this.FullFileName))
                {
                    return Path.GetFileName(this.FullFileName);
                }

                return null;
            }
        }
    }
}
