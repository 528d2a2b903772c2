/*
 * Computes the result of one guideline rule over a DataTable in two modes, DsCompute and
 * DrCompute. Both use the guideline's string-keyed breakpoints. Both accept a callback through
 * which per-row outcomes are handed back to the caller.
 */
using System.Data;
using System.Collections.Generic;
using Elledex.Convention.Models;
using Elledex.Convention.Models.QuickAnalyze;

namespace Elledex.Convention.Services.Statistic
{
    /// <summary>
    /// Called with a row, the rule being applied and that rule's integer outcome for the row, so
    /// the caller can write a flag onto the row.
    /// </summary>
    public delegate void WriteDrrRowFlagCallback(DataRow row, SdrRuleModel rule, int drrResult);

    public interface ISdrResolver
    {
        /// <summary>
        /// 计算一个指南规则的结果
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        SdrStatResult DsCompute(DataTable data, SdrRuleModel rule, IDictionary<string,BreakPointModel> guidelineBreakpoints, WriteDrrRowFlagCallback callback);

        /// <summary>
        /// 计算一个指南规则的结果
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        SdrStatResult DrCompute(DataTable data, SdrRuleModel rule, IDictionary<string,BreakPointModel> guidelineBreakpoints, WriteDrrRowFlagCallback callback);
    }
}
