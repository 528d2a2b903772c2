/*
 * Provides a database-neutral ADO.NET layer. A subclass supplies connections, commands, adapters,
 * command builders and parameters through the abstract New* methods, and the public helpers
 * combine them into commands, update-capable adapters, table fills and batch execution. Commands
 * built here come from NewDbCommand, which binds them either to the single connection held in
 * _Connection or, when a transaction is passed, to whatever the provider override picks for that
 * transaction. Nothing here opens the held connection, so callers open it before ExecuteNonQuery
 * or ExecuteScalar, while adapter Fill handles a closed connection itself. Static members change
 * adapter commands in bulk and screen or escape query text.
 */
using System;
using System.Data.Common;
using System.Data;

namespace Lanrevex.Data
{
    /// <summary>
    /// 传统数据库相关操作
    /// </summary>
    public abstract class BaseTraditionalDbFactory
    {
        /// <summary>
        /// A constructor assigns this once and Connection exposes it read-only; the SQL Server
        /// NewDbCommand binds commands to it when no transaction is given. This class never opens,
        /// closes or disposes it, so the caller manages its state.
        /// </summary>
        private DbConnection _Connection;

        /// <summary>
        /// 创建新的数据库连接
        /// </summary>
        /// <param name="aConnectionString">数据库连接字符串</param>
        /// <returns>返回一个未打开的数据库连接对象</returns>
        protected abstract DbConnection NewDbConnection(string aConnectionString);

        /// <summary>
        /// 创建数据适配器对象
        /// </summary>
        /// <param name="aCommand">查询（选择）命令</param>
        /// <param name="aTrans">事务对象。如果指定此参数，则可进行包含
        /// 更新数据的操作方法和查询记录计数的操作方法；否则，操作方法
        /// 将只是简单地执行指定的命令语句；</param>
        /// <returns>返回创建的数据适配器对象</returns>
        protected abstract DbDataAdapter NewDbDataAdapter(DbCommand aCommand, DbTransaction aTrans);

        /// <summary>
        /// 创建新的数据库命令
        /// </summary>
        /// <param name="aSqlText">命令语句</param>
        /// <param name="aTrans">事务对象。如果指定此参数，则可进行包含
        /// 更新数据的操作方法和查询记录计数的操作方法；否则，操作方法
        /// 将只是简单地执行指定的命令语句；</param>
        protected abstract DbCommand NewDbCommand(string aSqlText, DbTransaction aTrans);

        /// <summary>
        /// 创建数据库命令生成器
        /// </summary>
        /// <param name="aDataAdapter">需要生成命令的数据适配器对象</param>
        protected abstract DbCommandBuilder NewDbCommandBuilder(DbDataAdapter aDataAdapter);

        /// <summary>
        /// 创建新的数据库参数
        /// </summary>
        /// <param name="aParamName">参数名,SQL中的参数名称前必须附加相应的字符param</param>
        /// <param name="aParamType">参数类型</param>
        protected abstract DbParameter NewDbParameter(string aParamName, SqlDbType aParamType);

        /// <summary>
        /// 取服务器时间
        /// </summary>
        /// <param name="aTrans">用于远程查询的事务</param>
        public abstract DateTime GetServerTime(DbTransaction aTrans);

        /// <summary>
        /// 数据库连接
        /// </summary>
        public DbConnection Connection
        {
            get
            {
                return this._Connection;
            }
        }

        /// <summary>
        /// 初始化 BaseTraditionalDbFactory 类的新实例
        /// </summary>
        /// <param name="aConnection">数据库连接对象</param>
        public BaseTraditionalDbFactory(DbConnection aConnection)
        {
            // The connection is stored as given, open or closed. GetServerTime and ExecuteSqlArray
            // need it open, while DbDataAdapter.Fill opens a closed connection and closes it again
            // itself.
            this._Connection = aConnection;
        }

        /// <summary>
        /// 初始化 BaseTraditionalDbFactory 类的新实例
        /// </summary>
        /// <param name="aConnectionString">数据库连接字符串</param>
        public BaseTraditionalDbFactory(string aConnectionString)
        {
            // The abstract NewDbConnection is called from the base constructor, so a subclass
            // override runs before the subclass constructor body and must not depend on anything
            // that body sets.
            this._Connection = NewDbConnection(aConnectionString);
        }

