#region

using System.Collections.Generic;

#endregion

namespace Elledex.InstrumentQcDataConnector.Models;

/// <summary>
///     仪器数据连接器配置
/// </summary>
public class InstrumentQcDataConnectorConfig
{
    /// <summary>
    ///     配置数据项
    /// </summary>
    public IDictionary<string, string> Items { get; set; }
}
