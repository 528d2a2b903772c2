/*
 * Plain code, name and description holder with no behaviour.
 */
namespace Elledex.Convention.Models
{
        /// <summary>
    /// 插件信息
    /// </summary>
    public class UnionPluginInfo
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
