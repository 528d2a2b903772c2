/*
 * Enumerates every optimisation rule, or finds one rule by integer id or by string code.
 */
using System.Collections.Generic;

using Elledex.Convention.Models.QuickAnalyze;

namespace Elledex.Convention.Services.DataProvider
{
    /// <summary>
    /// 优化数据字典数据提供器接口。
    /// </summary>
    public interface ISdrRuleProvider
    {
        IEnumerable<SdrRuleModel> GetAll();

        SdrRuleModel GetById(int aId);

        SdrRuleModel GetByCode(string aCode);
    }
}
