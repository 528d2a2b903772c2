/*
 * Builds the plugin folder and its config and dictionary file paths under the application's
 * startup folder.
 */
namespace Elledex.InstrumentConnector.BD.EpiCenter
{
    public class PluginConfig
    {
        public static string PluginPath
        {
            // The trailing backslash lets the other paths append their parts directly.
            get { return System.Windows.Forms.Application.StartupPath + "\\Plugins\\InstrumentConnector\\BD.EpiCenter\\"; }
        }
        /// <summary>
        /// 配置文件路径
        /// </summary>
        public static string ConfigFileName
        {
            get { return PluginPath + "Config\\EpiCenter.config.json"; }
        }
        public static string DictFileName
        {
            get { return PluginPath + "Config\\EpiCenter.dict.cdb"; }
        }
    }
}
