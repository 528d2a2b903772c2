/*
 * String holder tying a card and an organism code to an array of pheno codes.
 */
namespace Elledex.InstrumentConnector.Zalrerel.Models
{
    class ZalrerelAstPhenoResultModel
    {
        public string CardNo { get; set; }
        public string CardBarCode { get; set; }
        public string OrganismCode { get; set; }
        public string[] PhenoCodes { get; set; }
    }
}
