/*
 * AsExpandable returns the very same query object without wrapping or rewriting it.
 * ExpressionHelper.True builds a new expression tree for a predicate that accepts every item.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Lanrevex.Data.Linq
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// 可展开查询；本项目的表达式无需展开，原样返回。
        /// </summary>
        public static IQueryable<T> AsExpandable<T>(this IQueryable<T> query)
        {
            return query;
        }
    }
}

namespace Lanrevex.Data.Linq.Expressions
{
    public static class ExpressionHelper
    {
        public static Expression<Func<T, bool>> True<T>()
        {
            return item => true;
        }
    }
}
