/*
 * Holds one indicator value for display and compares it with national or provincial reference
 * indicators. CompareWithStandardIndicator yields the signed difference, own value minus
 * reference. The GetCompare methods turn such a difference into a Chinese sentence or an arrow
 * symbol, and a null difference stays null through all of them.
 */
using System;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 比较model
    /// </summary>
    public class SdrrCompareModel
    {
        /// <summary>
        /// 指标code
        /// </summary>
        public string IndicatorCode { get; set; }

        /// <summary>
        /// 指标名称
        /// </summary>
        public string IndicatorName { get; set; }

        /// <summary>
        /// 指标值
        /// </summary>
        public double? IndicatorValue { get; set; }

        /// <summary>
        /// 指标值展示（带百分号）
        /// </summary>
        public string IndicatorValueStr
        {
            get
            {
                if (IndicatorValue == null)
                {
                    return null;
                }

                // No rounding or scaling: the default ToString of the value gets "%" appended, so
                // 12.5 becomes "12.5%"; the decimal separator follows the current culture.
                return IndicatorValue.Value.ToString() + "%";
            }
        }

        /// <summary>
        /// 指标备注
        /// </summary>
        public string IndicatorComment { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int DisplayOrder { get; set; }

        /// <summary>
        /// 国家级别数据
        /// </summary>
        public SdrrIndicatorModel NationIndicator { get; set; }

        /// <summary>
        /// 省级数据
        /// </summary>
        public SdrrIndicatorModel ProvinceIndicator { get; set; }

        /// <summary>
        /// 与比较指标的差异
        /// 
        /// 正数表示大于指标
        /// 负数表示小于指标
        /// </summary>
        /// <param name="value"></param>
        /// <param name="standardName"></param>
        /// <returns></returns>
        public string GetCompareString(double? value,string standardName)
        {
            // A missing difference, for example when either side had no value, produces no text.
            if (value == null)
            {
                return null;
            }
            // Only an exact 0 counts as level; any non-zero value goes to the higher or lower
            // branch.
            if (value == 0)
            {
                return "与" + standardName + "持平";
            }
            else if (value > 0)
            {
                // Formats to one decimal and then removes ".0", so 3.0 reads as "3" while 2.5
                // stays "2.5".
                return ("相较于" + standardName + "，高" + value.Value.ToString("0.0") + "个百分点").Replace(".0", "");
            }
            else
            {
                // Math.Abs makes the sentence state a positive magnitude after the word for lower,
                // so -1.5 reads as "低1.5个百分点".
                return ("相较于" + standardName + "，低" + (Math.Abs(value.Value).ToString("0.0")) + "个百分点").Replace(".0", "");
            }
        }

        /// <summary>
        /// 与比较指标的差异
        /// </summary>
        /// <param name="value"></param>
        /// <param name="standardName"></param>
        /// <param name="indicatorDataYear"></param>
        /// <returns></returns>
        public string GetCompareString(double? value, string standardName,long indicatorDataYear)
        {
            // Same rules as the two-argument overload; string.Format only inserts the year before
            // standardName.
            if (value == null)
            {
                return null;
            }
            if (value == 0)
            {
                return "与" + standardName + "持平";
            }
            else if (value > 0)

            {
                return string.Format("相较于{0}年{1}，高{2}个百分点", indicatorDataYear, standardName, value.Value.ToString("0.0")).Replace(".0", "");
            }
            else
            {
                return string.Format("相较于{0}年{1}，低{2}个百分点", indicatorDataYear, standardName, Math.Abs(value.Value).ToString("0.0")).Replace(".0", "");
            }
        }

        /// <summary>
        /// 与比较指标的差异
        /// 
        /// 正数表示大于指标
        /// 负数表示小于指标
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string GetCompareSymbol(double? value,string standardName)
        {
            if (value == null)
            {
                return null;
            }
            // Zero maps to "-", positive to "↑" and negative to "↓", matching the sign convention
            // of CompareWithStandardIndicator.
            if (value == 0)
            {
                return "-";
            }
            else if (value > 0)
            {
                return "↑";
            }
            else
            {
                return "↓";
            }
        }

        /// <summary>
        /// 与比较指标的差异
        /// 
        /// 正数表示大于指标
        /// 负数表示小于指标
        /// </summary>
        /// <param name="standard"></param>
        /// <returns></returns>
        public double? CompareWithStandardIndicator(SdrrIndicatorModel standard)
        {
            // Null when this value, the reference object or its value is missing, so callers get
            // no comparison instead of an exception.
            if (IndicatorValue == null || standard == null || standard.IndicatorValue == null)
            {
                return null;
            }
            // Example: 35.5 here against a reference of 30.0 gives 5.5, which the GetCompare
            // methods read as higher.
            return IndicatorValue - standard.IndicatorValue;
        }
    }
}
