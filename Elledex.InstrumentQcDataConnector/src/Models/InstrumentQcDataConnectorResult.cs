namespace Elledex.InstrumentQcDataConnector.Models;

/// <summary>
///     仪器数据连接器结果
/// </summary>
public class InstrumentQcDataConnectorResult
{
    /// <summary>
    ///     枚举：0成功；1失败；2断开连接；5等等
    /// </summary>
    public int Result { get; set; }

    /// <summary>
    ///     提示消息
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    ///     返回数据
    /// </summary>
    public object Data { get; set; }
}
