/*
 * String holder for one identification result from a target card spot, carrying the result name
 * and code, device name, score, BtBarCode, organism type and quality, and colony count.
 */
namespace Elledex.InstrumentConnector.Zalrerel.Models
{
    class ZalrerelMsResultModel
    {
        public string TargetCardCode { get; set; }
        public string TargetSpot { get; set; }
        public string IdResultName { get; set; }
        public string DeviceName { get; set; }
        public string Score { get; set; }
        public string BtBarCode { get; set; }
        public string IdResultCode { get; set; }
        public string OrganismType { get; set; }
        public string OrganismQuality { get; set; }
        public string ColonyCount { get; set; }
    }
}
