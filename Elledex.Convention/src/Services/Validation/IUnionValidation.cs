using System.Data;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Validation
{
    /// <summary>
    /// 计算验证的规则
    /// 有几种
    ///  1) 分组内的过滤
    ///  2)分组间的过滤
    /// </summary>
    public interface IUnionValidation
    {
        /// <summary>
        /// 两个单元是否匹配
        /// </summary>
        /// <param name="masterRow"></param>
        /// <param name="antiRow"></param>
        /// <returns></returns>
        bool IsMatch(DataRow masterRow, DataRow antiRow);

        /// <summary>
        /// force sets whether the rule is applied even when the rows do not match. invalidInfo is
        /// always assigned, as out requires.
        /// </summary>
        int Execute(DataRow masterRow, DataRow antiRow, bool force, out string invalidInfo);

        /// <summary>
        /// Describes the plugin.
        /// </summary>
        UnionPluginInfo GetInfo();
    }
}
