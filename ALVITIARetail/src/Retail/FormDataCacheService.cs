/*
 * Memoizes async results per key in a per-wrapper dictionary guarded by one static lock.
 * Concurrent callers with the same key share one task, even a faulted one, and a hit of a
 * different T is replaced.
 */
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ALVITIA.Retail {

	public sealed class FormDataCacheService : BaseService {
		private static readonly object _lock = new object();
		private static readonly Reference<Dictionary<string, object>> _dict = Reference.Create((w) => new Dictionary<string, object>());

		public Task<T> CacheAsync<T>(string key, Func<Task<T>> func) {
			var collection = _dict.GetValue(_wrapper);
			lock (_lock) {
				if (collection.TryGetValue(key, out var result)) {
					if (result is Task<T> task) {
						return task;
					}
				}

				return (Task<T>)(collection[key] = _withYield(func));
			}
		}

		/// <summary>
		/// Task.Yield makes func start after CacheAsync releases the lock, not synchronously inside
		/// it.
		/// </summary>
		private async Task<T> _withYield<T>(Func<Task<T>> func) {
			await Task.Yield();
			return await func();
		}
	}
}
