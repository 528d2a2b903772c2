/*
 * Filters raw data; the table and report are passed by ref and an int is returned.
 */
using System.Data;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Validation
{
    public interface IFileDataFilter
    {
        int Execute(ref DataTable rawData, ref FileAnalyzeReport analyzeResult);
    }
}
