/*
 * Counts filled and total organisms for one organism and drug pair; the ratio is null for zero
 * organisms, and 4 of 5 gives 0.8.
 */
namespace Elledex.Convention.Models
{
    /// <summary>
    /// 某菌 × 某药 的解析结果
    /// </summary>
    public class ShangHaiOrganismDrugGroupItemAnalyzeResult
    {
        public DrugGroupItemModel Data { get; set; }

        public int OrganismCount { get; set; }

        public int FilledCount { get; set; }

        public int EmptyCount { get; set; }

        public double? FilledRatio
        {
            get { return OrganismCount == 0 ? (double?)null : (FilledCount * 1.0) / OrganismCount; }
        }

        public bool MaybeError
        {
            // True when any counted organism lacks a result.
            get { return FilledCount < OrganismCount; }
        }
    }
}
