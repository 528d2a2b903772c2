/*
 * Tallies test results for one indicator organism in a dictionary keyed by result code, and
 * derives a detection ratio from it. The dictionary is created lazily with keys 0, 1 and 2 at
 * zero. Ratio divides key 1 by the sum of keys 1 and 2, while Total also counts key 0 and any
 * other keys.
 */
using System.Collections.Generic;
using System.Linq;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 细菌检出率统计实体类
    /// </summary>
    public class SdrStatResult
    {
        /// <summary>
        /// 指示菌编号
        /// </summary>
        public int SdrId { get; set; }

        /// <summary>
        /// 细菌全称
        /// </summary>
        public string DisplayFullName { get; set; }

        /// <summary>
        /// 细菌简称
        /// </summary>
        public string DisplayShortName { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int DisplayOrder { get; set; }


        /// <summary>
        /// 指标结果
        /// Key:指标结果
        /// Value:指标结果总数
        /// </summary>
        public IDictionary<int, int> TestResultsTotal
        {
            get
            {
                if (_TestResultsTotal == null)
                {
                    // Seeding keys 0, 1 and 2 lets FilledTotal and Ratio index [1] and [2] without
                    // a lookup failure; a dictionary assigned through the setter that lacks those
                    // keys makes them throw KeyNotFoundException.
                    _TestResultsTotal = new Dictionary<int, int>();
                    _TestResultsTotal.Add(0, 0);
                    _TestResultsTotal.Add(1, 0);
                    _TestResultsTotal.Add(2, 0);
                }
                return _TestResultsTotal;
            }
            set
            {
                _TestResultsTotal = value;
            }
        }

        /// <summary>
        /// 检出率
        /// </summary>
        public double Ratio
        {
            get
            {
                // No filled results gives 0 rather than dividing by zero.
                if (FilledTotal == 0)
                {
                    return 0;
                }

                // Example: {0:4, 1:3, 2:9} gives FilledTotal 12, Ratio 0.25 and Total 16.
                return TestResultsTotal[1] * 1.0 / FilledTotal;
            }
        }

        /// <summary>
        /// 已填写数量
        /// </summary>
        public int FilledTotal => TestResultsTotal[1] + TestResultsTotal[2];

        /// <summary>
        /// 用于记录多少个记录被包含在实例中
        /// </summary>
        public int Total => TestResultsTotal.Sum(w => w.Value);

        /// <summary>
        /// Private auto-property serving as the backing store for TestResultsTotal's lazy getter.
        /// </summary>
        private IDictionary<int, int> _TestResultsTotal { get; set; }
    }
}
