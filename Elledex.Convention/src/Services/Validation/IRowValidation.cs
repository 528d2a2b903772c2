/*
 * Validates a DataRow against a string-keyed column map. It reports outcomes through four settable
 * callbacks: row valid, row invalid, column valid and column invalid. The invalid callbacks also
 * carry error text.
 */
using System.Collections.Generic;
using System.Data;
using Elledex.Convention.Models;
using Elledex.Convention.Models.Log;

namespace Elledex.Convention.Services.Validation
{
    /// <summary>
    /// The column-level hooks name the DataColumnModel that was checked; the invalid one adds error
    /// text.
    /// </summary>
    public delegate void OnRowDataColumnIsValidEvent(DataRow currentRow, int rowIndex,DataColumnModel dataColModel);    
    public delegate void OnRowDataColumnIsInvalidEvent(DataRow currentRow, int rowIndex,DataColumnModel dataColModel,string errorInfo);
    /// <summary>
    /// The row-level hooks carry only the row and its index, plus error text when the row is
    /// invalid.
    /// </summary>
    public delegate void OnRowIsValidEvent(DataRow currentRow, int rowIndex);
    public delegate void OnRowIsInvalidEvent(DataRow currentRow, int rowIndex,string errorInfo);

    public interface IRowValidation
    {
        /// <summary>
        /// Returns a bool for the whole row; column-level detail goes through the callbacks.
        /// </summary>
        bool Execute(DataRow currentRow, int rowIndex, IDictionary<string, DataColumnModel> columns);

        /// <summary>
        /// Describes the rule this validator applies.
        /// </summary>
        RowValidationRule GetValidationInfo();

        /// <summary>
        /// 行验证通过的回调
        /// </summary>
        OnRowIsValidEvent OnRowIsValid { get; set; }

        /// <summary>
        /// 行验证不通过的回调
        /// </summary>
        OnRowIsInvalidEvent OnRowIsInvalid { get; set; }

        /// <summary>
        /// 行列验证通过的回调
        /// </summary>
        OnRowDataColumnIsValidEvent OnRowDataColumnIsValid { get; set; }

        /// <summary>
        /// 行列验证不通过的回调
        /// </summary>
        OnRowDataColumnIsInvalidEvent OnRowDataColumnIsInvalid { get; set; }

    }
}
