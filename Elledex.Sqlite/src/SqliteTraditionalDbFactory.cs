/*
 * Supplies SQLite-specific connections, commands, adapters, command builders and parameters to the
 * BaseTraditionalDbFactory workflow. It does this by overriding the base class's factory methods.
 * Server time is read through SqliteHelper.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using Lanrevex.Data;

namespace Elledex.Sqlite
{
	public class SqliteTraditionalDbFactory : BaseTraditionalDbFactory
	{
		public SqliteTraditionalDbFactory( SQLiteConnection aConnection )
            : base( aConnection )
		{
		}

		public SqliteTraditionalDbFactory( string aConnectionString )
            : base( aConnectionString )
		{
		}

		protected override DbConnection NewDbConnection( string aConnectionString )
		{
			return new SQLiteConnection( aConnectionString );
		}

		protected override DbDataAdapter NewDbDataAdapter(DbCommand aCommand,DbTransaction aTrans)
		{
            // The cast yields null when the command is not a SQLiteCommand.
            SQLiteDataAdapter ret = new SQLiteDataAdapter( aCommand as SQLiteCommand );
			
			if ( aTrans != null )
			{
				BaseTraditionalDbFactory.SetAdapterTransaction( ret, aTrans );
			}
			
			return ret;
		}

        protected override DbCommand NewDbCommand( string aSqlText, DbTransaction aTrans )
        {
            // With a transaction, the command runs on the transaction's connection, so command and
            // transaction always share a connection. Without one, it uses the factory's own
            // Connection.
            return aTrans == null ?
                new SQLiteCommand( aSqlText, Connection as SQLiteConnection ) :
                new SQLiteCommand( aSqlText, aTrans.Connection as SQLiteConnection, aTrans as SQLiteTransaction );
        }

		protected override DbCommandBuilder NewDbCommandBuilder( DbDataAdapter aDataAdapter )
		{
            return new SQLiteCommandBuilder( aDataAdapter as SQLiteDataAdapter );
		}

        protected override DbParameter NewDbParameter( string aParamName, SqlDbType aParamType )
        {
            // SqlParameter 给出与 SqlDbType 对应的 DbType
            return new SQLiteParameter( aParamName, new System.Data.SqlClient.SqlParameter { SqlDbType = aParamType }.DbType );
        }
		
		/// <summary>
		/// Local time, as SqliteHelper.GetCurrentTimeStamp gives it.
		/// </summary>
		public override DateTime GetServerTime(DbTransaction aTrans)
		{
			// Reads the time on the transaction's connection when one is given, and otherwise on
			// the factory's Connection.
			return SqliteHelper.GetCurrentTimeStamp( ( aTrans?.Connection ?? Connection ) as SQLiteConnection, aTrans as SQLiteTransaction );
		}
	}
}
