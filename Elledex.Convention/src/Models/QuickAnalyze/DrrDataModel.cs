/*
 * Defines the JSON shape of a drug-resistance distribution chart and a per-organism statistic
 * model whose items are sorted on read. DrrChartDataModel starts with four empty, colored series
 * for callers to fill. DrrDataModel keeps its items in a keyed dictionary hidden from JSON and
 * exposes them through ItemList, ordered by OrderByType. DrComputeOptions only carries three
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Data;

namespace Elledex.Convention.Models.QuickAnalyze
{
    /// <summary>
    /// 抗药分布图表数据
    /// </summary>
    [JsonObject]
    public class DrrChartDataModel
    {
        /// <summary>
        /// 种类
        /// </summary>
        [JsonProperty(PropertyName = "categories")]
        public IList<string> Categories { get; set; }
        /// <summary>
        /// 系列
        /// </summary>
        [JsonProperty(PropertyName = "series")]
        public IList<DrrChartSeriesDataModel> Series { get; set; }

        /// <summary>
        /// Creates the four series in a fixed order (unknown, susceptible, intermediate,
        /// resistant), each with an empty Data list and a fixed hex color, so a serialized chart
        /// always contains all four, even with no values.
        /// </summary>
        public DrrChartDataModel()
        {
            Categories = new List<string>();
            Series = new List<DrrChartSeriesDataModel>();
            Series.Add(new DrrChartSeriesDataModel
            {
                Name = "未知",
                Data = new List<double>(),
                Color = "#AAAAAA"
            });
            Series.Add(new DrrChartSeriesDataModel
            {
                Name = "敏感",
                Data = new List<double>(),
                Color = "#33EE33" // 绿色
            });
            Series.Add(new DrrChartSeriesDataModel 
            { 
                Name = "中介",
                Data = new List<double>(),
                Color = "#FFBB00"//橙色
            });
            Series.Add(new DrrChartSeriesDataModel
            {
                Name = "耐药",
                Data = new List<double>(),
                Color = "#DD0000"
            });
        }
    }
    /// <summary>
    /// 抗药图表系列数据
    /// </summary>
    [JsonObject]
    public class DrrChartSeriesDataModel
    {
        /// <summary>
        /// 图表系列编码
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// 图表系列数据
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public IList<double> Data { get; set; }
        /// <summary>
        /// 图表系列颜色
        /// </summary>
        [JsonProperty(PropertyName = "color")]
        public string Color { get; set; }
    }

    /// <summary>
    /// 药敏统计选项
    /// </summary>
    public class DrComputeOptions
    {
        /// <summary>
        /// 是否分组
        /// </summary>
        public bool IsGroup { get; set; }
        /// <summary>
        /// 是否含特殊细菌
        /// </summary>
        public bool HasSpecialOrganism { get; set; }
        /// <summary>
        /// 是否含特殊标本
        /// </summary>
        public bool HasSpecialSpecimen { get; set; }
    }

    /// <summary>
    /// 药敏统计数据模型
    /// </summary>
    public class DrrDataModel
    {

        /// <summary>
        /// 细菌编码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 细菌中文名
        /// </summary>
        public string CnName { get; set; }
        /// <summary>
        /// 细菌英文名
        /// </summary>
        public string EnName { get; set; }
        /// <summary>
        /// 排序显示值
        /// </summary>
        public int DisplayOrder { get; set; }
        /// <summary>
        /// 排序类型
        /// </summary>
        public string OrderByType { get; set; }
        /// <summary>
        /// 菌检出数据字典
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, DrrItemDataModel> Items { get; set; } = new Dictionary<string, DrrItemDataModel>();
        /// <summary>
        /// 菌检出子项集合
        /// </summary>
        public IEnumerable<DrrItemDataModel> ItemList
        {
            // Calls GetItemList again on every read. Because Items carries JsonIgnore, this sorted
            // view is what Newtonsoft writes for the item values.
            get
            {
                return GetItemList();
            }
        }

        /// <summary>
        /// Returns a deferred LINQ query over the dictionary's values, so sorting happens on
        /// enumeration and reflects the dictionary's contents at that moment.
        /// </summary>
        IEnumerable<DrrItemDataModel> GetItemList()
        {
            // A null, empty or whitespace OrderByType skips the switch and uses the default order.
            if (!string.IsNullOrWhiteSpace(OrderByType))
            {
                // ToUpper makes the match case-insensitive, so "sd" acts like "SD". Any other
                // value falls through to the default.
                switch (OrderByType.ToUpper())
                {
                    case "SA":
                        // Each OrderBy re-sorts the whole sequence with a stable sort, so the last
                        // key, RRatio, is primary and earlier keys only break ties in reverse
                        // order: equal RRatio falls back to IRatio, then SRatio, and so on down to
                        // Code.
                        return Items.Select(w => w.Value).OrderBy(o => o.Code).OrderBy(o => o.Name).OrderBy(o => o.FilledTotal).OrderBy(o => o.STotal).OrderBy(o => o.ITotal).OrderBy(o => o.RTotal).OrderBy(o => o.SRatio).OrderBy(o => o.IRatio).OrderBy(o => o.RRatio);
                    case "SD":
                        // Same chain with every key descending: highest RRatio first, with ties
                        // settled by descending IRatio, SRatio and the rest.
                        return Items.Select(w => w.Value).OrderByDescending(o => o.Code).OrderByDescending(o => o.Name).OrderByDescending(o => o.FilledTotal).OrderByDescending(o => o.STotal).OrderByDescending(o => o.ITotal).OrderByDescending(o => o.RTotal).OrderByDescending(o => o.SRatio).OrderByDescending(o => o.IRatio).OrderByDescending(o => o.RRatio);
                    case "RD":
                        // Only the primary key is descending: highest RRatio first, while ties
                        // still use ascending IRatio, SRatio and the rest.
                        return Items.Select(w => w.Value).OrderBy(o => o.Code).OrderBy(o => o.Name).OrderBy(o => o.FilledTotal).OrderBy(o => o.STotal).OrderBy(o => o.ITotal).OrderBy(o => o.RTotal).OrderBy(o => o.SRatio).OrderBy(o => o.IRatio).OrderByDescending(o => o.RRatio);
                }
            }
            // Default order, identical to the SA chain, so it ascends by RRatio first.
            return Items.Select(w => w.Value).OrderBy(o => o.Code).OrderBy(o => o.Name).OrderBy(o => o.FilledTotal).OrderBy(o => o.STotal).OrderBy(o => o.ITotal).OrderBy(o => o.RTotal).OrderBy(o => o.SRatio).OrderBy(o => o.IRatio).OrderBy(o => o.RRatio);
        }
    }
}
