using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Filtering with an asynchronous predicate, one element after the other (the predicates may
    /// share state); ToArrayAsync comes from System.Linq.AsyncEnumerable, SelectAwait from
    /// System.Linq.Async.
    /// </summary>
    public static class AsyncEnumerableExtensions
    {
        public static async IAsyncEnumerable<T> WhereAsync<T>(this IEnumerable<T> source, Func<T, Task<bool>> predicate)
        {
            foreach (var item in source)
            {
                if (await predicate(item))
                {
                    yield return item;
                }
            }
        }
    }
}
