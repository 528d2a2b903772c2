/*
 * Reads the file at a full path into a DataTable and records outcomes in a FileAnalyzeReport the
 * caller passes by ref.
 */
using System.Data;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.DataResolver
{
    public interface IFileToDataTableResolver
    {
        /// <summary>
        /// 读取DataTable
        /// </summary>
        /// <returns></returns>
        DataTable Execute(string fullFileName, ref FileAnalyzeReport analyzeReport);
    }
}
