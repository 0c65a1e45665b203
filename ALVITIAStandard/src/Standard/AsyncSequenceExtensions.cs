using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ALVITIA.Standard
{
    public static class AsyncSequenceExtensions
    {
        /// <summary>
        /// The items the asynchronous predicate accepts, in their order; each check is awaited
        /// before the next starts.
        /// </summary>
        public static async Task<IEnumerable<T>> Where<T>(this IEnumerable<T> source, Func<T, ValueTask<bool>> predicate)
        {
            var result = new List<T>();
            foreach (var item in source)
            {
                if (await predicate(item))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// The asynchronous selector's results in the items' order; each is awaited before the next
        /// starts.
        /// </summary>
        public static async Task<IReadOnlyList<TResult>> SelectAsync<T, TResult>(this IEnumerable<T> source, Func<T, Task<TResult>> selector)
        {
            var result = new List<TResult>();
            foreach (var item in source)
            {
                result.Add(await selector(item));
            }
            return result;
        }
    }
}
