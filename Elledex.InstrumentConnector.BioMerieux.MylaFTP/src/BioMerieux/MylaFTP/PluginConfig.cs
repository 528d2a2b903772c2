/*
 * Builds the plugin's fixed paths from the Windows Forms startup folder: the plugin folder under
 * Plugins\InstrumentConnector, plus its JSON config and dictionary files in a Config subfolder,
 * recomputed on each read.
 */
namespace Elledex.InstrumentConnector.BioMerieux.MylaFTP
{
    /// <summary>
    /// 插件相关配置类，统一获取项目中所使用的物理路径和配置文件路径
    /// </summary>
    public class PluginConfig
    {
        /// <summary>
        /// 插件存放物理路径
        /// </summary>
        public static string PluginPath
        {
            get
            {
                // The path ends with a backslash, so the other properties append their relative
                // paths directly.
                return System.Windows.Forms.Application.StartupPath + "\\Plugins\\InstrumentConnector\\BioMerieux.MylaFTP\\";
            }
        }

        /// <summary>
        /// 本项目配置文件路径
        /// </summary>
        public static string ConfigFileName
        {
            get
            {
                return PluginPath + @"Config\MylaFTP.config.json";
            }
        }

        /// <summary>
        /// 本项目字典数据库文件路径
        /// </summary>
        public static string DictFileName
        {
            get
            {
                return PluginPath + @"Config\MylaFTP.dict.cdb";
            }
        }
    }
}
