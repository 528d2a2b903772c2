namespace Elledex.InstrumentConnector.Models
{
    /// <summary>
    /// This is the connection lifecycle. InstrumentConnectorStatus is a separate enum, and its
    /// numbers do not line up with these.
    /// </summary>
    public enum InstrumentConnectorState
    {
        None = 0,

        /// <summary>
        /// 已连接
        /// </summary>
        Connected = 1,

        /// <summary>
        /// 正在连接
        /// </summary>
        Connecting = 2,

        /// <summary>
        /// 正常获取数据
        /// </summary>
        Fetching = 3,

        /// <summary>
        /// 正在解析数据
        /// </summary>
        Resolving = 4,

        /// <summary>
        /// 已经断开
        /// </summary>
        Disconnected = 5,
    }
}
