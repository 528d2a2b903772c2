// 替身：Oracle.ManagedDataAccess.Client 没有可用的 .NET Framework 包，本机也没有 Oracle 服务器。
// 只含 MM.LisDataTransfer.Oracle 调用的成员，供它编译和加载；打开连接时抛出异常，说明此处没有 Oracle 客户端。
using System;
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : DbConnection
    {
        private ConnectionState _state = ConnectionState.Closed;

        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }
        public override string Database => string.Empty;
        public override string DataSource => new OracleConnectionStringBuilder(ConnectionString)["Data Source"]?.ToString();
        public override string ServerVersion => string.Empty;
        public override ConnectionState State => _state;

        public override void Open()
        {
            throw new NotSupportedException("Oracle client stand-in: no Oracle client or server is available here, the connection to " + DataSource + " cannot be opened.");
        }

        public override void Close()
        {
            _state = ConnectionState.Closed;
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new InvalidOperationException("The connection is not open.");
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OracleCommand(null, this);
        }
    }

    public sealed class OracleCommand : DbCommand
    {
        public OracleCommand(string commandText, OracleConnection connection)
        {
            CommandText = commandText;
            DbConnection = connection;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection => throw new NotSupportedException();
        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel()
        {
        }

        public override int ExecuteNonQuery() => throw NotOpen();
        public override object ExecuteScalar() => throw NotOpen();
        public override void Prepare() => throw NotOpen();
        protected override DbParameter CreateDbParameter() => throw new NotSupportedException();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => throw NotOpen();

        private static Exception NotOpen() => new InvalidOperationException("The connection is not open.");
    }

    public sealed class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter(string selectCommandText, OracleConnection connection)
        {
            SelectCommand = new OracleCommand(selectCommandText, connection);
        }
    }

    public sealed class OracleConnectionStringBuilder : DbConnectionStringBuilder
    {
        public OracleConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }
    }
}
