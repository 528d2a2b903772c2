/*
 * Holds the EpiCenter connector settings and copies them to and from a flat string dictionary.
 * Keys for the nested server object carry a "DbServer." prefix, such as "DbServer.Host".
 * GetKeyValueDictionary writes the same keys that SetFromKeyValueDictionary reads, so its output
 * can be applied back. Both methods dereference DbServer, so DbServer must be assigned first.
 * EpiCenterDbServerInfo then produces a SQL Server connection string, preferring an explicit
 * ConnectionString over one built from the separate fields.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Elledex.InstrumentConnector.BD.EpiCenter.Models
{
    public class EpiCenterConfigInfo
    {
        public string DictDbFileName { get; set; }
        public int DictCacheSeconds { get; set; }
        public string DefaultStartingTime { get; set; }
        public string StartingTime { get; set; }

        public EpiCenterDbServerInfo DbServer { get; set; }

        /// <summary>
        /// Every value is rendered as a string, and a null Timeout is written as "15". Throws
        /// NullReferenceException when DbServer is null.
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
                { "DbServer.Host", DbServer.Host },
                { "DbServer.Port", DbServer.Port.ToString() },
                { "DbServer.DatabaseName", DbServer.DatabaseName },
                { "DbServer.Username", DbServer.Username },
                { "DbServer.Password", DbServer.Password },
                { "DbServer.Timeout", DbServer.Timeout.GetValueOrDefault(15).ToString() },
            };
        }

        /// <summary>
        /// Only keys present in keyValues overwrite a property; absent keys keep the current value.
        /// Numbers go through Convert.ToInt32, which gives 0 for a null string and throws
        /// FormatException for non-numeric text.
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
            if (keyValues.ContainsKey("DefaultStartingTime"))
            {
                DefaultStartingTime = keyValues["DefaultStartingTime"];
            }
            if (keyValues.ContainsKey("StartingTime"))
            {
                StartingTime = keyValues["StartingTime"];
            }
            if (keyValues.ContainsKey("DbServer.ConnectionString"))
            {
                DbServer.ConnectionString = keyValues["DbServer.ConnectionString"];
            }
            if (keyValues.ContainsKey("DbServer.Host"))
            {
                DbServer.Host = keyValues["DbServer.Host"];
            }
            if (keyValues.ContainsKey("DbServer.Port"))
            {
                DbServer.Port = Convert.ToInt32(keyValues["DbServer.Port"]);
            }
            if (keyValues.ContainsKey("DbServer.DatabaseName"))
            {
                DbServer.DatabaseName = keyValues["DbServer.DatabaseName"];
            }
            if (keyValues.ContainsKey("DbServer.Username"))
            {
                DbServer.Username = keyValues["DbServer.Username"];
            }
            if (keyValues.ContainsKey("DbServer.Password"))
            {
                DbServer.Password = keyValues["DbServer.Password"];
            }
            if (keyValues.ContainsKey("DbServer.Timeout"))
            {
                // An empty or null value maps to 15. A missing key keeps the current Timeout,
                // which is 30 on a new object.
                DbServer.Timeout = string.IsNullOrEmpty(keyValues["DbServer.Timeout"]) ? 15 : Convert.ToInt32(keyValues["DbServer.Timeout"]);
            }
        }
    }


    public class EpiCenterDbServerInfo
    {
        /// <summary>
        /// Left null, this makes GetDbConnectionString build the string from Host, Port and the
        /// other fields.
        /// </summary>
        public string ConnectionString { get; set; } = null;
        public string Host { get; set; }
        public int Port { get; set; }
        public string DatabaseName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// BuildConnectionString still turns null or 0 into a 15-second connect timeout.
        /// </summary>
        public int? Timeout { get; set; } = 30;


        /// <summary>
        /// A non-empty ConnectionString is returned unchanged. Otherwise a new string is built on
        /// every call.
        /// </summary>
        public string GetDbConnectionString()
        {
            if (string.IsNullOrEmpty(ConnectionString))
            {
                return BuildConnectionString();
            }

            return ConnectionString;
        }

        private string BuildConnectionString()
        {
            var scb = new SqlConnectionStringBuilder();
            // Port 0 (unset) or 1433, SQL Server's default port, leaves the port out of
            // DataSource. Any other port is appended after a comma; for example, Host "db01" with
            // Port 1500 gives "db01,1500".
            if (Port == 0 || Port == 1433)
            {
                scb.DataSource = Host;
            }
            else
            {
                scb.DataSource = string.Format("{0},{1}", Host, Port);
            }

            scb.Password = Password;
            scb.UserID = Username;
            scb.InitialCatalog = DatabaseName;
            // For example, Timeout 45 gives ConnectTimeout 45, while null or 0 gives 15.
            if (Timeout != null && Timeout != 0)
            {
                scb.ConnectTimeout = Timeout.Value;
            }
            else
            {
                scb.ConnectTimeout = 15;
            }

            return scb.ToString();
        }
    }
}
