/*
 * Holds one named row of resistance rates, with one nullable double per resistance code.
 */
namespace Elledex.Convention.Models
{
    public class ShangHaiSdrrItemModel
    {
        public string Name { get; set; }

        public double? Mrsa { get; set; }

        public double? Mrcns { get; set; }

        public double? Vrefa { get; set; }

        public double? Vrefm { get; set; }

        public double? Prsp { get; set; }

        /// <summary>
        /// Pisp and Pssp have no entry in the reference tables that ShangHaiScoreModel builds.
        /// </summary>
        public double? Pisp { get; set; }

        public double? Pssp { get; set; }

        public double? Ersp { get; set; }

        public double? Creco { get; set; }

        public double? CtxCroREco { get; set; }

        public double? QnREco { get; set; }

        public double? Crkpn { get; set; }

        public double? CtxCroRKpn { get; set; }

        public double? Crpae { get; set; }

        public double? Craba { get; set; }
    }
}
