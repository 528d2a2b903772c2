/*
 * Removes filtered organisms from the data, updating the caller's table and report by ref and
 * returning an int.
 */
using System.Data;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Validation
{
    public interface IExcludeOrganism
    {
        /// <summary>
        /// 如果存在要过滤的菌则删除对应的菌，如果不存在则保持不变
        /// </summary>
        /// <returns></returns>
        int Execute(ref DataTable rawData, ref FileAnalyzeReport analyzeResult);
    }
}
