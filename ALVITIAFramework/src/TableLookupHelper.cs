/*
 * Caches rows of model type T found by matching one column to one value, keeping the lists in a
 * static dictionary under string keys. Every lookup ends in _get, which uses a registered table
 * service for "id" and "guid" when that service supports it, then the cache, and then _fetch,
 * which queries the database and loads each row. The cache is reached through the wrapper passed
 * to the constructor, and every read or write of it locks the dictionary itself.
 */
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using System;
using System.Linq;
using System.Threading;
using System.Collections.Immutable;
using ALVITIA.DatabaseQueries;
using System.Collections.Generic;
using ALVITIA.Crypto;

namespace ALVITIA.Framework
{
	/// <summary>
	/// A helper to lookup related tables. All rows of the table with the given column and value
	/// will be returned.
	/// 
	/// The helper cannot (!) be used from the UI thread. The reason is that we use lazy caching,
	/// i.e. the first time a value is requested, it will be loaded from the database. Thus we
	/// need a database connection.
	/// </summary>
	internal sealed class TableLookupHelper : ITableLookupHelper
	{
		private static long _lookuphelper_id_max;
		private readonly long _lookuphelper_id;
		private readonly Wrapper _wrapper;

		public TableLookupHelper(Wrapper wrapper)
		{
			// Interlocked keeps the shared counter consistent when several helpers are built at
			// once, so each instance gets a different, increasing number.
			_lookuphelper_id = Interlocked.Increment(ref _lookuphelper_id_max);
			_wrapper = wrapper;
		}

		internal void ClearCache()
		{
			// This refreshes the static cache through the wrapper, so it affects entries stored by
			// any helper that shares that wrapper.
			_global_cache.Refresh(_wrapper);
		}

		public IReadOnlyList<T> GetById<T>(ServerIdentifier server_id, RowIdentifier column_value) where T : class, IModel
		{
			return Get<T>(server_id, "id", column_value);
		}

		public IReadOnlyList<T> GetByGuid<T>(ServerIdentifier server_id, string column_value) where T : class, IModel
		{
			return Get<T>(server_id, "guid", column_value);
		}

		public IReadOnlyList<T> Get<T>(ServerIdentifier server_id, string column_name, RowIdentifier column_value) where T : class, IModel
		{
			// The identifier becomes decimal text through long, so 42 becomes "42" and later takes
			// the all-digits branch in _fetch.
			return _get<T>(server_id, column_name, ((long)column_value).ToString());
		}

		public IReadOnlyList<T> Get<T>(ServerIdentifier server_id, string column_name, string column_value) where T : class, IModel
		{
			return _get<T>(server_id, column_name, column_value);
		}

		private IReadOnlyList<T> _get<T>(ServerIdentifier server_id, string column_name, string column_value) where T : class, IModel
		{
			// A null value returns null with no cache or database access. An empty string still
			// goes on and matches zero or NULL in _fetch.
			if (column_value == null) return null;

			var global_cache = _global_cache.GetValue(_wrapper);

			// Parts are joined with no separator, so server 3, type Customer, column "id" and
			// value "42" give the key "3Customerid42".
			var key = server_id.ToString() + typeof(T).Name + column_name + column_value;

			// We optimize a few specific cases with this service. The table service for
			// those tables may have been registered, and if so we can use it to get
			// sub-second performance.
			var service = DatabaseSchema.Tables.GetService(typeof(T))?.Invoke(_wrapper);
			// When the table service is registered with ByIdAndGuid, lookups by "id" or "guid" are
			// answered from its in-memory table and never reach the cache check or the database.
			if (service is INonGenericBaseTableService typed_service &&
				typed_service.LookupMode.HasFlag(LookupMode.ByIdAndGuid))
			{
				if (column_name == "id")
				{
					var single_value = typed_service.GetTableCacheUnfiltered().GetById(server_id, (RowIdentifier)column_value.ToLong());
					if (single_value != null)
					{
						var result = new T[] { (T)(object)single_value };
						lock (global_cache) { global_cache[key] = result; }
						return result;
					}
					// Don't lookup new records using the database server.
					return ImmutableArray<T>.Empty;
				}
				else if (column_name == "guid")
				{
					var single_value = typed_service.GetTableCacheUnfiltered().GetByGuid(server_id, column_value);
					// Rows not of type T are dropped, and the result is cached even when it is
					// empty.
					var result = single_value.OfType<T>().ToArray();
					lock (global_cache) { global_cache[key] = result; }
					return result;
				}
			}

			bool found;
			IReadOnlyList<IModel> cached_value;
			lock (global_cache) { found = global_cache.TryGetValue(key, out cached_value); }
			// The type check falls through to a database fetch if the stored list is not a list of
			// T.
			if (found && cached_value is IReadOnlyList<T> cached_list) return cached_list;

			var result_0 = _fetch<T>(_wrapper, column_name, column_value, server_id);
			// Only non-empty results are cached, so a lookup that finds nothing queries the
			// database again on each call and returns null.
			if (result_0 != null && result_0.Count > 0)
			{
				lock (global_cache) { global_cache[key] = result_0; }
				return result_0;
			}

			return null;
		}

