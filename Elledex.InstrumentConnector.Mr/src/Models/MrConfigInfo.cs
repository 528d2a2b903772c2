/*
 * Holds the plugin settings (dictionary file, cache seconds, starting times) and the PostgreSQL
 * server settings, and converts them to and from a flat string dictionary whose server keys carry
 * a "DbServer." prefix. GetKeyValueDictionary and SetFromKeyValueDictionary use the same key
 * names, so exporting and then importing restores the values. MrDbServerInfo turns its fields into
 * an Npgsql connection string, and a non-empty ConnectionString takes precedence over the separate
 * host, port, database and credential fields. Port and timeout fall back to 5432 and 15 seconds
 * when they are zero or unset.
 */
using System;
using System.Collections.Generic;

namespace Elledex.InstrumentConnector.Mr.Models
{
    /// <summary>
    /// Mr 插件配置信息实体类
    /// </summary>
    public class MrConfigInfo
    {
        /// <summary>
        /// Written out when DbServer.Timeout is null, and applied when the timeout key is absent on
        /// import.
        /// </summary>
        private const int DEFAULT_CONNECTION_TIMEOUT = 15;

        /// <summary>
        /// 参数字典数据库文件全名（包括全路径）
        /// </summary>
        public string DictDbFileName { get; set; }

        /// <summary>
        /// 参数字典缓存时间（单位秒）
        /// </summary>
        public int DictCacheSeconds { get; set; }

        /// <summary>
        /// MR数据源默认开始采样时间
        /// </summary>
        public string DefaultStartingTime { get; set; }

        /// <summary>
        /// MR数据源开始采样时间
        /// </summary>
        public string StartingTime { get; set; }

        /// <summary>
        /// 依赖于 Mr 数据库服务器配置信息
        /// </summary>
        public MrDbServerInfo DbServer { get; set; }

        /// <summary>
        /// 转成通用字典类型
        /// </summary>
        /// <returns>返回转换后的通用字典类型</returns>
        public IDictionary<string, string> GetKeyValueDictionary()
        {
            // DbServer must be non-null here because its members are read directly. Numbers are
            // written with ToString so that SetFromKeyValueDictionary can parse them back, and a
            // null Timeout is written as "15".
            return new Dictionary<string, string>
            {
                {"DictDbFileName", DictDbFileName},
                { "DictCacheSeconds",DictCacheSeconds.ToString() },
                {"DefaultStartingTime", DefaultStartingTime },
                {"StartingTime", StartingTime },

                {"DbServer.ConnectionString", DbServer.ConnectionString },
                {"DbServer.Host", DbServer.Host},
                {"DbServer.Port", DbServer.Port.ToString() },
                {"DbServer.Database", DbServer.Database},
                {"DbServer.Username", DbServer.Username},
                {"DbServer.Password", DbServer.Password},
                {"DbServer.ConnectionTimeout", DbServer.Timeout.GetValueOrDefault(DEFAULT_CONNECTION_TIMEOUT).ToString()},
            };
        }

