/*
 * Identity of a connector, built by its BuildRegisterInfoInstance override; BuildCheckNum joins
 * Id, Code, Name, PublishDate and Version into a plus-delimited string.
 */
using System;

namespace Elledex.InstrumentConnector.Models
{
    public class InstrumentConnectorRegisterInfo
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string InstrumentName { get; set; }
        public string Version { get; set; }
        public DateTime PublishDate { get; set; }
        public string Provider { get; set; }
        public string CheckNum { get; set; }
    }
}
