/*
 * Keeps running date statistics for a data summary: the earliest and latest specimen dates with
 * their year, quarter and month, and counts per day, month and year. It also keeps counts per
 * susceptibility test method. The count dictionaries are created on first read, so their getters
 * never return null. IncDayCount cascades into IncYearMonthCount, which cascades into
 * IncYearCount, so one record enters all three tables in one call. GetTestMethods returns the
 * methods that have at least one count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elledex.Convention.Models
{
    public partial class WhoDataSummary
    {
        /// <summary>
        /// 数据最早时间
        /// </summary>
        public DateTime? SpecDateBegin { get; set; }

        /// <summary>
        /// 数据最晚时间
        /// </summary>
        public DateTime? SpecDateEnd { get; set; }

        /// <summary>
        /// 数据最早时间：年
        /// </summary>
        public int? SpecDateBeginYear
        {
            get { return SpecDateBegin?.Year; }
        }

        /// <summary>
        /// 数据最晚时间：年
        /// </summary>
        public int? SpecDateEndYear
        {
            get { return SpecDateEnd?.Year; }
        }

        public int? SpecDateBeginQuarter
        {
            get { return SpecDateBegin == null ? (int?)null : GetQuarter(SpecDateBegin.Value); }
        }

        public int? SpecDateEndQuarter
        {
            get { return SpecDateEnd == null ? (int?)null : GetQuarter(SpecDateEnd.Value); }
        }
        
        /// <summary>
        /// 数据最早时间：月
        /// </summary>
        public int? SpecDateBeginMonth
        {
            get { return SpecDateBegin?.Month; }
        }

        /// <summary>
        /// 数据最晚时间：月
        /// </summary>
        public int? SpecDateEndMonth
        {
            get { return SpecDateEnd?.Month; }
        }

        /// <summary>
        /// 日-份量统计
        /// </summary>
        public Dictionary<DateTime, int> DataDayDistribution
        {
            // Created on first read, and again after being set to null.
            get { return _DataDayDistribution ?? (_DataDayDistribution = new Dictionary<DateTime, int>()); }
            set { _DataDayDistribution = value; }
        }
        
        /// <summary>
        /// 月-份量统计
        /// </summary>
        public Dictionary<string, int> DataYearMonthDistribution
        {
            get { return _DataYearMonthDistribution ?? (_DataYearMonthDistribution = new Dictionary<string, int>()); }
            set { _DataYearMonthDistribution = value; }
        }

        /// <summary>
        /// ：年-份量统计
        /// </summary>
        public Dictionary<int, int> DataYearDistribution
        {
            get { return _DataYearDistribution ?? (_DataYearDistribution = new Dictionary<int, int>()); }
            set { _DataYearDistribution = value; }
        }

        /// <summary>
        /// 药敏试验方法(1:KB, 2:MIC, 4:Etest)
        /// </summary>
        [Display(Name = "药敏试验方法")]
        public Dictionary<long, int> TestMethods
        {
            get
            {
                if (_TestMethods == null)
                {
                    _TestMethods = new Dictionary<long, int>();
                    // The three method keys start at 0, so GetTestMethods returns none of them
                    // until a caller raises a count. A dictionary set from outside is used as
                    // given, without these keys.
                    _TestMethods.Add((long)ChinetIsolatDrugMethod.MethodKB, 0);
                    _TestMethods.Add((long)ChinetIsolatDrugMethod.MethodMIC, 0);
                    _TestMethods.Add((long)ChinetIsolatDrugMethod.MethodEtest, 0);
                }
                return _TestMethods;
            }
            set { _TestMethods = value; }
        }

        #region private
        private Dictionary<long, int> _TestMethods = null;

        /// <summary>
        /// 月-份量统计
        /// </summary>
        private Dictionary<string, int> _DataYearMonthDistribution = null;

        /// <summary>
        /// 年-份量统计
        /// </summary>
        private Dictionary<int, int> _DataYearDistribution = null;

        /// <summary>
        /// 日-份量统计
        /// </summary>
        private Dictionary<DateTime, int> _DataDayDistribution = null;
        #endregion

        /// <summary>
        /// Counts one record for its day, then its month, then its year. Call only this, not the
        /// lower methods as well, or the month and year counts rise twice. The day key is the date,
        /// without its time part.
        /// </summary>
        public int IncDayCount(DateTime aDate)
        {
            // Dropping the time part makes all records of one day share a key.
            aDate = aDate.Date;
            //当前日的份量
            if (!DataDayDistribution.ContainsKey(aDate))
            {
                DataDayDistribution.Add(aDate, 1);
            }
            else
            {
                DataDayDistribution[aDate]++;
            }

            IncYearMonthCount(aDate.Year, aDate.Month);

            // Returns the day's new total, for example 3 for the third record of that day.
            return DataDayDistribution[aDate];
        }

        /// <summary>
        /// Counts one month under a key made of a zero-padded four-digit year and a two-digit month
        /// joined by a hyphen, so the keys sort as text in time order. It then counts the year.
        /// Calling it directly counts a month and its year without touching the day table.
        /// </summary>
        public int IncYearMonthCount(int aYear, int aMonth)
        {
            //当月的份量
            var key = string.Format("{0:D4}-{1:D2}", aYear, aMonth);
            if (!DataYearMonthDistribution.ContainsKey(key))
            {
                DataYearMonthDistribution.Add(key, 1);
            }
            else
            {
                DataYearMonthDistribution[key]++;
            }

            IncYearCount(aYear);

            return DataYearMonthDistribution[key];
        }

        public int IncYearCount(int aYear)
        {
            //当年的份量
            if (!DataYearDistribution.ContainsKey(aYear))
            {
                DataYearDistribution.Add(aYear, 1);
                // Both branches return the count after the increment.
                return 1;
            }
            else
            {
                DataYearDistribution[aYear]++;
                return DataYearDistribution[aYear];
            }
        }

        public long[] GetTestMethods()
        {
            var result = new List<long>();
            foreach (var method in TestMethods)
            {
                // Skips methods whose count is 0 or less; the order follows the dictionary's
                // enumeration.
                if (method.Value <= 0)
                {
                    continue;
                }
                result.Add(method.Key);
            }

            return result.ToArray();
        }

        private static int GetQuarter(DateTime dateTime)
        {
            // Adds 1 unless the month is a multiple of 3: month 5 gives 1 plus 1, which is 2;
            // month 6 gives 2 plus 0, which is 2; month 12 gives 4.
            var Remainder = dateTime.Month % 3 > 0 ? 1 : 0;
            return (dateTime.Month / 3) + Remainder;
        }
    }
}
