/*
 * Generic Entity Framework data access for any entity class, reached through the set that
 * GetEntity takes from the factory's context. Find, Get, GetAsync, GetMany and GetAll read data,
 * while Add, Update, Detech and Delete only change what the context tracks. Nothing reaches the
 * database until Save or SaveAsync calls SaveChanges, so callers stage their changes first and
 * then save once.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Lanrevex.Data.Linq;
using Lanrevex.Data.Linq.Expressions;

namespace Lanrevex.Data.EntityFramework
{
    public class BaseRepository : IBaseRepository
    {
        #region Properities

        protected IDatabaseFactory DatabaseFactory { get; private set; }

        /// <summary>
        /// Fetched from the factory on each read rather than stored, so it follows whatever context
        /// the factory returns at that moment.
        /// </summary>
        public DbContext Context
        {
            get { return DatabaseFactory.GetDbContext(); }
        }

        #endregion

        public BaseRepository(IDatabaseFactory aDatabaseFactory)
        {
            DatabaseFactory = aDatabaseFactory;
        }

        /// <summary>
        /// Find checks already tracked entities before querying by primary key values, and gives
        /// null when no row matches.
        /// </summary>
        public T Find<T>(params object[] aKeyValues)
            where T : class
        {
            return GetEntity<T>().Find(aKeyValues);
        }

        public void Add<T>(T aEntity)
            where T : class
        {
            GetEntity<T>().Add(aEntity);
        }

        public void Delete<T>(T aEntity)
            where T : class
        {
            GetEntity<T>().Remove(aEntity);
        }

        public void Delete<T>(Expression<Func<T, bool>> aWhere)
            where T : class
        {
            // ToArray runs the query to the end before any entity is removed, and each match is
            // only marked deleted until Save.
            IEnumerable<T> lObjects = GetEntity<T>().Where(aWhere).ToArray();
            foreach (T obj in lObjects)
            {
                Delete(obj);
            }
        }

        public void Detech<T>(T aEntity)
            where T : class
        {
            // The context stops tracking the entity, so later saves ignore any changes made to it.
            Context.Entry(aEntity).State = EntityState.Detached;
        }

        public T Get<T>(Expression<Func<T, bool>> aWhereExpression)
            where T : class
        {
            return GetEntity<T>().AsExpandable().Where(aWhereExpression).FirstOrDefault();
        }

        public async Task<T> GetAsync<T>(Expression<Func<T, bool>> aWhereExpression)
            where T : class
        {
            return await GetEntity<T>().AsExpandable().Where(aWhereExpression).FirstOrDefaultAsync();
        }

        public IQueryable<T> GetAll<T>()
            where T : class
        {
            Expression<Func<T, bool>> lExpression = ExpressionHelper.True<T>();
            return GetMany(lExpression);
        }

        public IQueryable<T> GetMany<T>(Expression<Func<T, bool>> aWhereExpression)
            where T : class
        {
            // The query is deferred and runs only when the caller enumerates it, so it can still
            // be filtered or paged.
            return GetEntity<T>().AsExpandable().Where(aWhereExpression);
        }

        public void Update<T>(T aEntity)
            where T : class
        {
            // Attach makes the context track the entity as unchanged, and setting Modified
            // afterwards makes SaveChanges write all of its properties.
            GetEntity<T>().Attach(aEntity);
            Context.Entry(aEntity).State = EntityState.Modified;
        }

        public int Save()
        {
            try
            {
                // Returns the number of state entries written to the database.
                return Context.SaveChanges();
            }

            catch (DbEntityValidationException ex)
            {
                throw ex;
            }
        }

        public async Task<int> SaveAsync()
        {
            try
            {
                return await Context.SaveChangesAsync();
            }

            catch (DbEntityValidationException ex)
            {
                throw ex;
            }
        }

        #region Methods

        private IDbSet<T> GetEntity<T>()
            where T : class
        {
            return DatabaseFactory.GetDbContext().Set<T>();
        }

        #endregion
    }
}
