using System;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 打分项model
    /// </summary>
    public class ScoreItemModel
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int No { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 满分
        /// </summary>
        public double FullScore { get; set; }
        /// <summary>
        /// 得分
        /// </summary>
        public double Score { get; set; }

        /// <summary>
        /// 展示得分
        /// </summary>
        public double DisplayScore
        {
            get
            {
                // Two decimal places for display only; Score itself keeps full precision.
                return Math.Round(Score, 2);
            }
        }

        /// <summary>
        /// 扣分情况
        /// </summary>
        public double DeductScore
        {
            get
            {
                // May be negative if Score exceeds FullScore; nothing here clamps it.
                return FullScore - Score;
            }
        }

        /// <summary>
        /// 展示扣分情况
        /// </summary>
        public double DisplayDeductScore
        {
            get
            {
                return Math.Round(DeductScore,2);
            }
        }
    }
}
