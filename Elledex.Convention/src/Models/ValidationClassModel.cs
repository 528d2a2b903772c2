/*
 * Describes one validation class and turns its error count into a penalty capped at MaxPower.
 */
using System;

namespace Elledex.Convention.Models
{
    public class ValidationClassModel
    {
        public long Id { get; set; }

        public string ClassType { get; set; }

        public string DisplayName { get; set; }

        public long DisplayOrder { get; set; }

        public string Style { get; set; }

        /// <summary>
        /// 0: 百分比
        /// 1: 数字求和
        /// </summary>
        public int PointsWay { get; set; }

        public double MinPower { get; set; }

        public double MaxPower { get; set; }

        public int ErrorItemCount { get; set; }

        public long AllItemCount { get; set; }

        public double PenaltyPoint
        {
            get
            {
                if (ErrorItemCount == 0)
                {
                    return 0;
                }

                // PointsWay 1 charges MinPower per error: 0.5 each with 4 errors and MaxPower 3
                // gives 2. Any other value scales by the error share: 5 errors of 20 with MaxPower
                // 10 give 2.5. No errors, or no items on the share path, give 0.
                if (PointsWay == 1)
                {
                    return Math.Min(MaxPower, MinPower * ErrorItemCount);
                }
                else
                {
                    if (AllItemCount == 0)
                    {
                        return 0;
                    }
                    else
                        return Math.Min(MaxPower, ((ErrorItemCount * 1.0) / AllItemCount) * MaxPower);
                }
            }
        }
    }
}
