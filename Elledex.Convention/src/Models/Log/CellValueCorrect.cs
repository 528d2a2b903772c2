/*
 * Holds one row's original and corrected cell value, and works out whether the correction removed
 * the value.
 */
namespace Elledex.Convention.Models.Log
{
    public class CellValueCorrect
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int RowNumber { get; set; }

        /// <summary>
        /// 原始值
        /// </summary>
        public string OriginalValue { get; set; }

        /// <summary>
        /// 修正值
        /// </summary>
        public string CorrectedValue { get; set; }

        /// <summary>
        /// Original "R" with an empty correction gives true; a blank or whitespace-only original
        /// never counts as deleted.
        /// </summary>
        public bool IsDeleted { get { return string.IsNullOrEmpty(CorrectedValue) && !string.IsNullOrWhiteSpace(OriginalValue); } }
    }
}
