/*
 * Outcome code, message and untyped payload; the Success factory uses code 0.
 */
namespace Elledex.InstrumentConnector.Models
{
    public class InstrumentConnectorResult
    {
        public int Result { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }
    }
}
