using System.Collections.Immutable;
using System.Runtime.CompilerServices;

namespace ALVITIA.Expressions
{
    public static class ValueTaskEnumerableExtensions
    {
        /// <summary>
        /// Awaiting a sequence of value tasks awaits them one after another, in order (each may
        /// run a lambda of the script), and gives their results.
        /// </summary>
        public static TaskAwaiter<ImmutableArray<T>> GetAwaiter<T>(this IEnumerable<ValueTask<T>> tasks)
        {
            return _awaitInOrderAsync(tasks).GetAwaiter();
        }

        private static async Task<ImmutableArray<T>> _awaitInOrderAsync<T>(IEnumerable<ValueTask<T>> tasks)
        {
            var results = ImmutableArray.CreateBuilder<T>();
            foreach (var task in tasks)
            {
                results.Add(await task);
            }
            return results.ToImmutable();
        }
    }
}