        /// <summary>
        /// 创建数据适配器对象
        /// </summary>
        /// <param name="aCommand">查询（选择）命令</param>
        /// <returns>返回创建的数据适配器对象</returns>
        protected DbDataAdapter NewDbDataAdapter(DbCommand aCommand)
        {
            // Passes a null transaction, so the provider adapter is created without one;
            // BuildAdapter(DbCommand, DbTransaction) uses this overload and attaches its
            // transaction afterwards.
            return NewDbDataAdapter(aCommand, (DbTransaction)null);
        }

        /// <summary>
        /// 创建数据适配器
        /// </summary>
        /// <param name="aSqlText">用于选择记录的语句</param>
        /// <param name="aTrans">事务对象。如果指定此参数，则可进行包含
        /// 更新数据的操作方法和查询记录计数的操作方法；否则，操作方法
        /// 将只是简单地执行指定的命令语句；</param>
        /// <returns>返回创建的数据适配器对象</returns>
        protected DbDataAdapter NewDbDataAdapter(string aSqlText, DbTransaction aTrans)
        {
            // The same transaction goes to both the command and the adapter factory, so the select
            // command is enlisted at creation and again if the provider applies it to the adapter.
            DbCommand s = NewDbCommand(aSqlText, aTrans);
            return NewDbDataAdapter(s, aTrans);
        }

        /// <summary>
        /// 创建数据适配器
        /// </summary>
        /// <param name="aSqlText">用于选择返回记录的语句</param>
        /// <returns>返回创建的数据适配器对象</returns>
        protected DbDataAdapter NewDbDataAdapter(string aSqlText)
        {
            // Because the first argument is a string, the null literal resolves to the (string,
            // DbTransaction) overload.
            return NewDbDataAdapter(aSqlText, null);
        }

        /// <summary>
        /// 创建包含指定语句的数据库命令
        /// </summary>
        /// <param name="aSqlText">SQL语句</param>
        protected DbCommand NewDbCommand(string aSqlText)
        {
            return NewDbCommand(aSqlText, (DbTransaction)null);
        }

        /// <summary>
        /// 建立可支持指定语句和当前命令构造器的数据适配器
        /// </summary>
        /// <param name="aSelectSqlText">用于选择记录的语句</param>
        /// <param name="aTrans">事务对象。如果指定此参数，则可进行包含
        /// 更新数据的操作方法和查询记录计数的操作方法；否则，操作方法
        /// 将只是简单地执行指定的命令语句；</param>
        public DbDataAdapter BuildAdapter(string aSelectSqlText, DbTransaction aTrans)
        {
            // The select command and the adapter are both created against aTrans before the
            // command builder is attached.
            DbCommand s = NewDbCommand(aSelectSqlText, aTrans);
            DbDataAdapter a = NewDbDataAdapter(s, aTrans);
            // The builder object is not kept. Constructing it binds it to the adapter, and that
            // binding is what lets Update on the returned adapter generate INSERT, UPDATE and
            // DELETE statements from the select statement.
            NewDbCommandBuilder(a);

            // Sets the transaction on each adapter command that is non-null at this point. With a
            // null aTrans the call returns at once and the commands keep what the provider gave
            // them.
            SetAdapterTransaction(a, aTrans);

            return a;
        }

        /// <summary>
        /// 建立可支持指定语句和当前命令构造器的数据适配器
        /// </summary>
        /// <param name="aSelectSqlText">用于选择记录的语句</param>
        public DbDataAdapter BuildAdapter(string aSelectSqlText)
        {
            return BuildAdapter(aSelectSqlText, (DbTransaction)null);
        }

