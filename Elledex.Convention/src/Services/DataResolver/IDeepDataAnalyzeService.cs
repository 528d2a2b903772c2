/*
 * Analyzes a raw DataTable and records its findings in a FileAnalyzeReport the caller passes by
 * ref.
 */
using System.Data;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.DataResolver
{
    public interface IDeepDataAnalyzeService
    {
        void Execute(DataTable rawData, ref FileAnalyzeReport analyzeReport);
    }
}
