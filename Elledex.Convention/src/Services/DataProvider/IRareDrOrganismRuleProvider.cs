/*
 * Finds one rare-resistance organism rule by integer id or by name, or enumerates every rule.
 */
using System.Collections.Generic;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services.DataProvider
{
    /// <summary>
    /// 罕见耐药结果数据定义数据提供器接口。
    /// </summary>
    public interface IRareDrOrganismRuleProvider
    {
        RareDrOrganismRuleModel GetById(int aRuleId);

        RareDrOrganismRuleModel GetByName(string aRuleName);

        IEnumerable<RareDrOrganismRuleModel> GetAll();
    }
}
