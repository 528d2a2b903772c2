/*
 * Validates one column of a DataRow and reports its rule through GetValidationInfo. Settable hooks
 * fire around the check.
 */
using System.Data;
using Elledex.Convention.Models;
using Elledex.Convention.Models.Log;

namespace Elledex.Convention.Services.Validation
{
    public delegate void OnColumnValidateBeforeEvent(DataColumnModel columnModel, int rowNumber, DataRow currentRow, FileAnalyzeReport analyzeReport);
    /// <summary>
    /// Both hooks receive the report; the after hook also gets the cell's value from before
    /// validation.
    /// </summary>
    public delegate void OnColumnValidateAfterEvent(DataColumnModel columnModel, int rowNumber,object originalValue, DataRow currentRow, FileAnalyzeReport analyzeReport);

    public interface IColumnValidation
    {
        ColValidationRule GetValidationInfo();

        OnColumnValidateBeforeEvent OnColumnValidateBefore { set; get; }

        OnColumnValidateAfterEvent OnColumnValidateAfter { set; get; }

        /// <summary>
        /// The row and the report are passed by ref, so an implementation can replace either of the
        /// caller's references.
        /// </summary>
        WhoColValidationResult Execute(DataColumnModel columnModel, int rowNumber, ref DataRow currentRow,
            ref FileAnalyzeReport analyzeReport);
    }
}
