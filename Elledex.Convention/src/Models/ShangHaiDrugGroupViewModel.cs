/*
 * Holds one display row for a drug group: organism and drug codes and names, fill counts and
 * scores. Its two computed properties build a combined organism label and the fill ratio from the
 * stored values.
 */
namespace Elledex.Convention.Models
{
    public class ShangHaiDrugGroupViewModel
    {
        public int ViewOrder { get; set; }

        public string OrganismCodes { get; set; }

        public string OrganismNames { get; set; }

        public string FullOrganismDescription
        {
            get { return OrganismNames + "（" + OrganismCodes + "）"; }
        }

        public string Description { get; set; }

        public string DrugCodes { get; set; }

        public string DrugNames { get; set; }

        public int OrganismCount { get; set; }

        public int FilledCount { get; set; }

        public int EmptyCount { get; set; }

        public double FullScore { get; set; }

        public double? DeductScore { get; set; }

        public double Score { get; set; }

        public double? FilledRatio
        {
            // Null when no organisms are counted; otherwise, for example, 3 filled of 4 gives
            // 0.75.
            get { return OrganismCount == 0 ? (double?)null : (FilledCount * 1.0) / OrganismCount; }
        }

        public string DeductCause { get; set; }
    }
}
