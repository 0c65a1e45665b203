using System;
using System.Collections.Generic;
using System.Linq;

namespace ALVITIA.Standard
{
    public enum SortOrder
    {
        Ascending = 0,
        Descending = 1,
    }

    public static class SortExtensions
    {
        /// <summary>
        /// The rows ordered by the key (stable: rows with equal keys keep their order).
        /// </summary>
        public static IEnumerable<T> Sort<T, TKey>(this IEnumerable<T> rows, SortOrder sort_order, Func<T, TKey> order)
        {
            return sort_order == SortOrder.Descending ? rows.OrderByDescending(order) : rows.OrderBy(order);
        }

        public static IEnumerable<T> Sort<T, TKey>(this IEnumerable<T> rows, Func<T, TKey> order) => rows.Sort(SortOrder.Ascending, order);
    }
}
