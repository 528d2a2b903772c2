/*
 * One mapping row pairing an instrument's antibiotic code and its EnName and CnName with a Cams
 * code and names, plus IsTest, a code type and who created it and when.
 */
using System;

namespace Elledex.InstrumentConnector.Models
{
    public class InstrumentCamsAntiMapItem
    {
        public long Id { get; set; }
        public string InstrucmentCode { get; set; }
        public string InstrucmentEnName { get; set; }
        public string InstrucmentCnName { get; set; }
        public string CamsCode { get; set; }
        public string CamsEnName { get; set; }
        public string CamsCnName { get; set; }
        public bool IsTest { get; set; }
        public string CodeType { get; set; }
        public string CreatorId { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
