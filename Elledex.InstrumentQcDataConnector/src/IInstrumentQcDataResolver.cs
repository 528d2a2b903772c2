#region

using Elledex.InstrumentQcDataConnector.Models;

#endregion

namespace Elledex.InstrumentQcDataConnector;

/// <summary>
///     仪器数据解析器接口 - 用于仪器对接器中解析第三方仪器原始数据的服务
/// </summary>
public interface IInstrumentQcDataResolver
{
    /// <summary>
    ///     解析仪器数据文件
    /// </summary>
    /// <param name="instrumentDataItem"></param>
    /// <returns></returns>
    InstrumentQcDataConnectorResolveResult Resolve(dynamic instrumentDataItem);
}
