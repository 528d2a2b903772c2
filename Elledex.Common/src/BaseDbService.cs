/*
 * Adds a database helper service and a set of database connections to the base service. Each is
 * resolved from the static service container the first time its property is read, then kept in a
 * private field for later reads.
 */
using Elledex.Convention.Services;


namespace Elledex.Common
{
    public class BaseDbService : BaseService
    {
        private IDatabaseHelperService _dbHelper;

        private IDatabaseConnections _dbConnections;

        protected IDatabaseHelperService DbHelper
        {
            get
            {
                // If the container has not been initialized, the lookup throws before the field is
                // set, so a later read after initialization still resolves normally.
                if (_dbHelper == null)
                {
                    _dbHelper = ServiceProvider.GetService<IDatabaseHelperService>();
                }
                return _dbHelper;
            }
        }

        protected IDatabaseConnections DbConnections
        {
            get
            {
                if (_dbConnections == null)
                {
                    _dbConnections = ServiceProvider.GetService<IDatabaseConnections>();
                }
                return _dbConnections;
            }
        }
    }
}
