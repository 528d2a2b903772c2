/*
 * One mapping row pairing an instrument's specimen code and its EnName and CnName with a Cams code
 * and names, plus who created it and when.
 */
using System;

namespace Elledex.InstrumentConnector.Models
{
    public class InstrumentCamsSpecimenMapItem
    {
        public long Id { get; set; }
        public string InstrucmentCode { get; set; }
        public string InstrucmentEnName { get; set; }
        public string InstrucmentCnName { get; set; }
        public string CamsCode { get; set; }
        public string CamsEnName { get; set; }
        public string CamsCnName { get; set; }
        public string CreatorId { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
