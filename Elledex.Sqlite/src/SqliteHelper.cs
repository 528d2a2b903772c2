/*
 * Static helpers for SQLite database files and ADO.NET work on an open connection: creating and
 * deleting the file, opening a connection, reading query results into DataTables, running
 * non-query SQL and copying DataTables into new tables. Most operations have an overload that
 * takes a SQLiteTransaction; the shorter overload passes null, so the command runs outside any
 * transaction. WriteDataToDb runs CreateTable, then BuildDataAdapter, then the adapter's Update.
 * Callers own every connection and transaction they pass in, and the one Open returns.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using System.Data.SQLite;

namespace Elledex.Sqlite
{
    public static class SqliteHelper
    {
        /// <summary>
        /// Returns 0 when the file is created, 1 when a file already exists at that path (it is
        /// left unchanged), and 2 when creation throws.
        /// </summary>
        public static int CreateDatabase( string dbFileName )
        {
            if ( System.IO.File.Exists( dbFileName ) )
            {
                return 1;
            }

            try
            {
                SQLiteConnection.CreateFile( dbFileName );
                return 0;
            }
            catch ( Exception )
            {
                return 2;
            }
        }

        /// <summary>
        /// Uses the same codes as CreateDatabase: 0 deleted, 1 no such file, 2 the delete threw
        /// (for example, the file is still open).
        /// </summary>
        public static int RemoveDatabase( string dbFileName )
        {
            if ( !System.IO.File.Exists( dbFileName ) )
            {
                return 1;
            }

            try
            {
                System.IO.File.Delete( dbFileName );
                return 0;
            }
            catch ( Exception )
            {
                return 2;
            }
        }

        /// <summary>
        /// The builder builds the connection string, so the path becomes its DataSource value. The
        /// connection comes back already open, and the caller must close it.
        /// </summary>
        public static SQLiteConnection Open( string dbFileName )
        {
            SQLiteConnection _conn = new SQLiteConnection(  new SQLiteConnectionStringBuilder() { DataSource = dbFileName }.ToString() );
            _conn.Open();

            return _conn;
        }

        public static DataTable GetData(
            string sqlText, 
            SQLiteConnection connection
            )
        {
            return GetData( 
                        sqlText,
                        connection,
                        null
                        );
        }

        /// <summary>
        /// Fills the table through an adapter from BuildDataAdapter, so a command builder is
        /// attached to it. Column types come from the query result.
        /// </summary>
        public static DataTable GetData(
            string sqlText, 
            SQLiteConnection connection, 
            SQLiteTransaction transaction
            )
        {
            SQLiteDataAdapter _adapter = BuildDataAdapter( sqlText, connection, transaction );

            DataTable _dataTable = new DataTable();

            _adapter.Fill( _dataTable );

            return _dataTable;
        }

        public static DataTable FastGetData(
            string sqlText, 
            SQLiteConnection connection
            )
        {
            return FastGetData( 
                        sqlText,
                        connection,
                        null
                        );
        }

        /// <summary>
        /// The command is disposed when the call returns. The returned DataTable holds its own copy
        /// of the rows, so it stays usable after that.
        /// </summary>
        public static DataTable FastGetData(
            string sqlText,
            SQLiteConnection connection,
            SQLiteTransaction transaction
            )
        {
            using ( SQLiteCommand sqlCmd = new SQLiteCommand( sqlText, connection, transaction ) )
			{
				return FastGetData( sqlCmd );
			}
        }

        /// <summary>
        /// Reads the results with a data reader and DataTable.Load, with no adapter or command
        /// builder. The reader is disposed before the method returns.
        /// </summary>
        public static DataTable FastGetData( SQLiteCommand sqlCmd )
        {
            using ( SQLiteDataReader reader = sqlCmd.ExecuteReader() )
            {
                DataTable _dataTable = new DataTable();

                _dataTable.Load(reader);

                return _dataTable;
            }
        }

        public static DataTable Fill( 
            string sqlText, 
            DataTable dataTable, 
            SQLiteConnection connection 
            )
        {
            return Fill( 
                        sqlText, 
                        dataTable,
                        connection,
                        null
                        );
        }

        /// <summary>
        /// Appends rows to a table the caller supplies and returns that same instance. A null table
        /// is rejected before any SQL runs.
        /// </summary>
        public static DataTable Fill( 
            string sqlText, 
            DataTable dataTable, 
            SQLiteConnection connection, 
            SQLiteTransaction transaction
            )
        {
            if ( dataTable == null )
            {
                throw new Exception( "参数 dataTable 不能为 null。" );
            }

            SQLiteDataAdapter _adapter = BuildDataAdapter( sqlText, connection, transaction );

            _adapter.Fill( dataTable );

            return dataTable;
        }

        public static void WriteDataToDb( 
            DataSet data, 
            SQLiteConnection dbConnection
            )
        {
            WriteDataToDb( 
                            data, 
                            dbConnection,
                            null
                            );
        }

        /// <summary>
        /// Writes each table in the set to a database table of the same name, in index order. A
        /// failure stops the loop, and tables written before it stay written.
        /// </summary>
        public static void WriteDataToDb( 
            DataSet data, 
            SQLiteConnection connection, 
            SQLiteTransaction transaction
            )
        {
            // process every table
            for ( int i = 0; i < data.Tables.Count; i++ )
            {
                DataTable dataSource = data.Tables[ i ];
                WriteDataToDb( dataSource, dataSource.TableName, connection, transaction );
            }
        }

        public static void WriteDataToDb( 
            DataTable dataSource, 
            string tableName, 
            SQLiteConnection connection, 
            SQLiteTransaction transaction
            )
        {
            // A null or empty name falls back to the DataTable's own TableName.
            tableName = string.IsNullOrEmpty( tableName ) ? dataSource.TableName : tableName;

            // CREATE TABLE is issued without IF NOT EXISTS, so a table with this name must not
            // already exist. If it does, this step throws and no rows are written.
            CreateTable( tableName, dataSource, connection, transaction ); // create table

            // WHERE 1=0 returns no rows and fetches only the new table's schema. That gives an
            // empty table with matching columns, and the command builder can derive an INSERT from
            // it.
            SQLiteDataAdapter _adapter = BuildDataAdapter( "SELECT * FROM " + QuoteIdentifier( tableName ) + " WHERE 1=0" , connection, transaction );

            DataTable dataTable = new DataTable();
            _adapter.Fill( dataTable );
            for ( int i = 0; i < dataSource.Rows.Count; i++ )
            {
                // ItemArray copies values by column position. This lines up because CreateTable
                // declared the columns in the source's order. The copied rows are in the Added
                // state.
                dataTable.Rows.Add( dataSource.Rows[ i ].ItemArray );
            }
            
            // Update sends one INSERT for each Added row, using the command generated by the
            // attached command builder.
            _adapter.Update( dataTable );   // write data
        }

        public static void WriteDataToDb( 
            DataTable dataSource, 
            string tableName, 
            SQLiteConnection connection 
            )
        {
            WriteDataToDb( 
                            dataSource, 
                            tableName, 
                            connection,
                            null
                            );
        }

        public static void WriteDataToDb( DataTable data, SQLiteConnection connection )
        {
            WriteDataToDb(
                            data,
                            data.TableName, 
                            connection
                            );
        }

        public static void WriteDataToDb( DataTable data, SQLiteConnection connection, SQLiteTransaction transaction )
        {
            WriteDataToDb( 
                            data,
                            data.TableName, 
                            connection, 
                            transaction
                            );
        }

        /// <summary>
        /// Constructing the SQLiteCommandBuilder ties it to the adapter, even though the object is
        /// not kept. Update then uses it to generate INSERT, UPDATE and DELETE commands from the
        /// select command.
        /// </summary>
        public static SQLiteDataAdapter BuildDataAdapter( SQLiteCommand sqlCmd )
        {
            SQLiteDataAdapter _adapter = new SQLiteDataAdapter( sqlCmd );
            new SQLiteCommandBuilder( _adapter );
            return _adapter;
        }

        public static SQLiteDataAdapter BuildDataAdapter( string sqlText, SQLiteConnection connection )
        {
            return BuildDataAdapter( sqlText, connection, null );
        }

        public static SQLiteDataAdapter BuildDataAdapter( 
            string sqlText, 
            SQLiteConnection connection,
            SQLiteTransaction transaction
            )
        {
            SQLiteDataAdapter _adapter = new SQLiteDataAdapter( sqlText, connection );
            new SQLiteCommandBuilder( _adapter );

            // The transaction is set on each of the adapter's commands that is non-null at this
            // point.
            if ( transaction != null )
            {
                if ( _adapter.SelectCommand != null ) _adapter.SelectCommand.Transaction = transaction;
                if ( _adapter.InsertCommand != null ) _adapter.InsertCommand.Transaction = transaction;
                if ( _adapter.UpdateCommand != null ) _adapter.UpdateCommand.Transaction = transaction;
                if ( _adapter.DeleteCommand != null ) _adapter.DeleteCommand.Transaction = transaction;
            }

            return _adapter;
        }

        // create table
        private static void CreateTable( 
            string tableName,
            DataTable data,
            SQLiteConnection connection, 
            SQLiteTransaction transaction
            )
        {
            // Builds a comma-separated list of column definitions. For example, columns Id (Int32)
            // and Name (String) give "Id" int, "Name" text.
            StringBuilder _sbField = new StringBuilder();

            for ( int colIndex = 0; colIndex < data.Columns.Count; colIndex++ )
            {
                DataColumn _column = data.Columns[ colIndex ];

                string _fieldDef = QuoteIdentifier( _column.ColumnName ) + " " + DecodeColumnDbType( _column );
                if ( colIndex == 0 )
                {
                    _sbField.Append( _fieldDef );
                }
                else
                {
                    _sbField.Append( ", " + _fieldDef );
                }
            }

            ExecuteSql( 
                        string.Format( "CREATE TABLE {0} ({1})", QuoteIdentifier( tableName ), _sbField )
                        , connection
                        , transaction
                        );
        }

        private static string QuoteIdentifier( string name )
        {
            // Wraps the name in double quotes and doubles any embedded quote. For example, ab"c
            // becomes "ab""c", and null becomes "".
            return "\"" + ( name ?? string.Empty ).Replace( "\"", "\"\"" ) + "\"";
        }

        // decode columntype to database field type
        private static string DecodeColumnDbType( DataColumn col )
        {
            // Matches on the lowercased CLR type name. Int32 gives "int32" and maps to int, Double
            // maps to real, and DateTime maps to text. Types not listed, such as Decimal or
            // Boolean, fall to text.
            switch ( col.DataType.Name.ToLower() )
            {
                case "string":
                case "char":
                    return "text";
                case "date":
                case "datetime":
                    return "text";
                case "long":
                case "byte":
                case "int":
                case "int32":
                case "int64":
                case "short":
                    return "int";
                case "double":
                case "float":
                    return "real";
                default:
                    return "text";
            }
        }

        public static int ExecuteSql( string sqlText, SQLiteConnection connection )
        {
            // Returns the row count that ExecuteNonQuery reports.
            SQLiteCommand _cmd = new SQLiteCommand( sqlText, connection );
            return _cmd.ExecuteNonQuery();
        }

        public static int ExecuteSql(
            string sqlText,
            SQLiteConnection connection,
            SQLiteTransaction transaction
            )
        {
            SQLiteCommand _cmd = new SQLiteCommand( sqlText, connection, transaction );
            return _cmd.ExecuteNonQuery();
        }

        // 返回当前服务器时间，适用于SQLite
        public static DateTime GetCurrentTimeStamp( SQLiteConnection connection )
        {
            return GetCurrentTimeStamp( connection, null );
        }

        // 返回当前服务器时间，适用于SQLite
        public static DateTime GetCurrentTimeStamp( SQLiteConnection connection, SQLiteTransaction transaction )
        {
            // DATETIME() yields the current UTC time as text, and the 'localtime' modifier
            // converts it to local time. Convert.ToDateTime then parses that text.
            string _sql = "SELECT DATETIME(DATETIME(), 'localtime');";
            return Convert.ToDateTime( new SQLiteCommand( _sql, connection, transaction ).ExecuteScalar() );
        }

        public static ArrayList GetTables( SQLiteConnection dbConnection )
        {
            ArrayList ret = new ArrayList();

            // sqlite_master holds one row for each schema object. Filtering on type 'table' keeps
            // only tables, and the result is sorted by name.
            string _sql = "SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY 1";
            DataTable _dt = FastGetData( _sql, dbConnection );

            foreach ( DataRow dr in _dt.Rows )
            {
                ret.Add( dr.ItemArray[ 0 ].ToString() );
            }

            return ret;
        }
    }
}
