using System.Collections.Generic;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services.DataProvider
{
    /// <summary>
    /// Each Extract overload narrows the previous one: by WHO code, then by organism, then by
    /// specimen type.
    /// </summary>
    public interface IBreakpointProvider
    {
        /// <summary>
        /// Returns every breakpoint of the guideline, keyed by string.
        /// </summary>
        IDictionary<string, BreakPointModel> GetAll(string aGuideLine);

        /// <summary>
        /// 根据WHO代码筛选。
        /// </summary>
        /// <param name="aGuideLine">指南名称</param>
        /// <param name="aWhoCode">WHO代码</param>
        /// <returns>所有Code匹配WHO代码的数据集</returns>
        IDictionary<string, BreakPointModel> Extract(string aGuideLine, string aWhoCode);

        /// <summary>
        /// 根据WHO代码和细菌代码筛选。
        /// </summary>
        /// <param name="aGuideLine">指南名称</param>
        /// <param name="aWhoCode">WHO代码</param>
        /// <param name="aOrgCode">细菌代码</param>
        /// <returns>所有Code和Organism匹配的数据集</returns>
        IDictionary<string, BreakPointModel> Extract(string aGuideLine, string aWhoCode, string aOrgCode);

        /// <summary>
        /// 根据WHO代码、细菌代码和标本代码筛选。
        /// </summary>
        /// <param name="aGuideLine">指南名称</param>
        /// <param name="aWhoCode">WHO代码</param>
        /// <param name="aOrgCode">细菌代码</param>
        /// <param name="aSpecType">标本代码</param>
        /// <returns>所有指定的三个代码均匹配的数据集</returns>
        IDictionary<string, BreakPointModel> Extract(string aGuideLine, string aWhoCode, string aOrgCode, string aSpecType);
    }
}
