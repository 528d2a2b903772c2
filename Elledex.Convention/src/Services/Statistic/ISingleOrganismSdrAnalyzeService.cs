/*
 * Judges one organism's string-keyed drug results against a guideline and gives a single
 * TestResult.
 */
using System.Collections.Generic;
using Elledex.Convention.Models;
using Elledex.Convention.Models.Statistic;

namespace Elledex.Convention.Services.Statistic
{
    public interface ISingleOrganismSdrAnalyzeService
    {
        /// <summary>
        /// Here the guideline is named by code; the overload below takes the breakpoint list
        /// directly.
        /// </summary>
        TestResult Compute(MasterDataInfo masterData, IDictionary<string, DrugResultValue> drugResults, string guideLineCode);

        TestResult Compute(MasterDataInfo masterData, IDictionary<string, DrugResultValue> drugResults,
            IList<BreakPointModel> guideLineData);
    }
}
