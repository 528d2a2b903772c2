/*
 * Gives providers a SQLite factory for a database file in the Sys folder beside the executable,
 * and a helper that runs a SQL query into a new DataTable. The factory is created on first use and
 * then reused for every later query in the same instance.
 */
using Lanrevex.Data;
using Elledex.Convention.Services;
using Elledex.Sqlite;
using Elledex.Utils;

using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Elledex.Common
{
    public class BaseSQLiteProvider : BaseProvider
    {
        private SqliteTraditionalDbFactory _dbFactory;

        protected SqliteTraditionalDbFactory DbFactory
        {
            get
            {
                if (_dbFactory == null)
                {
                    // The path is joined with backslashes, so an executable in C:\App resolves to
                    // C:\App\Sys\dict.cdb.
                    var DbDataFile = Path.GetDirectoryName(Application.ExecutablePath) + "\\Sys\\dict.cdb";

                    var conString = $"XpoProvider=SQLite;Data Source=" + DbDataFile;

                    _dbFactory = new SqliteTraditionalDbFactory(conString);
                }
                return _dbFactory;
            }
        }

        /// <summary>
        /// The SQL text is passed to the adapter as given.
        /// </summary>
        protected DataTable GetDataBySql(string sql)
        {
            var adapter = DbFactory.BuildAdapter(sql);
            // A new table is built on each call, so callers never share result tables.
            var dataTable = new DataTable();
            adapter.Fill(dataTable);
            return dataTable;
        }
    }
}
