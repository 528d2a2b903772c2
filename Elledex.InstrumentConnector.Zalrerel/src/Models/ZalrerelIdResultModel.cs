/*
 * String holder for one identification result, linking the BtBarCode and card fields to a result
 * name and code, organism type and quality, and a colony count.
 */
namespace Elledex.InstrumentConnector.Zalrerel.Models
{
    class ZalrerelIdResultModel
    {
        public string BtBarCode { get; set; }
        public string CardNo { get; set; }
        public string CardBarCode { get; set; }
        public string IdResultName { get; set; }
        public string IdResultCode { get; set; }
        public string OrganismType { get; set; }
        public string OrganismQuality { get; set; }
        public string ColonyCount { get; set; }
    }
}
