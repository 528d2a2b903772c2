namespace Elledex.InstrumentConnector.BioMerieux.Vitek2FTP
{
    /// <summary>
    /// 插件相关配置类，统一获取项目中所使用的物理路径和配置文件路径
    /// </summary>
    public class PluginConfig
    {
        /// <summary>
        /// 插件存放物理路径
        /// </summary>
        public static string PluginPath => System.Windows.Forms.Application.StartupPath + "\\Plugins\\InstrumentConnector\\BioMerieux.Vitek2FTP\\";

        /// <summary>
        /// 本项目配置文件路径
        /// </summary>
        public static string ConfigFileName => PluginPath + @"Config\Vitek2FTP.config.json";

        /// <summary>
        /// 本项目字典数据库文件路径
        /// </summary>
        public static string DictFileName => PluginPath + @"Config\Vitek2FTP.dict.cdb";
    }
}
