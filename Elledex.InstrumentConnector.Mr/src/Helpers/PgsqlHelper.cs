/*
 * Static helpers that run SQL on a PostgreSQL connection through Npgsql and return the results as
 * DataTable or DateTime values. Each short overload passes a null transaction to its full form, so
 * one code path serves both transactional and plain use. GetData and Fill read through
 * BuildDataAdapter and DataAdapter.Fill, while FastGetData uses a data reader and DataTable.Load.
 */
using Npgsql;
using System;
using System.Data;

namespace Elledex.InstrumentConnector.Mr.Helpers
{
    /// <summary>
    /// PostgreSQL 数据库操作辅助类
    /// </summary>
    public static class PgsqlHelper
    {
        /// <summary>
        /// 获取 PostgreSQL 数据库服务器当前时间 (CURRENT_TIMESTAMP)
        /// </summary>
        /// <param name="pgsqlConn">PgSQL连接属性</param>
        /// <returns></returns>
        public static DateTime GetCurrentTimeStamp(this NpgsqlConnection pgsqlConn)
        {
            // The time comes from the database server's clock, not this machine's; ExecuteScalar
            // returns the single value and Convert.ToDateTime unboxes it.
            NpgsqlCommand cmd = new NpgsqlCommand("SELECT CURRENT_TIMESTAMP", pgsqlConn);
            return Convert.ToDateTime(cmd.ExecuteScalar());
        }

        /// <summary>
        /// 获取 PostgreSQL 数据库服务器当前时间 (CURRENT_TIMESTAMP)
        /// </summary>
        /// <param name="pgsqlTrans"></param>
        /// <returns></returns>
        public static DateTime GetCurrentTimeStamp(NpgsqlTransaction pgsqlTrans)
        {
            // The command runs on the transaction's own connection and is enlisted in it, so the
            // query sees the transaction's state.
            NpgsqlCommand cmd = new NpgsqlCommand("SELECT CURRENT_TIMESTAMP", pgsqlTrans.Connection, pgsqlTrans);
            return Convert.ToDateTime(cmd.ExecuteScalar());
        }

        /// <summary>
        /// 从 PgSQL 数据库读取数据。
        /// </summary>
        /// <param name="sqlText">SQL 命令文本</param>
        /// <param name="connection">连接属性</param>
        /// <returns></returns>
        public static DataTable GetData(string sqlText, NpgsqlConnection connection)
        {
            return GetData(sqlText, connection, null);
        }

        /// <summary>
        /// 从 PgSQL 数据库读取数据。
        /// </summary>
        /// <param name="sqlText">SQL 命令文本</param>
        /// <param name="connection">连接属性</param>
        /// <param name="transaction">数据库事务实例</param>
        /// <returns></returns>
        public static DataTable GetData(string sqlText, NpgsqlConnection connection, NpgsqlTransaction transaction)
        {
            // DataAdapter.Fill opens a closed connection for the call and closes it again, so the
            // caller need not open it first.
            NpgsqlDataAdapter dataAdap = BuildDataAdapter(sqlText, connection, transaction);
            DataTable dataTbl = new DataTable();
            dataAdap.Fill(dataTbl);
            return dataTbl;
        }

        public static DataTable FastGetData(string sqlText, NpgsqlConnection connection)
        {
            return FastGetData(sqlText, connection, null);
        }

        public static DataTable FastGetData(string sqlText, NpgsqlConnection connection, NpgsqlTransaction transaction)
        {
            // The command is disposed once the table is loaded; the returned DataTable keeps its
            // own copy of the rows.
            using (var cmd = new NpgsqlCommand(sqlText, connection, transaction))
            {
                return FastGetData(cmd);
            }
        }

        public static DataTable FastGetData(this NpgsqlCommand sqlCmd)
        {
            // Unlike the adapter path, ExecuteReader needs an already open connection; the reader
            // is disposed after Load has read every row, and the command stays owned by the
            // caller.
            using (var sqlReader = sqlCmd.ExecuteReader())
            {
                DataTable targetTable = new DataTable();
                targetTable.Load(sqlReader);
                return targetTable;
            }
        }

        public static DataTable Fill(string sqlText, DataTable dataTable, NpgsqlConnection connection)
        {
            return Fill(sqlText, dataTable, connection, null);
        }

        public static DataTable Fill(string sqlText, DataTable dataTable, NpgsqlConnection connection, NpgsqlTransaction transaction)
        {
            // Rows go into the caller's own table, so a null table is rejected at once with a
            // generic Exception.
            if (dataTable == null)
            {
                throw new Exception("参数 dataTable 不能为 null。");
            }

            var dataAdap = BuildDataAdapter(sqlText, connection, transaction);
            // Rows are added to what the table already holds; when the table has a primary key,
            // rows with matching keys are updated in place.
            dataAdap.Fill(dataTable);
            return dataTable;
        }

        public static NpgsqlDataAdapter BuildDataAdapter(NpgsqlCommand sqlCmd)
        {
            var dataAdap = new NpgsqlDataAdapter(sqlCmd);
            // Constructing the builder attaches it to the adapter, so DataAdapter.Update can
            // derive insert, update and delete statements from the select.
            var cmdBuilder = new NpgsqlCommandBuilder(dataAdap);
            return dataAdap;
        }

        public static NpgsqlDataAdapter BuildDataAdapter(string sqlText, NpgsqlConnection connection)
        {
            return BuildDataAdapter(sqlText, connection, null);
        }

        public static NpgsqlDataAdapter BuildDataAdapter(string sqlText, NpgsqlConnection connection, NpgsqlTransaction transaction)
        {
            var dataAdap = new NpgsqlDataAdapter(sqlText, connection);
            var cmdBuilder = new NpgsqlCommandBuilder(dataAdap);

            // 如果事务存在，绑定到适配器
            if (transaction != null)
            {
                // Each command gets the transaction only if the adapter holds it, so a command
                // that was never created is skipped.
                if (dataAdap.SelectCommand != null)
                    dataAdap.SelectCommand.Transaction = transaction;
                if (dataAdap.InsertCommand != null)
                    dataAdap.InsertCommand.Transaction = transaction;
                if (dataAdap.UpdateCommand != null)
                    dataAdap.UpdateCommand.Transaction = transaction;
                if (dataAdap.DeleteCommand != null)
                    dataAdap.DeleteCommand.Transaction = transaction;
            }

            return dataAdap;
        }
    }
}
