namespace Elledex.InstrumentConnector.Models
{
    /// <summary>
    /// The numbering differs from InstrumentConnectorState, so do not cast between the two.
    /// </summary>
    public enum InstrumentConnectorStatus
    {
        None = 0,

        /// <summary>
        /// 已连接
        /// </summary>
        Connected = 1,

        /// <summary>
        /// 数据采集器正在获取数据
        /// </summary>
        Running = 2,

        /// <summary>
        /// 数据采集器沉睡中
        /// </summary>
        Sleeping = 3,

        /// <summary>
        /// 数据采集器关闭状态
        /// </summary>
        Closed = 4,
    }
}
