/*
 * Builds the plugin folder and its config and dictionary file paths from the application's startup
 * folder, recomputing each path on every access.
 */
using System.Windows.Forms;

namespace Elledex.InstrumentConnector.Mr
{
    public class PluginConfig
    {
        //当前模块目录
        public static string PluginPath => Application.StartupPath + "\\Plugins\\InstrumentConnector\\Mr\\";
        //配置文件
        public static string ConfigFileName => PluginPath + "Config\\Mr.config.json";
        //词典文件
        public static string DictFileName => PluginPath + "Config\\Mr.dict.cdb";
    }
}
