using System.Globalization;
using System.Linq.Expressions;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Pieces of SQL for query expressions (DatabaseQuery.Where): <see cref="Sql"/> puts SQL text
    /// into the compiled WHERE clause as it is.
    /// </summary>
    public static class QueryPlanner
    {
        /// <summary>
        /// Marks SQL text for the expression compiler; it has no value of its own outside a query.
        /// </summary>
        public static bool Sql(string sql)
        {
            throw new InvalidOperationException($"{nameof(QueryPlanner)}.{nameof(Sql)} only has a meaning inside a database query expression.");
        }

        /// <summary>
        /// A condition that holds for rows of any of the servers with that server's id in the
        /// column, e.g. <c>(("server_id" = 1 AND "user_id" = 5) OR ("server_id" = 2 AND "user_id" = 7))</c>;
        /// <c>(0)</c>, false, for no entries. The values are numbers written by this method.
        /// </summary>
        public static string SqlForeachOr(IEnumerable<KeyValuePair<ServerIdentifier, RowIdentifier>> ids_by_server, string column_name)
        {
            var terms = (ids_by_server ?? Enumerable.Empty<KeyValuePair<ServerIdentifier, RowIdentifier>>())
                .Select(kv => string.Format(CultureInfo.InvariantCulture, "(\"server_id\" = {0} AND \"{1}\" = {2})", (long)kv.Key, column_name.Replace("\"", "\"\""), (long)kv.Value))
                .ToList();
            return terms.Count == 0 ? "(0)" : "(" + string.Join(" OR ", terms) + ")";
        }

        /// <summary>
        /// Applies a predicate to a row; inside a query expression the predicate's condition is
        /// put in its place.
        /// </summary>
        public static bool Evaluate<T>(this Expression<Func<T, bool>> predicate, T row)
        {
            return predicate.Compile()(row);
        }
    }
}
