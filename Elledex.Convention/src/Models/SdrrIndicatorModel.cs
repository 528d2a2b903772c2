using System;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 指标管理模型
    /// </summary>
    public class SdrrIndicatorModel
    {
        /// <summary>
        /// One stored indicator value for a given year and quarter.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 大类编号ITBIZ0000
        /// </summary>
        public string CategoryCode { get; set; }
        /// <summary>
        /// 年份
        /// </summary>
        public long Year { get; set; }
        /// <summary>
        /// 季度
        /// </summary>
        public long Quarter { get; set; }
        /// <summary>
        /// 项目编号
        /// </summary>
        public string ItemCode { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 项目全称
        /// </summary>
        public string ItemFullName { get; set; }
        /// <summary>
        /// 项目说明
        /// </summary>
        public string ItemComment { get; set; }
        /// <summary>
        /// 实例编号
        /// </summary>
        public string IndicatorCode { get; set; }
        /// <summary>
        /// 实例名称
        /// </summary>
        public string IndicatorName { get; set; }
        /// <summary>
        /// 实例值
        /// </summary>
        public double? IndicatorValue { get; set; }

        /// <summary>
        /// 指标值展示（带百分号）
        /// </summary>
        public string IndicatorValueStr { 
            get { 
                if(IndicatorValue == null){
                    return null;
                }
                
                // The value is stored as a percentage number; only the sign is appended.
                return IndicatorValue.Value.ToString() + "%";
            }
        }

        /// <summary>
        /// 实例说明（附加在指标项目原始说明之后）
        /// </summary>
        public string IndicatorComment { get; set; }
        /// <summary>
        /// 显示顺序
        /// </summary>
        public long DisplayOrder { get; set; }
        /// <summary>
        /// Both timestamps are nullable and stay null when the source gives no time.
        /// </summary>
        public DateTime? CreateTime { get; set; }
        public DateTime? UpdateTime { get; set; }
    }
}
