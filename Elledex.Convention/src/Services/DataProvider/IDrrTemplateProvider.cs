/*
 * Gives every resistance result template as a collection, or finds one template by its string
 * code.
 */
using System.Collections.Generic;

using Elledex.Convention.Models.QuickAnalyze;

namespace Elledex.Convention.Services.DataProvider
{
    /// <summary>
    /// 耐药结果模板数据提供器接口。
    /// </summary>
    public interface IDrrTemplateProvider
    {
        ICollection<DrrTemplateModel> GetAll();

        DrrTemplateModel GetByCode(string aTemplCode);
    }
}
