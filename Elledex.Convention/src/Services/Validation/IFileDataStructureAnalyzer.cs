/*
 * Matches a raw table's column names against standard columns. It exposes the results as
 * string-keyed DataColumnModel maps, one covering all columns and three covering subsets.
 */
using System.Collections.Generic;
using System.Data;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Validation
{
    public interface IFileDataStructureAnalyzer
    {
        /// <summary>
        /// 标准列-全面获取有效列的信息
        /// </summary>
        IDictionary<string, DataColumnModel> AllColumns { get; }
        /// <summary>
        /// Subsets of the columns by kind: basic, special and monitor.
        /// </summary>
        IDictionary<string, DataColumnModel> BasicColumns { get; }
        IDictionary<string, DataColumnModel> SpecialColumns { get; }
        IDictionary<string, DataColumnModel> MonitorColumns { get; }

        /// <summary>
        /// 执行分析（找出匹配或未匹配的列名）
        /// </summary>
        void Execute(ref DataTable rawData, ref FileAnalyzeReport analyzeReport);
    }
}
