/*
 * Contract for turning one raw instrument data item, passed as object, into a resolve result.
 */
using Elledex.InstrumentConnector.Models;

namespace Elledex.InstrumentConnector
{
    /// <summary>
    /// 数据解析器接口
    /// </summary>
    public interface IInstrumentDataResolver
    {
        InstrumentConnectorDataResolveResult Resolve(object instrumentDataItem);
    }
}
