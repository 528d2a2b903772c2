/*
 * Finds one required-test organism rule by integer id or by name, or enumerates every defined
 * rule.
 */
using System.Collections.Generic;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services.DataProvider
{
    /// <summary>
    /// 应检测未检测数据定义数据提供器接口。
    /// </summary>
    public interface IRequiredTestOrganismRuleProvider
    {
        RequiredTestOrganismRuleModel GetById(int aRuleId);

        RequiredTestOrganismRuleModel GetByName(string aRuleName);

        IEnumerable<RequiredTestOrganismRuleModel> GetAll();
    }
}
