/*
 * Carries everything one conversion produces: the source file name, the raw, Whonet and Cam data,
 * a per-dictionary error summary, and named dictionary map tables. The constructor builds the
 * summary table's three columns and an empty DictMaps, so callers can add rows and entries
 * immediately. RawDataTable, WhonetDataTable and CamDataSet remain null until a converter assigns
 * them.
 */
using System.Collections.Generic;
using System.Data;

namespace Elledex.LisDataResolver.Models
{
    /// <summary>
    /// LIS数据转换结果
    /// </summary>
    public class LisDataConvertResult
    {
        /// <summary>
        /// 构造实例
        /// </summary>
        public LisDataConvertResult()
        {
            SummaryDataTable = new DataTable();
            var dictCodeColumn = new DataColumn("DictCode", typeof(string)) { Caption = "字典代码" };
            SummaryDataTable.Columns.Add(dictCodeColumn);
            var dictNameColumn = new DataColumn("DictName", typeof(string)) { Caption = "字典名称" };
            SummaryDataTable.Columns.Add(dictNameColumn);
            // ErrorNum is typed int, so assigning a value that cannot convert to an integer throws
            // when the row value is set.
            var errorNumColumn = new DataColumn("ErrorNum", typeof(int)) { Caption = "错误数" };
            SummaryDataTable.Columns.Add(errorNumColumn);

            // This uses the default string comparer, so keys are case-sensitive, and Add with an
            // existing key throws.
            DictMaps = new Dictionary<string, DataTable>();
        }

        /// <summary>
        /// 获得字典项数据表实例
        /// </summary>
        public static DataTable GetDictMapItemInstance()
        {
            // Each call returns a new table. Every dictionary stored in DictMaps can then own its
            // own rows, each pairing a LIS value with a standard value.
            var dictMapTable = new DataTable();
            var lisColumn = new DataColumn("Lis", typeof(string)) { Caption = "LIS数据" };
            dictMapTable.Columns.Add(lisColumn);
            var stardColumn = new DataColumn("Standard", typeof(string)) { Caption = "标准数据" };
            dictMapTable.Columns.Add(stardColumn);
            return dictMapTable;
        }

        /// <summary>
        /// 获取或设置Lis文件名
        /// </summary>
        public string LisFileName { get; set; }

        /// <summary>
        /// 获得或设置摘要数据表
        /// </summary>
        public DataTable SummaryDataTable { get; set; }

        /// <summary>
        /// 获得或设置原始数据表
        /// </summary>
        public DataTable RawDataTable { get; set; }

        /// <summary>
        /// 获得或设置Whonet数据表
        /// </summary>
        public DataTable WhonetDataTable { get; set; }

        /// <summary>
        /// 获得或设置Cam数据集
        /// </summary>
        public DataSet CamDataSet { get; set; }

        /// <summary>
        /// 获得或设置字典映射表
        /// </summary>
        public IDictionary<string, DataTable> DictMaps { get; set; }
    }
}