        /// <summary>
        /// 建立可支持指定语句和当前命令构造器的数据适配器
        /// </summary>
        /// <param name="aDbCommand">用于选择记录的命令</param>
        /// <param name="aTrans">事务对象。如果指定此参数，则可进行包含
        /// 更新数据的操作方法和查询记录计数的操作方法；否则，操作方法
        /// 将只是简单地执行指定的命令语句；</param>
        public DbDataAdapter BuildAdapter(DbCommand aDbCommand, DbTransaction aTrans)
        {
            // Uses the no-transaction overload, so the caller's command keeps its own Connection;
            // any transaction is assigned to it afterwards.
            DbDataAdapter a = NewDbDataAdapter(aDbCommand);
            NewDbCommandBuilder(a);

            // A non-null aTrans overwrites aDbCommand.Transaction, which changes the caller's
            // command object.
            SetAdapterTransaction(a, aTrans);

            return a;
        }

        /// <summary>
        /// 建立可支持指定语句和当前命令构造器的数据适配器
        /// </summary>
        /// <param name="aDbCommand">用于选择记录的命令</param>
        public DbDataAdapter BuildAdapter(DbCommand aDbCommand)
        {
            return BuildAdapter(aDbCommand, (DbTransaction)null);
        }

        /// <summary>
        /// 创建包含指定语句的数据库命令
        /// </summary>
        /// <param name="aSqlText">SQL语句</param>
        /// <param name="aTrans">事务对象。如果指定此参数，则可进行包含
        /// 更新数据的操作方法和查询记录计数的操作方法；否则，操作方法
        /// 将只是简单地执行指定的命令语句；</param>
        public DbCommand NewSqlTextCommand(string aSqlText, DbTransaction aTrans)
        {
            // Public wrapper over the protected provider method. The command is returned
            // unexecuted, so the caller adds parameters and runs it.
            DbCommand s = NewDbCommand(aSqlText, aTrans);
            return s;
        }

        /// <summary>
        /// 创建包含指定语句的数据库命令
        /// </summary>
        /// <param name="aSqlText">SQL语句</param>
        public DbCommand NewSqlTextCommand(string aSqlText)
        {
            return this.NewSqlTextCommand(aSqlText, (DbTransaction)null);
        }

        /// <summary>
        /// 创建包含指定存储过程的数据库命令
        /// </summary>
        /// <param name="aProcName">存储过程名称</param>
        /// <param name="aTrans">事务对象。如果指定此参数，则可进行包含
        /// 更新数据的操作方法和查询记录计数的操作方法；否则，操作方法
        /// 将只是简单地执行指定的命令语句；</param>
        public DbCommand NewProcedureCommand(string aProcName, DbTransaction aTrans)
        {
            var s = NewDbCommand(aProcName, aTrans);
            // The procedure name is the CommandText. Switching CommandType makes the provider call
            // it as a stored procedure instead of sending it as a statement, and parameters added
            // later become its arguments.
            s.CommandType = CommandType.StoredProcedure;
            return s;
        }

        /// <summary>
        /// 创建包含指定存储过程的数据库命令
        /// </summary>
        /// <param name="aProcName">存储过程名称</param>
        public DbCommand NewProcedureCommand(string aProcName)
        {
            return NewProcedureCommand(aProcName, null);
        }

        /// <summary>
        /// 创建数据库参数
        /// </summary>
        /// <param name="aParamName">参数名</param>
        /// <param name="aParamType">参数类型</param>
        /// <param name="aParamValue">参数值</param>
        public DbParameter GetNewDbParameter(string aParamName, System.Data.SqlDbType aParamType, object aParamValue)
        {
            var p = NewDbParameter(aParamName, aParamType);
            // ADO.NET sends SQL NULL through DBNull.Value rather than C# null, so both forms are
            // mapped to DBNull.Value.
            if (aParamValue == null || aParamValue == DBNull.Value)
            {
                p.Value = DBNull.Value;
            }
            else
            {
                p.Value = aParamValue;
            }

            return p;
        }

