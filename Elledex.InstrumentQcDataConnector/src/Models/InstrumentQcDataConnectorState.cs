#region

#endregion

namespace Elledex.InstrumentQcDataConnector.Models;

/// <summary>
///     仪器数据连接器状态
/// </summary>
public enum InstrumentQcDataConnectorState
{
    /// <summary>
    ///     无，初始化状态
    /// </summary>
    None,

    /// <summary>
    ///     已连接
    /// </summary>
    Connected,

    /// <summary>
    ///     正在连接
    /// </summary>
    Connecting,

    /// <summary>
    ///     正在获取数据文件
    /// </summary>
    Fetching,

    /// <summary>
    ///     正在解析数据文件
    /// </summary>
    Resolving,

    /// <summary>
    ///     已断开连接
    /// </summary>
    Disconnected
}
