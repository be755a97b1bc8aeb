/*
 * Holds shared domain types: an interface for tree-shaped entities, the keyword search kinds, and
 * string-driven sorting for IQueryable sources. OrderBy and ThenBy turn a column name and a
 * direction into a Queryable.OrderBy or ThenBy call built as an expression tree, so sorting runs
 * on whatever provider the source uses.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace DomainModel
{
    /// <summary>
    /// 树形结构的实体(文章分类、部门)
    /// </summary>
    public interface IHierachical
    {
        int Id { get; set; }
        int? ParentId { get; set; }
        string Name { get; set; }
    }

    /// <summary>
    /// 关键词搜索类型
    /// </summary>
    public enum SearchType
    {
        FullArticle,
        Question
    }

    /// <summary>
    /// 按列名排序("Ascending"/"Descending"，列名可为 Account.CreationDate 这样的路径)
    /// </summary>
    public static class QueryableExtensions
    {
        public static IQueryable<T> OrderBy<T>(this IQueryable<T> source, string sortColumn, string sortDirection)
        {
            // Any direction other than exactly "Descending", including null, sorts ascending.
            return Sort(source, sortColumn, sortDirection == "Descending" ? "OrderByDescending" : "OrderBy");
        }

        public static IQueryable<T> ThenBy<T>(this IQueryable<T> source, string sortColumn, string sortDirection)
        {
            // ThenBy needs a prior ordering. When the expression type is not an ordered one, or is
            // the constant root of an AsQueryable list, it starts a fresh OrderBy instead. The
            // constant case is needed because EnumerableQuery already implements
            // IOrderedQueryable.
            if (!typeof(IOrderedQueryable<T>).IsAssignableFrom(source.Expression.Type) || source.Expression is ConstantExpression)
                return source.OrderBy(sortColumn, sortDirection);
            return Sort(source, sortColumn, sortDirection == "Descending" ? "ThenByDescending" : "ThenBy");
        }

        private static IQueryable<T> Sort<T>(IQueryable<T> source, string sortColumn, string method)
        {
            var parameter = Expression.Parameter(typeof(T), "x");
            Expression body = parameter;
            // Each dot segment becomes one member access, so "Account.CreationDate" builds x =>
            // x.Account.CreationDate. A segment that names no property or field makes
            // PropertyOrField throw.
            foreach (var member in sortColumn.Split('.'))
                body = Expression.PropertyOrField(body, member);
            var call = Expression.Call(typeof(Queryable), method, new[] { typeof(T), body.Type },
                source.Expression, Expression.Quote(Expression.Lambda(body, parameter)));
            return source.Provider.CreateQuery<T>(call);
        }
    }
}