        /// <summary>
        /// 从通用字典类型设置当前插件配置参数
        /// </summary>
        /// <param name="keyValues"></param>
        public void SetFromKeyValueDictionary(IDictionary<string, string> keyValues)
        {
            // A missing key leaves the current value as it is, so a partial dictionary overrides
            // only the entries it contains.
            if (keyValues.TryGetValue("DictDbFileName", out string dictDbFileName))
            {
                DictDbFileName = dictDbFileName;
            }
            if (keyValues.TryGetValue("DictCacheSeconds", out string dictCacheSeconds))
            {
                // Convert.ToInt32 throws FormatException on non-numeric text and turns a null
                // value into 0.
                DictCacheSeconds = Convert.ToInt32(dictCacheSeconds);
            }

            if (keyValues.TryGetValue("DefaultStartingTime", out string defaultStartingTime))
            {
                DefaultStartingTime = defaultStartingTime;
            }
            if (keyValues.TryGetValue("StartingTime", out string startingTime))
            {
                StartingTime = startingTime;
            }

            // Each DbServer key sets its value only when present; DbServer is created here
            // when it does not exist yet.
            DbServer = DbServer ?? new MrDbServerInfo();
            if (keyValues.TryGetValue("DbServer.ConnectionString", out string connStr))
            {
                DbServer.ConnectionString = connStr;
            }

            if (keyValues.TryGetValue("DbServer.Host", out string dbHost))
            {
                DbServer.Host = dbHost;
            }
            if (keyValues.TryGetValue("DbServer.Port", out string dbPort))
            {
                // A port stored as 0 is accepted; BuildConnectionString maps it to 5432.
                DbServer.Port = Convert.ToInt32(dbPort);
            }
            if (keyValues.TryGetValue("DbServer.Database", out string dbDatabase))
            {
                DbServer.Database = dbDatabase;
            }
            if (keyValues.TryGetValue("DbServer.Username", out string dbUsername))
            {
                DbServer.Username = dbUsername;
            }
            if (keyValues.TryGetValue("DbServer.Password", out string dbPassword))
            {
                DbServer.Password = dbPassword;
            }
            // Unlike the other keys, a missing timeout key resets Timeout to 15 instead of keeping
            // the current value.
            if (keyValues.TryGetValue("DbServer.ConnectionTimeout", out string dbTimeout))
            {
                DbServer.Timeout = Convert.ToInt32(dbTimeout);
            }
            else
            {
                DbServer.Timeout = DEFAULT_CONNECTION_TIMEOUT;
            }
        }
    }

    /// <summary>
    /// 监测中心数据库服务器配置信息
    /// </summary>
    public class MrDbServerInfo
    {
        private const int DEFAULT_CONNECTION_TIMEOUT = 15;
        private const int DEFAULT_PORT = 5432;

        /// <summary>
        /// 数据库连接字符串。如果此项不为空、优先使用此配置项，其它字段忽略
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// 数据库服务器网络地址
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// 端口。默认 5432
        /// </summary>
        public int Port { get; set; } = DEFAULT_PORT;

        /// <summary>
        /// 数据库名
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// 登录用户名
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// 登录密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 连接超时时间 (单位：秒。默认 15 秒)
        /// </summary>
        public int? Timeout { get; set; } = DEFAULT_CONNECTION_TIMEOUT;

        /// <summary>
        /// 获取 Mr 数据库连接字符串
        /// </summary>
        /// <returns></returns>
        public string GetDbConnectionString()
        {
            // A non-empty ConnectionString is returned unchanged, and Host, Port and the other
            // fields are not used at all.
            if (string.IsNullOrEmpty(ConnectionString))
            {
                return BuildConnectionString();
            }
            return ConnectionString;
        }

        private string BuildConnectionString()
        {
            Npgsql.NpgsqlConnectionStringBuilder connStrBld = new Npgsql.NpgsqlConnectionStringBuilder();
            // Port 0 and Port 5432 both become 5432, so Port 0 yields 5432 while Port 5433 is kept
            // as 5433. Host is set the same way in both branches.
            if (Port == 0 || Port == DEFAULT_PORT)
            {
                connStrBld.Host = Host;
                connStrBld.Port = DEFAULT_PORT;
            }
            else
            {
                connStrBld.Host = Host;
                connStrBld.Port = Port;
            }

            connStrBld.Password = Password;
            connStrBld.Username = Username;
            connStrBld.Database = Database;
            // A null or zero timeout falls back to 15 seconds, while Timeout 30 gives a 30-second
            // connect timeout.
            if (Timeout != null && Timeout != 0)
            {
                connStrBld.Timeout = Timeout.Value;
            }
            else
            {
                connStrBld.Timeout = DEFAULT_CONNECTION_TIMEOUT;
            }
            // The builder writes out the values set above in Npgsql's key=value connection string
            // form.
            return connStrBld.ToString();
        }
    }
}
