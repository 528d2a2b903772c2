/*
 * Contract for a generic repository: lookups by key or predicate, staging of adds, updates,
 * detaches and deletes, and Save or SaveAsync to write the pending changes to the database.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Lanrevex.Data.EntityFramework
{
    public interface IBaseRepository
    {
        System.Data.Entity.DbContext Context { get; }

        T Find<T>(params object[] aKeyValues) where T : class;

        T Get<T>(Expression<Func<T, bool>> aWhereExpression) where T : class;
        Task<T> GetAsync<T>(Expression<Func<T, bool>> aWhereExpression) where T : class;

        IQueryable<T> GetAll<T>() where T : class;
        /// <summary>
        /// The returned queries can be composed further by the caller before they run.
        /// </summary>
        IQueryable<T> GetMany<T>(Expression<Func<T, bool>> aWhereExpression) where T : class;

        void Add<T>(T aEntity) where T : class;

        void Update<T>(T aEntity) where T : class;

        void Detech<T>(T aEntity) where T : class;

        void Delete<T>(T aEntity) where T : class;
        void Delete<T>(Expression<Func<T, bool>> aWhereExpression) where T : class;

        int Save();
        Task<int> SaveAsync();
    }
}
