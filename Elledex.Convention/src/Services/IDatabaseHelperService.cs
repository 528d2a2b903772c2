/*
 * Low-level database helper built on ADO.NET interfaces. It builds connection strings, commands
 * and adapters, reads rows into new or existing DataTables, writes DataSet or DataTable contents
 * back, creates tables and runs non-query or scalar SQL. Most operations come in a pair, with and
 * without an IDbTransaction, so callers can take part in a transaction they already hold.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Elledex.Convention.Services
{
    public interface IDatabaseHelperService
    {
        /// <summary>
        /// The connection string is built from a variable-length list of string parts.
        /// </summary>
        string BuildDbConnectionString(params string[] parameters);

        IDbConnection Open(string connectionString);

        DataTable GetData(string sqlText, IDbConnection connection);

        DataTable GetData(string sqlText, IDbConnection connection, IDbTransaction transaction);

        /// <summary>
        /// Runs a command the caller has already set up, for example one made by BuildDbCommand.
        /// </summary>
        DataTable GetData(IDbCommand dbCommand);

        /// <summary>
        /// Fills the table the caller passes in and returns a DataTable, unlike GetData, which
        /// takes no table.
        /// </summary>
        DataTable Fill(string sqlText, DataTable dataTable, IDbConnection connection);

        DataTable Fill(string sqlText, DataTable dataTable, IDbConnection connection, IDbTransaction transaction);

        void WriteDataToDb(DataSet data, IDbConnection connection);

        void WriteDataToDb(DataSet data, IDbConnection connection, IDbTransaction transaction);

        /// <summary>
        /// These overloads take the target table name explicitly; the overloads without one leave
        /// the name to the implementation.
        /// </summary>
        void WriteDataToDb(DataTable dataSource, string tableName, IDbConnection connection, IDbTransaction transaction);

        void WriteDataToDb(DataTable dataSource, string tableName, IDbConnection connection);

        void WriteDataToDb(DataTable data, IDbConnection connection);

        void WriteDataToDb(DataTable data, IDbConnection connection, IDbTransaction transaction);

        /// <summary>
        /// The transaction parameter defaults to null, so one overload covers both the plain and
        /// the transactional case.
        /// </summary>
        IDbCommand BuildDbCommand(string sqlText, IDbConnection connection, IDbTransaction transaction = null);

        DbDataAdapter BuildDataAdapter(IDbCommand command);

        DbDataAdapter BuildDataAdapter(string sqlText, IDbConnection connection);

        DbDataAdapter BuildDataAdapter(string sqlText, IDbConnection connection, IDbTransaction transaction);

        void CreateTable(string tableName, DataTable data, IDbConnection connection, IDbTransaction transaction);

        int ExecuteSql(string sqlText, IDbConnection connection);

        int ExecuteSql(string sqlText, IDbConnection connection, IDbTransaction transaction);

        /// <summary>
        /// The scalar result is typed long, so the query should yield an integral value.
        /// </summary>
        long ExecuteScalar(string sqlText, IDbConnection connection);

        long ExecuteScalar(string sqlText, IDbConnection connection, IDbTransaction transaction);

        /// <summary>
        /// Reads the current time over the given connection, either as a DateTime or, in the String
        /// variants, as text.
        /// </summary>
        DateTime GetCurrentTimeStamp(IDbConnection connection);

        DateTime GetCurrentTimeStamp(IDbConnection connection, IDbTransaction transaction);

        string GetCurrentTimeStampString(IDbConnection connection);

        string GetCurrentTimeStampString(IDbConnection connection, IDbTransaction transaction);

        /// <summary>
        /// Maps a DataColumn to a database type name string.
        /// </summary>
        string DecodeColumnDbType(DataColumn col);
    }
}
