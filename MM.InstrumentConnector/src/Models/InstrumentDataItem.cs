/*
 * A plain string key and value; the empty constructor leaves both null.
 */
namespace Elledex.InstrumentConnector.Models
{
    public class InstrumentDataItem
    {
        public InstrumentDataItem()
        {
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }
}
