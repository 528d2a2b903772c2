/*
 * Helpers for judging drug results on a DataRow. Drugs arrive as a HashSet of string arrays, each
 * array one group of field names. Breakpoints arrive as a string-keyed dictionary. The group-level
 * checks return int codes, while the single-group IsResistance returns a TestResult.
 */
using System.Collections.Generic;
using System.Data;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Statistic
{
    public interface ISdrrComputeHelperService
    {
        /// <summary>
        /// Checks an organism by its code; the overload below takes the row that holds it.
        /// </summary>
        bool OrganismInDictionary(string orgCode);
        bool OrganismInDictionary(DataRow row);

        int AnyOneDrugIsResistance(DataRow dataRow, HashSet<string[]> drugFieldGroups, IDictionary<string, BreakPointModel> breakPoints);

        /// <summary>
        /// The four flags choose whether a group is judged by its first drug result, its first
        /// valid drug result, its first field value or its first valid field value.
        /// breakByResistanceResult defaults to true.
        /// </summary>
        int IsResistance(DataRow dataRow,HashSet<string[]> drugFieldGroups,IDictionary<string, BreakPointModel> breakPoints, bool byFirstDrugResult,bool byFirstValidDrugResult,bool byFirstFieldValue,bool byFirstValidFieldValue, bool breakByResistanceResult = true);

        /// <summary>
        /// Works on one group's fields and returns a TestResult instead of an int code.
        /// </summary>
        TestResult IsResistance(DataRow dataRow, string[] singleDrugFields, IDictionary<string, BreakPointModel> breakPoints,bool byFirstFieldValue,bool byFirstValidFieldValue, bool breakByResistanceResult = true);
        /// <summary>
        /// Finds the breakpoint that applies to one field of the row.
        /// </summary>
        BreakPointModel FindBreakPoint(DataRow dataRow, string fieldName,
            IDictionary<string, BreakPointModel> breakPoints);

        /// <summary>
        /// 查询是否敏感
        /// </summary>
        /// <param name="dataRow"></param>
        /// <param name="drugGroups"></param>
        /// <param name="breakPoints"></param>
        /// <param name="byFirstValue"></param>
        /// <param name="byFirstValidValue"></param>
        /// <returns></returns>
        int IsSensitivity(DataRow dataRow, HashSet<string[]> drugGroups, IDictionary<string, BreakPointModel> breakPoints,
            bool byFirstValue, bool byFirstValidValue);

        int IsIntermediary(DataRow dataRow, HashSet<string[]> drugGroups, IDictionary<string, BreakPointModel> breakPoints, bool byFirstValue,
            bool byFirstValidValue);

        /// <summary>
        /// 将药物组合成Field的扁平列表
        /// </summary>
        /// <returns></returns>
        List<string> ConvertDrugGroupsToFieldList(HashSet<string[]> drugGroups);

        /// <summary>
        /// Unlike the sensitivity and intermediary checks, this check and IsNoSensitivity take only
        /// byFirstValue and have no first-valid option.
        /// </summary>
        int IsUnknown(DataRow dataRow, HashSet<string[]> drugGroups, IDictionary<string, BreakPointModel> breakPoints, bool byFirstValue);

        int IsNoSensitivity(DataRow dataRow, HashSet<string[]> drugGroups, IDictionary<string, BreakPointModel> breakPoints, bool byFirstValue);
    }
}
