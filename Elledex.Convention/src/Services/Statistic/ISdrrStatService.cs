/*
 * Computes a summary over a whole DataTable, or a per-row match result for a single row.
 */
using System.Data;
using Elledex.Convention.Models;
using Elledex.Convention.Models.QuickAnalyze;
using Elledex.Convention.Models.Statistic;

namespace Elledex.Convention.Services.Statistic
{
    public interface ISdrrStatService
    {
        SdrrSummaryResult Compute(DataTable data);
        SdrrComputeResult RowIsMatch(DataRow dataRow);
    }
}
