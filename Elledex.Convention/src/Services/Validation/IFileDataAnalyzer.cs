using System.Collections.Generic;
using System.Data;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Validation
{
    /// <summary>
    /// Needs the column map from structure analysis before it runs.
    /// </summary>
    public interface IFileDataAnalyzer
    {
        /// <summary>
        /// 执行验证过程
        /// Before File valid,we should has valid columns info
        /// </summary>
        /// <returns></returns>
        int Execute(DataTable rawData, IDictionary<string, DataColumnModel> allColumns, ref FileAnalyzeReport report);
    }
}
