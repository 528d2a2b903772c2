/*
 * Holds MySQL server settings and yields a connection string: a full ConnectionString, when set,
 * is used as is, and otherwise one is assembled from the separate fields with MySqlConnector's
 * builder, filling defaults for port and timeout.
 */
using MySqlConnector;

namespace Elledex.InstrumentConnector.Zalrerel
{
    public class ZalrerelDbServerInfo
    {
        private const int DEFAULT_CONNECTION_TIMEOUT = 15;
        private const int DEFAULT_PORT = 3306;

        public string ConnectionString { get; set; }
        public string Server { get; set; }
        public uint Port { get; set; } = DEFAULT_PORT;
        public string Database { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public uint? ConnectionTimeout { get; set; } = DEFAULT_CONNECTION_TIMEOUT;

        /// <summary>
        /// An empty string counts as unset just like null, so clearing ConnectionString switches
        /// back to the separate fields.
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
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();

            // Port 0 counts as unset and is replaced by the default, e.g. 0 becomes 3306 and 3307
            // is kept.
            if (Port == 0 || Port == DEFAULT_PORT)
            {
                builder.Server = Server;
                builder.Port = DEFAULT_PORT;
            }
            else
            {
                builder.Server = Server;
                builder.Port = Port;
            }

            builder.Password = Password;
            builder.UserID = UserID;
            builder.Database = Database;

            // Null and 0 both fall back to 15 seconds, e.g. 0 becomes 15 and 30 is kept.
            if (ConnectionTimeout != null && ConnectionTimeout != 0)
            {
                builder.ConnectionTimeout = ConnectionTimeout.Value;
            }
            else
            {
                builder.ConnectionTimeout = DEFAULT_CONNECTION_TIMEOUT;
            }

            // The result holds only the options set on the builder above, rendered as key=value
            // pairs.
            return builder.ToString();
        }
    }
}
