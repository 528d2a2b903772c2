/*
 * Supplies the SQL Server versions of the factory hooks. Each abstract New* method returns the
 * matching SqlClient object, and GetServerTime asks the server for its clock. Arguments arrive as
 * base types and are cast with "as", so a command, adapter, transaction or connection of another
 * provider reaches the SqlClient constructors as null.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace Lanrevex.Data.SqlServer
{
    public class SqlTraditionalDbFactory : BaseTraditionalDbFactory
    {
        /// <summary>
        /// 初始化 SqlTraditionalDbFactory 类的新实例。
        /// </summary>
        /// <param name="aConnection">数据库连接对象。</param>
        public SqlTraditionalDbFactory(SqlConnection aConnection) : base(aConnection) { }

        /// <summary>
        /// 初始化 SqlTraditionalDbFactory 类的新实例。
        /// </summary>
        /// <param name="aConnectionString">数据库连接字符串。</param>
        public SqlTraditionalDbFactory(string aConnectionString) : base(aConnectionString) { }

        /// <summary>
        /// 创建新的数据库连接。
        /// </summary>
        /// <param name="aConnectionString">数据库连接字符串。</param>
        protected override DbConnection NewDbConnection(string aConnectionString)
        {
            // Returns an unopened connection. The base string constructor stores it, and the
            // caller opens it.
            return new SqlConnection(aConnectionString);
        }

        /// <summary>
        /// 创建数据适配器。
        /// </summary>
        /// <param name="aCommand">查询（选择）命令。</param>
        /// <param name="aTrans">事务对象，如果指定此参数，则可进行包含更新数据的操作方法和查询记录计数的操作方法；否则，操作方法将只是简单地执行指定的命令语句。</param>
        /// <returns>返回创建的数据适配器对象。</returns>
        protected override DbDataAdapter NewDbDataAdapter(DbCommand aCommand, DbTransaction aTrans)
        {
            // A command that is not a SqlCommand becomes null here, giving an adapter with no
            // SelectCommand.
            SqlDataAdapter a = new SqlDataAdapter(aCommand as SqlCommand);

            // SetAdapterTransaction already ignores null, so this check only skips the call.
            if (aTrans != null)
                SetAdapterTransaction(a, aTrans);

            return a;
        }

        /// <summary>
        /// 创建新的数据库命令。
        /// </summary>
        /// <param name="aSqlText">命令语句。</param>
        /// <param name="aTrans">事务对象，如果指定此参数，则可进行包含更新数据的操作方法和查询记录计数的操作方法；否则，操作方法将只是简单地执行指定的命令语句。</param>
        protected override DbCommand NewDbCommand(string aSqlText, DbTransaction aTrans)
        {
            // Without a transaction the command uses the factory's held connection. With one, it
            // uses the transaction's own connection, because SqlClient requires a command's
            // transaction to belong to the command's connection.
            if (aTrans == null)
                return new SqlCommand(aSqlText, Connection as SqlConnection);
            else
                return new SqlCommand(aSqlText, aTrans.Connection as SqlConnection, aTrans as SqlTransaction);
        }

        /// <summary>
        /// 创建数据库命令生成器。
        /// </summary>
        /// <param name="aDataAdapter">需要生成命令的数据适配器对象。</param>
        protected override DbCommandBuilder NewDbCommandBuilder(DbDataAdapter aDataAdapter)
        {
            // The builder attaches to the adapter at construction. It then generates INSERT,
            // UPDATE and DELETE statements from the select command when Update runs, which needs
            // the select to return a key or unique column.
            return new SqlCommandBuilder(aDataAdapter as SqlDataAdapter);
        }

        /// <summary>
        /// 创建新的数据库参数。
        /// </summary>
        /// <param name="aParamName">参数名,SQL中的参数名称前必须附加相应的字符param。</param>
        /// <param name="aParamType">参数类型。</param>
        protected override DbParameter NewDbParameter(string aParamName, SqlDbType aParamType)
        {
            // The name and SqlDbType are passed straight to SqlParameter; no size, direction or
            // value is set here.
            return new SqlParameter(aParamName, aParamType);
        }

        /// <summary>
        /// 取服务器时间。
        /// </summary>
        /// <param name="aTrans">用于远程查询的事务</param>
        public override DateTime GetServerTime(DbTransaction aTrans)
        {
            // ExecuteScalar on SELECT getdate() returns the server's local time as a boxed
            // DateTime, so a direct cast works. The connection, or the transaction's connection,
            // must already be open.
            return (DateTime)NewSqlTextCommand("SELECT getdate()", aTrans).ExecuteScalar();
        }
    }
}
