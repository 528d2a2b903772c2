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

        /// <summary>
        /// 已关闭
        /// </summary>
        Closed = 6,

        /// <summary>
        /// 等待中
        /// </summary>
        Waitting = 7,

        /// <summary>
        /// 正在抓取数据
        /// </summary>
        Grabbing = 8,

        /// <summary>
        /// 空闲
        /// </summary>
        Idle = 9,

        /// <summary>
        /// 出错
        /// </summary>
        Error = 10,

        /// <summary>
        /// 正在读取数据
        /// </summary>
        Retrieving = 11,

        /// <summary>
        /// 已就绪（参数已准备）
        /// </summary>
        Prepared = 12,

        /// <summary>
        /// 已完成
        /// </summary>
        Done = 13,

        /// <summary>
        /// 就绪
        /// </summary>
        Ready = 14,

        /// <summary>
        /// 数据异常
        /// </summary>
        DataException = 15,

        /// <summary>
        /// 正在传输数据
        /// </summary>
        Transmitting = 16,
    }
}