        /// <summary>
        /// 创建数据库参数并将其加入到数据库命令中
        /// </summary>
        /// <param name="aCommand">数据库命令</param>
        /// <param name="aParamName">参数名</param>
        /// <param name="aParamType">参数类型</param>
        /// <param name="aParamValue">参数值</param>
        public DbParameter NewAndAddDbParameter(DbCommand aCommand, string aParamName, System.Data.SqlDbType aParamType, object aParamValue)
        {
            DbParameter p = GetNewDbParameter(aParamName, aParamType, aParamValue);
            // The parameter is added to the command and also returned, so the caller can set
            // Direction or Size, or read an output value after execution.
            aCommand.Parameters.Add(p);

            return p;
        }

        #region 一些常用操作

        /// <summary>
        /// 取服务器时间
        /// </summary>
        public DateTime GetServerTime()
        {
            // With a null transaction the provider runs its query on the held connection, which
            // must already be open.
            return this.GetServerTime(null);
        }

        /// <summary>
        /// 根据SQL语句将过滤记录的结果集填充数据表
        /// </summary>
        /// <param name="aSqlText">SQL语句</param>
        /// <param name="aDestTable">目标数据表</param>
        public void FillDataTableBySqlText(string aSqlText, DataTable aDestTable, DbTransaction aTrans)
        {
            // The command builder that BuildAdapter attaches is not used by a fill. Fill appends
            // rows to aDestTable and adds any columns it lacks, opening and then closing the
            // connection if it was closed.
            BuildAdapter(aSqlText, aTrans).Fill(aDestTable);
        }

        /// <summary>
        /// 根据SQL语句将过滤记录的结果集填充数据表
        /// </summary>
        /// <param name="aSqlText">SQL语句</param>
        /// <param name="aDestTable">目标数据表</param>
        public void FillDataTableBySqlText(string aSqlText, DataTable aDestTable)
        {
            BuildAdapter(aSqlText).Fill(aDestTable);
        }

