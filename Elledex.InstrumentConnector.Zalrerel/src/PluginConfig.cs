/*
 * Builds the plugin folder and its two config file paths under the application's startup folder;
 * each getter rebuilds the string on every read, and the trailing backslash lets file names be
 * appended directly.
 */
using System.Windows.Forms;

namespace Elledex.InstrumentConnector.Zalrerel
{
    public class PluginConfig
    {
        public static string PluginPath
        {
            get
            {
               return Application.StartupPath + "\\Plugins\\InstrumentConnector\\Zalrerel\\";
            }
        }

        public static string ConfigFileName
        {
            get
            {
                return PluginPath + "Config\\Zalrerel.config.json";
            }
        }

        public static string DictFileName
        {
            get
            {
                return PluginPath + "Config\\Zalrerel.dict.cdb";
            }
        }
    }
}
