using System.Collections.Generic;
using System.Data;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Statistic
{
    /// <summary>
    /// Each method has a CaseDataModel form and a DataTable/DataRow form.
    /// </summary>
    public interface IRdrOrganismDetectionService
    {
        /// <summary>
        /// 获取当前算法所使用的COLUMN列名集合
        /// </summary>
        RdrDetectionRuleInfo GetInfo();

        /// <summary>
        /// 根据CaseDataModel列表里的WHO检索出所有可能的结果
        /// </summary>
        /// <param name="caseDataModels">CaseDataModel列表</param>
        /// <param name="guidelineCode">指南编码</param>
        List<RdrDetectionResult> CheckMany(IEnumerable<CaseDataModel> caseDataModels, string guidelineCode);

        /// <summary>
        /// 根据DataTable里的WHO检索出所有可能的结果
        /// </summary>
        /// <param name="dataTable">DataTable</param>
        /// <param name="guidelineCode">指南编码</param>
        List<RdrDetectionResult> CheckMany(DataTable dataTable, string guidelineCode);

        /// <summary>
        /// 根据DataRow判断是否WHO
        /// </summary>
        /// <param name="dataRow">DataRow</param>
        bool IsMatch(DataRow dataRow);

        /// <summary>
        /// 根据CaseDataModel判断是否WHO
        /// </summary>
        /// <param name="dataModel">CaseDataModel</param>
        bool IsMatch(CaseDataModel dataModel);

        /// <summary>
        /// Bridges the DataRow overloads to the model-based checks.
        /// </summary>
        CaseDataModel BuildCaseDataModelInstanceFromDataRow(DataRow row);
    }
}