		public void ClearCache<T>(ServerIdentifier server_id, string column_name, string column_value) where T : class, IModel
		{
			if (column_value == null) return;

			var global_cache = _global_cache.GetValue(_wrapper);

			// The key is built as in _get, so only the entry for that exact server, type, column
			// and value is removed.
			var key = server_id.ToString() + typeof(T).Name + column_name + column_value;

			lock (global_cache) { global_cache.Remove(key); }
		}

		void ITableLookupHelper.ClearCache()
		{
			ClearCache();
		}

		IReadOnlyList<T> ITableLookupHelper.Lookup<T>(ServerIdentifier server_id, string column_name, RowIdentifier column_value)
		{
			return Get<T>(server_id, column_name, column_value);
		}

		IReadOnlyList<T> ITableLookupHelper.Lookup<T>(ServerIdentifier server_id, string column_name, string column_value)
		{
			return Get<T>(server_id, column_name, column_value);
		}

		private static IReadOnlyList<T> _fetch<T>(Wrapper wrapper, string column_name, string value, ServerIdentifier server_id) where T : class, IModel
		{
			var connection = Database.Of(wrapper).GetPersistentConnection();
			IReadOnlyList<T> results;

			// A positive server id adds a filter on each row's server_id. Zero or a negative id
			// searches all servers.
			if ((int)server_id > 0)
			{
				// A value of "0" or an empty value matches rows where the column is 0 or NULL.
				if (string.IsNullOrEmpty(value) || value == "0")
				{
					results = connection.GetTableQuery<T>().Where("\"{0}\" = 0 OR \"{1}\" IS NULL", column_name, column_name).Where(row => row.server_id == server_id).ExecuteQuery();
				}
				else
				{
					// Values made only of digits are compared as unquoted numbers. "-5" contains a
					// non-digit and goes to the quoted branch instead.
					if (value.All(char.IsDigit))
					{
						results = connection.GetTableQuery<T>().Where("\"{0}\" = {1}", column_name, value).Where(row => row.server_id == server_id).ExecuteQuery();
					}
					else
					{
						// Embedded double quotes are doubled before the value is wrapped, so a"b
						// is sent as "a""b".
						results = connection.GetTableQuery<T>().Where("\"{0}\" = \"{1}\"", column_name, value.Replace("\"", "\"\"")).Where(row => row.server_id == server_id).ExecuteQuery();
					}
				}
			}
			else
			{
				if (string.IsNullOrEmpty(value) || value == "0")
				{
					results = connection.GetTableQuery<T>().Where("\"{0}\" = 0 OR \"{1}\" IS NULL", column_name, column_name).ExecuteQuery();
				}
				else
				{
					if (value.All(char.IsDigit))
					{
						results = connection.GetTableQuery<T>().Where("\"{0}\" = {1}", column_name, value).ExecuteQuery();
					}
					else
					{
						results = connection.GetTableQuery<T>().Where("\"{0}\" = \"{1}\"", column_name, value.Replace("\"", "\"\"")).ExecuteQuery();
					}
				}
			}

			if (results != null)
			{
				foreach (var v in results)
				{
					// Each row is loaded before it is returned, which happens before _get caches
					// the list.
					v.Load();
				}
			}

			return results;
		}

		/// <summary>
		/// This is static, so all helper instances share it. The factory gives an empty dictionary
		/// for each wrapper it is asked for.
		/// </summary>
		private readonly static ALVITIA.Standard.Reference<Dictionary<string, IReadOnlyList<IModel>>> _global_cache = ALVITIA.Standard.Reference.Create(w => new Dictionary<string, IReadOnlyList<IModel>>());
	}
}
