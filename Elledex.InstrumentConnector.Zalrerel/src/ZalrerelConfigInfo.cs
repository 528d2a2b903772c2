/*
 * Holds the plugin settings and converts them to and from a flat string map whose keys name each
 * property, with the database settings under a "DbServer." prefix. GetKeyValueDictionary writes
 * every key, while SetFromKeyValueDictionary applies only the keys it finds, so a partial map
 * updates only those settings and leaves the rest as they were. Both methods use DbServer
 * directly, so it must be set before either is called.
 */
using System;
using System.Collections.Generic;

namespace Elledex.InstrumentConnector.Zalrerel
{
    public class ZalrerelConfigInfo
    {
        private const int DEFAULT_CONNECTION_TIMEOUT = 15;

        public string DictDbFileName { get; set; }
        public int DictCacheSeconds { get; set; }
        public string DefaultStartingTime { get; set; }
        public string StartingTime { get; set; }
        public ZalrerelDbServerInfo DbServer { get; set; }

        /// <summary>
        /// A null ConnectionTimeout is written as "15", so a round trip through
        /// SetFromKeyValueDictionary turns null into 15; null strings elsewhere stay null as map
        /// values.
        /// </summary>
        public IDictionary<string, string> GetKeyValueDictionary()
        {
            return new Dictionary<string, string>()
            {
                { "DictDbFileName", DictDbFileName },
                { "DictCacheSeconds", DictCacheSeconds.ToString() },
                { "DefaultStartingTime", DefaultStartingTime },
                { "StartingTime", StartingTime },
                { "DbServer.ConnectionString", DbServer.ConnectionString },
                { "DbServer.Server", DbServer.Server },
                { "DbServer.Port", DbServer.Port.ToString() },
                { "DbServer.Database", DbServer.Database },
                { "DbServer.UserID", DbServer.UserID },
                { "DbServer.Password", DbServer.Password },
                { "DbServer.ConnectionTimeout", DbServer.ConnectionTimeout.GetValueOrDefault(DEFAULT_CONNECTION_TIMEOUT).ToString() }
            };
        }

        public void SetFromKeyValueDictionary(IDictionary<string, string> keyValues)
        {
            if (keyValues.ContainsKey("DictDbFileName"))
            {
                this.DictDbFileName = keyValues["DictDbFileName"];
            }

            if (keyValues.ContainsKey("DictCacheSeconds"))
            {
                // Convert.ToInt32 turns a null value into 0 and throws FormatException for text
                // that is not a whole number, e.g. "60" gives 60 and "1m" throws.
                this.DictCacheSeconds = Convert.ToInt32(keyValues["DictCacheSeconds"]);
            }

            if (keyValues.ContainsKey("DefaultStartingTime"))
            {
                this.DefaultStartingTime = keyValues["DefaultStartingTime"];
            }

            if (keyValues.ContainsKey("StartingTime"))
            {
                this.StartingTime = keyValues["StartingTime"];
            }

            if (keyValues.ContainsKey("DbServer.ConnectionString"))
            {
                DbServer.ConnectionString = keyValues["DbServer.ConnectionString"];
            }

            if (keyValues.ContainsKey("DbServer.Server"))
            {
                DbServer.Server = keyValues["DbServer.Server"];
            }

            if (keyValues.ContainsKey("DbServer.Port"))
            {
                // A null value gives 0, which BuildConnectionString later treats as the default
                // port; negative text such as "-1" throws OverflowException.
                DbServer.Port = Convert.ToUInt32(keyValues["DbServer.Port"]);
            }

            if (keyValues.ContainsKey("DbServer.Database"))
            {
                DbServer.Database = keyValues["DbServer.Database"];
            }

            if (keyValues.ContainsKey("DbServer.UserID"))
            {
                DbServer.UserID = keyValues["DbServer.UserID"];
            }

            if (keyValues.ContainsKey("DbServer.Password"))
            {
                DbServer.Password = keyValues["DbServer.Password"];
            }

            if (keyValues.ContainsKey("DbServer.ConnectionTimeout"))
            {
                // Null or empty gives 15, "30" gives 30, and "0" is stored as 0, which the
                // connection string builder also replaces with 15.
                DbServer.ConnectionTimeout = string.IsNullOrEmpty(keyValues["DbServer.ConnectionTimeout"]) ? DEFAULT_CONNECTION_TIMEOUT : Convert.ToUInt32(keyValues["DbServer.ConnectionTimeout"]);
            }
        }
    }
}
