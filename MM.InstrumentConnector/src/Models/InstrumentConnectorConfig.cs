/*
 * Holds settings as string pairs; Items is null until assigned.
 */
using System.Collections.Generic;

namespace Elledex.InstrumentConnector.Models
{
    public class InstrumentConnectorConfig
    {
        public IDictionary<string, string> Items { get; set; }
    }
}
