/*
 * Keeps the single DbContext passed in and returns that same instance on every call, so all
 * repositories built on one factory share a change tracker.
 */
using System.Data.Entity;

namespace Lanrevex.Data.EntityFramework
{
    public class DatabaseFactory : IDatabaseFactory
    {
        #region Data Members

        private DbContext _dbContext;

        #endregion


        public DatabaseFactory(DbContext aDataContext)
        {
            _dbContext = aDataContext;
        }

        #region Methods

        public DbContext GetDbContext()
        {
            return _dbContext;
        }

        public void Dispose()
        {
            if (_dbContext != null)
            {
                _dbContext.Dispose();
                // Cleared so that a second Dispose does nothing; after disposal GetDbContext
                // returns null.
                _dbContext = null;
            }
        }

        #endregion
    }
}
