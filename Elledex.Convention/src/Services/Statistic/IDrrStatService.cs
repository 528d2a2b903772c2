/*
 * Computes a DrrResult from a DataTable. It uses a template and a string-keyed set of usable
 * breakpoints, both passed in by the caller instead of being looked up internally.
 */
using System.Data;
using System.Collections.Generic;
using Elledex.Convention.Models;
using Elledex.Convention.Models.QuickAnalyze;
using Elledex.Convention.Models.Statistic;

namespace Elledex.Convention.Services.Statistic
{
    public interface IDrrStatService
    {
        /// <summary>
        /// 计算结果
        /// </summary>
        /// <param name="data">点滴处理成功的数据</param>
        /// <param name="templateInfo"></param>
        /// <returns></returns>
        DrrResult Execute(DataTable data, DrrTemplateModel templateInfo, IDictionary<string, BreakPointModel> usableBreakPointList);
    }
}
