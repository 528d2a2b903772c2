/*
 * Finds one breakpoint area organism rule by integer id or by name, or enumerates every rule the
 * provider holds.
 */
using System.Collections.Generic;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services.DataProvider
{
    /// <summary>
    /// 折点数据区域内容集（Area）定义数据提供器接口。
    /// </summary>
    public interface IBreakPointAreaOrganismRuleProvider
    {
        BreakPointAreaOrganismRuleModel GetById(int aRuleId);

        BreakPointAreaOrganismRuleModel GetByName(string aRuleName);

        IEnumerable<BreakPointAreaOrganismRuleModel> GetAll();
    }
}
