/*
 * Pairs a drug title with its export rows. It only carries data and computes nothing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;


namespace Elledex.Convention.Models.QuickAnalyze
{
    public class DrrExportDataModel
    {
        /// <summary>
        /// 药敏名称
        /// </summary>        
        public string Title { get; set; }
        /// <summary>
        /// 导出数据集合
        /// </summary>        
        public IEnumerable<DrrItemExportDataModel> Items { get; set; }
    }
}
