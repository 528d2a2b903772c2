namespace Elledex.Convention.Models
{
    /// <summary>
    /// 时间历程，用于测试的性能数据汇总。
    /// </summary>
    public class TimeLineItem
    {
        #region Properties
        /// <summary>
        /// 本次动作本次名称，例如”数据验证“
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// 本次说明
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 本次耗时，单位为：毫秒
        /// </summary>
        public int ElapsedTime { get; set; }

        /// <summary>
        /// 本次耗时，单位为：秒
        /// </summary>
        public double ElapsedTimeSecond { get { return System.Math.Round(ElapsedTime * 1.0 / 1000, 2); } }
        #endregion
    }
}
