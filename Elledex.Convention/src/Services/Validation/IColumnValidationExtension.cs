/*
 * Checks whether a row cell or a raw value is empty, and whether a string exceeds a maximum
 * length.
 */
using System.Data;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Validation
{
    public interface IColumnValidationExtension
    {
        bool IsEmpty(DataRow row,string columnName);
        bool IsEmpty(object value);
        bool OverLength(string value, int maxLength);
    }
}
