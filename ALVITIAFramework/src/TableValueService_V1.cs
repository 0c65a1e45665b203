/*
 * Keeps property values of rows in memory and notifies the live row objects when a value is set.
 * Rows register and unregister through AddObject and RemoveObject, values are read and written
 * through GetPropertyValue and SetPropertyValue, and both maps use the same numeric key. One
 * static lock guards all instances, and change notifications are sent after that lock is released.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Crypto;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace ALVITIA.Framework
{
	/// <summary>
	/// WARNING: THIS CLASS IS A PLACEHOLDER PROVIDING VALUE IN NON-BACKGROUND MODE. IT WAS
	/// CREATED TO BE ABLE TO USE BROWSERS.
	/// </summary>
	public class TableValueService_V1 : BaseService, ITableValueService
	{
		/// <summary>
		/// Weak references let registered rows be garbage-collected. Several row objects can share
		/// one key.
		/// </summary>
		private readonly Dictionary<long, List<WeakReference<IModel>>> _references = new Dictionary<long, List<WeakReference<IModel>>>();
		private readonly Dictionary<long, SortedList<PropertyNameHash, object>> _values = new Dictionary<long, SortedList<PropertyNameHash, object>>();
		/// <summary>
		/// The lock is static, so calls on different service instances also wait for each other.
		/// </summary>
		private static readonly object _lock = new object();

		private bool? _cacheIsDebugModeEnabled;
		private bool _isDebugModeEnabled()
		{
			// The setting is read once per instance, and later changes to it are not picked up.
			if (_cacheIsDebugModeEnabled != null) return _cacheIsDebugModeEnabled.Value;
			var value = (bool)_wrapper.Settings().Get(FrameworkSettings.DebugModeModelProperties);
			_cacheIsDebugModeEnabled = value;
			return value;
		}

		void ITableValueService.AddObject(RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, IModel row)
		{
			lock (_lock)
			{
				if (_isDebugModeEnabled()) Log.Debug($"Add object {object_id} of type {type_id} ({row.GetType()}) with unique_key {unique_key}.");

				// The key is unique_key times 1000 plus the table index, so unique key 42 with
				// table index 7 gives 42007.
				var key = (long)unique_key * 1000 + (int)type_id;

				if (_references.TryGetValue(key, out var value))
				{
					value.Add(new WeakReference<IModel>(row));
				}
				else
				{
					value = new List<WeakReference<IModel>>();
					value.Add(new WeakReference<IModel>(row));
					_references[key] = value;
				}
			}
		}

		void ITableValueService.RemoveObject(RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, IModel row)
		{
			lock (_lock)
			{
				if (_isDebugModeEnabled()) Log.Debug($"Remove object {object_id} of type {type_id} ({row.GetType()}) with unique_key {unique_key}.");

				var key = (long)unique_key * 1000 + (int)type_id;

				if (_references.TryGetValue(key, out var value))
				{
					// Removes references to rows with the same object_id and also references whose
					// row has already been collected. An emptied list stays in the dictionary.
					value.RemoveAll(r =>
					{
						if (r.TryGetTarget(out var target))
						{
							return target.object_id == object_id;
						}
						return true;
					});
				}
				else
				{
					// With no list for this key, nothing is removed and only an error is logged.
					Log.Error($"Should remove object {object_id} of type {type_id} ({row.GetType()}) with unique_key {unique_key}, but it doesn't exist.");
				}
			}
		}

		T ITableValueService.GetPropertyValue<T>(RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash)
		{
			lock (_lock)
			{
				var key = (long)unique_key * 1000 + (int)type_id;

				if (_values.TryGetValue(key, out var dictionary))
				{
					if (dictionary.TryGetValue(property_hash, out var value))
					{
						// The stored object is cast to T, so reading with a type that differs from
						// the stored value's type throws InvalidCastException.
						return (T)value;
					}
				}

				return default;
			}
		}

		T ITableValueService.GetPropertyValue<T>(RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash, T value)
		{
			lock (_lock)
			{
				var key = (long)unique_key * 1000 + (int)type_id;

				if (_values.TryGetValue(key, out var dictionary))
				{
					if (dictionary.TryGetValue(property_hash, out var stored_value))
					{
						return (T)stored_value;
					}
				}

				// The caller's value is the fallback when no value was ever set for this key and
				// property.
				return value;
			}
		}

		void ITableValueService.SetPropertyValue<T>(RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash, T value)
		{
			var references = ImmutableArray<WeakReference<IModel>>.Empty;

			lock (_lock)
			{
				var key = (long)unique_key * 1000 + (int)type_id;

				if (_values.TryGetValue(key, out var dictionary))
				{
					dictionary[property_hash] = value;
				}
				else
				{
					dictionary = new SortedList<PropertyNameHash, object>();
					dictionary[property_hash] = value;
					_values[key] = dictionary;
				}

				if (_references.TryGetValue(key, out var references_list))
				{
					// The references are copied under the lock, so SetPropertyValue can notify
					// rows afterward without holding the lock.
					references = references_list.ToImmutableArray();
				}
			}

			foreach (var r in references)
			{
				if (r.TryGetTarget(out var row))
				{
					// Every registered row that is still alive is notified, including the one
					// whose setter called this method.
					row.SendPropertyChanged(property_hash);
				}
			}
		}

		void ITableValueService.Lock(Action action)
		{
		}
	}
}
