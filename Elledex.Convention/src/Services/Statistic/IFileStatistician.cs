/*
 * Gathers statistics from corrected data into a FileAnalyzeReport the caller passes by ref.
 */
using System.Data;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Statistic
{
    public interface IFileStatistician
    {
        void Execute(DataTable correctedData, ref FileAnalyzeReport analyzeReport);
    }
}