        /// <summary>
        /// 批量执行一组SQL语句
        /// </summary>
        /// <param name="aSqlArray">SQL语句</param>
        /// <param name="aTrans">事务对象</param>
        public void ExecuteSqlArray(string[] aSqlArray, DbTransaction aTrans)
        {
            // Statements run one at a time in array order, each in its own command. An exception
            // stops the loop, and statements already run stay applied unless the caller rolls back
            // aTrans. An empty array does nothing.
            foreach (string sql in aSqlArray)
            {
                var ins_cmd = NewSqlTextCommand(sql, aTrans);
                // ExecuteNonQuery needs an open connection, so the caller opens Connection, or the
                // transaction's connection, first.
                ins_cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 批量执行一组SQL语句
        /// </summary>
        /// <param name="aSqlArray">SQL语句</param>
        public void ExecuteSqlArray(string[] aSqlArray)
        {
            ExecuteSqlArray(aSqlArray, null);
        }

        /// <summary>
        /// 设置数据适配器对象的所有数据操作对象的数据库连接
        /// </summary>
        public static void SetAdapterConnection(DbDataAdapter aDataAdapter, DbConnection aConnection)
        {
            // A null connection leaves the adapter untouched and does not clear its commands'
            // connections.
            if(aConnection == null)
                return;

            // Each of the four commands is checked on its own because an adapter may have any
            // subset of them set, often only SelectCommand.
            if (aDataAdapter.SelectCommand != null)
                aDataAdapter.SelectCommand.Connection = aConnection;
            if (aDataAdapter.UpdateCommand != null)
                aDataAdapter.UpdateCommand.Connection = aConnection;
            if (aDataAdapter.InsertCommand != null)
                aDataAdapter.InsertCommand.Connection = aConnection;
            if (aDataAdapter.DeleteCommand != null)
                aDataAdapter.DeleteCommand.Connection = aConnection;
        }

        /// <summary>
        /// 设置数据适配器对象的所有数据操作对象的事务
        /// </summary>
        public static void SetAdapterTransaction(DbDataAdapter aDataAdapter, DbTransaction aTrans)
        {
            // Null means no change, so this method cannot detach commands from a transaction.
            if (aTrans == null)
                return;

            if (aDataAdapter.SelectCommand != null)
                aDataAdapter.SelectCommand.Transaction = aTrans;
            if (aDataAdapter.InsertCommand != null)
                aDataAdapter.InsertCommand.Transaction = aTrans;
            if (aDataAdapter.UpdateCommand != null)
                aDataAdapter.UpdateCommand.Transaction = aTrans;
            if (aDataAdapter.DeleteCommand != null)
                aDataAdapter.DeleteCommand.Transaction = aTrans;
        }

        /// <summary>
        /// 设置数据适配器对象的所有数据操作对象的运行时限
        /// </summary>
        public static void SetAdapterTimeout(DbDataAdapter aDataAdapter, int aTimeout)
        {
            // There is no null check here. aTimeout is in seconds; ADO.NET treats 0 as no limit
            // and throws ArgumentException on a negative value.
            if (aDataAdapter.SelectCommand != null)
                aDataAdapter.SelectCommand.CommandTimeout = aTimeout;
            if (aDataAdapter.UpdateCommand != null)
                aDataAdapter.UpdateCommand.CommandTimeout = aTimeout;
            if (aDataAdapter.InsertCommand != null)
                aDataAdapter.InsertCommand.CommandTimeout = aTimeout;
            if (aDataAdapter.DeleteCommand != null)
                aDataAdapter.DeleteCommand.CommandTimeout = aTimeout;
        }

        #endregion 一些常用操作

        #region 静态方法

        /// <summary>
        /// 是否为注入验证方式
        /// </summary>
        public static bool QueryValueIsSecuritiy(string aQueryValue)
        {
            // Tokens are matched as lowercase substrings. Most end with a space, so they match a
            // keyword followed by a space. The last three match a quote, a semicolon or a comment
            // marker anywhere in the value.
            String[] strSafeCheck = { 
            "exec ", //执行动态查询，仅限存储过程和扩展存储过程
            "execute ", //执行动态查询，仅限存储过程和扩展存储过程
            "select ", //从数据库检索数据、创建游标 (DECLARE CURSOR) 以及为局部变量赋值
            "drop ", //除去约束、默认值、数据库存储空间和程序对象等
            "alter ", //创建、修改除去数据结构，特别是修改数据的结构
            "exists ", //检查数据的存在
            "union ", //结合两个或两个以上查询的结果
            "and ",//逻辑运算后返回bool值
            "or ",//逻辑运算后返回bool值
            "xor ",//逻辑运算后返回bool值
            "order ",//按照字段排序
            "mid ",//截取字符串函数
            "asc ",//返回字段顺序
            "xp_cmdshell ",//SqlServer的本地命令
            "insert ",//插入信息
            "update ",//更新信息
            "delete ",//删除数据的语句
            "join ",//多表联合查询
            "declare ",//局部变量参数
            "chr ",//ASCII码中最后一个数值
            "char ",//获取字符
            "sp_oacreate ",//SqlServer创建OLE的方法
            "master ",//Sql特有的master数据库
            "truncate ",//删除数据表试图，并清空表
            "wscript.shell ",//弱密码环境下运行爆破的程序
            "xp_regwrite ",//注册表中写入操作
            "'",
            ";",
            "--",
            };
            // Null or empty input skips the scan and returns true.
            if (!String.IsNullOrEmpty(aQueryValue))
            {
                // Trim and ToLower make the match case-insensitive. For example, "Tom AND Jerry"
                // becomes "tom and jerry", which contains "and ", so the method returns false.
                string qv = aQueryValue.Trim().ToLower();
                foreach (string str in strSafeCheck)
                {
                    // The first matching token ends the scan; for example, "O'Brien" fails on the
                    // single quote.
                    if (qv.Contains(str))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 查询字段值安全化
        /// </summary>
        /// <param name="aQueryValue">要进行安全化的查询字段值</param>
        /// <returns>返回安全化处理后的字段值</returns>
        public static string QueryValueSecuritization(string aQueryValue)
        {
            // Null and empty strings come back unchanged, so callers need no separate check.
            // Otherwise each quote is doubled, turning "O'Brien" into "O''Brien".
            if (string.IsNullOrEmpty(aQueryValue))
                return aQueryValue;

            //SQL字符串中的单引号必须转成两个单引号
            return aQueryValue.Replace("'", "''");
        }

        #endregion 静态方法
    }
}
