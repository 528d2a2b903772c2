/*
 * Checks drug results against a versioned rule set. IsMatch tells whether the rules apply to an
 * organism and specimen. ValidEx also receives the source row.
 */
using System.Collections.Generic;
using System.Data;
using Elledex.Convention.Models.Statistic;

namespace Elledex.Convention.Services.Statistic
{
    public interface ITsRuleValidationService
    {
        string GetVersion();

        bool IsMatch(string organismCode, string specimenCode);

        /// <summary>
        /// 验证药物结果
        /// </summary>
        /// <param name="drugResults"></param>
        TsRuleValidationResult Valid(IDictionary<string,DrugResultValue> drugResults);
        TsRuleValidationResult ValidEx(DataRow row,IDictionary<string, DrugResultValue> drugResults);
    }
}
