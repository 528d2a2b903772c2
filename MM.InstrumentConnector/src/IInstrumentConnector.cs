/*
 * Contract a host uses to drive a connector: registration info, state, resource setup from the
 * main app channel, start and close with log and progress callbacks, and config read and write.
 */
using Elledex.Convention.Services;
using Elledex.InstrumentConnector.Models;
using Elledex.Plugins.Core;

namespace Elledex.InstrumentConnector
{
    /// <summary>
    /// currentPos and length default to 1, so a state-only report reads as position 1 of 1.
    /// </summary>
    public delegate void InstrumentConnectorProgressEvent(InstrumentConnectorState state, int currentPos = 1, int length = 1);

    public interface IInstrumentConnector
    {
        InstrumentConnectorRegisterInfo GetRegisterInfo();
        InstrumentConnectorState GetState();
        void InitResources(IMainAppChannel mainAppChannel);
        InstrumentConnectorResult Start(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent);
        InstrumentConnectorResult Close(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent);
        InstrumentConnectorConfig ReadConfig();
        void WriteConfig(InstrumentConnectorConfig config);
    }
}
