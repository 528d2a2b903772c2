using System.IO;
using System.Windows.Forms;

namespace Elledex.Utils
{
    /// <summary>
    /// 应用程序目录
    /// </summary>
    public static class AppHelper
    {
        /// <summary>
        /// 插件目录：{StartupPath}\Plugins
        /// </summary>
        public static string PluginsDir => Path.Combine(Application.StartupPath, "Plugins");
    }
}
