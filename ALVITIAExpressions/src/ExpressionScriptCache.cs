/*
 * Caches one declaration collector per source string, built on demand by a factory the caller
 * supplies. The whole cache is dropped when a higher generation number arrives. The lock is
 * static, so all instances share it, and factory calls on misses run under it one at a time.
 */
using ALVITIA.Standard;
using System;
using System.Collections.Generic;

namespace ALVITIA.Expressions
{
    public sealed class ExpressionScriptCache
    {
        private long _generation;

        private readonly Dictionary<string, IndependentExpressionDeclarationCollector> _cache =
            new Dictionary<string, IndependentExpressionDeclarationCollector>();
        private static readonly object _lock = new object();

        internal IndependentExpressionDeclarationCollector GetOrCreate(long generation, string code, Func<string, IndependentExpressionDeclarationCollector> factory_func)
        {
            lock (_lock)
            {
                // A lower or equal generation keeps the entries. For example, with 3 stored, a
                // call with 5 clears the cache and stores 5, and a later call with 4 still reuses
                // entries built under 5.
                if (generation > _generation)
                {
                    _cache.Clear();
                    _generation = generation;
                }

                if (_cache.TryGetValue(code, out var expression))
                {
                    return expression;
                }

                expression = factory_func(code);
                _cache[code] = expression;

                return expression;
            }
        }
    }
}
