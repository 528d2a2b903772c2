#region

using Elledex.InstrumentQcDataConnector.Models;

#endregion

namespace Elledex.InstrumentQcDataConnector;

/// <summary>
///     连接器进度委托
/// </summary>
public delegate void InstrumentConnectorProgressEvent(InstrumentQcDataConnectorState state, int currentPos = 1,
    int length = 1);
