namespace Elledex.Convention.Models
{
    /// <summary>
    /// 上海市细菌耐药监测系统涉及的参考标准和参考耐药性均值。
    /// </summary>
    public class ShangHaiSdrrStandard
    {
        /// <summary>
        /// 年份
        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 参考均值
        /// </summary>
        public double Average { get; set; }

        /// <summary>
        /// 权重
        /// </summary>
        public double Weight { get; set; }

        /// <summary>
        /// 通过完整总分获取此项完整得分。
        /// </summary>
        /// <param name="totalFullScore"></param>
        /// <returns></returns>
        public double GetFullScore(double totalFullScore)
        {
            // Weight is a fraction of the total, e.g. 100 * 0.09 = 9. A weight of zero makes the
            // item score nothing.
            return totalFullScore * Weight;
        }
    }
}
