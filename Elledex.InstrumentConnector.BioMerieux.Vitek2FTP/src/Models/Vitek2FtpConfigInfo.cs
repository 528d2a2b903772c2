/*
 * Holds the Vitek 2 FTP connector settings and copies them to and from a flat string dictionary.
 * The nested FtpServer fields use keys with an "FtpServer." prefix. GetKeyValueDictionary writes
 * the same keys that SetFromKeyValueDictionary reads, so its output can be applied back. Both
 * methods dereference FtpServer, so FtpServer must be assigned before either is called.
 */
using System;
using System.Collections.Generic;

namespace Elledex.InstrumentConnector.BioMerieux.Vitek2FTP.Models
{
    public class Vitek2FtpConfigInfo
    {
        public string DictDbFileName { get; set; }
        public int DictCacheSeconds { get; set; }

        public Vitek2FtpServerInfo FtpServer { get; set; }

        /// <summary>
        /// A null Timeout is written as "30", the same as the property's initial value.
        /// </summary>
        public IDictionary<string, string> GetKeyValueDictionary()
        {
            return new Dictionary<string, string>()
            {
                { "DictDbFileName", DictDbFileName },
                { "DictCacheSeconds", DictCacheSeconds.ToString() },
                { "FtpServer.Host", FtpServer.Host },
                { "FtpServer.Port", FtpServer.Port.ToString() },
                { "FtpServer.Username", FtpServer.Username },
                { "FtpServer.Password", FtpServer.Password },
                { "FtpServer.RootDir", FtpServer.RootDir },
                { "FtpServer.Timeout", FtpServer.Timeout.GetValueOrDefault(30).ToString() },
            };
        }

        /// <summary>
        /// Keys missing from keyValues leave their property unchanged. Numbers go through
        /// Convert.ToInt32, which gives 0 for a null string and throws FormatException for
        /// non-numeric text.
        /// </summary>
        public void SetFromKeyValueDictionary(IDictionary<string, string> keyValues)
        {
            if (keyValues.ContainsKey("DictDbFileName"))
            {
                DictDbFileName = keyValues["DictDbFileName"];
            }
            if (keyValues.ContainsKey("DictCacheSeconds"))
            {
                DictCacheSeconds = Convert.ToInt32(keyValues["DictCacheSeconds"]);
            }
            if (keyValues.ContainsKey("FtpServer.Host"))
            {
                FtpServer.Host = keyValues["FtpServer.Host"];
            }
            if (keyValues.ContainsKey("FtpServer.Port"))
            {
                FtpServer.Port = Convert.ToInt32(keyValues["FtpServer.Port"]);
            }
            if (keyValues.ContainsKey("FtpServer.Username"))
            {
                FtpServer.Username = keyValues["FtpServer.Username"];
            }
            if (keyValues.ContainsKey("FtpServer.Password"))
            {
                FtpServer.Password = keyValues["FtpServer.Password"];
            }
            if (keyValues.ContainsKey("FtpServer.RootDir"))
            {
                FtpServer.RootDir = keyValues["FtpServer.RootDir"];
            }
            if (keyValues.ContainsKey("FtpServer.Timeout"))
            {
                // An empty or null value becomes 30, so a null Timeout that is exported and
                // reloaded ends up as 30.
                FtpServer.Timeout = string.IsNullOrEmpty(keyValues["FtpServer.Timeout"]) ? 30 : Convert.ToInt32(keyValues["FtpServer.Timeout"]);
            }
        }
    }
}
