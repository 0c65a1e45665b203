/*
 * Keeps row property values and the weakly held models showing each row in two flat dictionaries.
 * Both use a packed row key, unique_key * 1000 + table index: one maps it to the registered
 * models, the other maps a (property hash, packed key) pair to the value. Model lists are
 * immutable arrays replaced on every change. This lets SetPropertyValue take the current array
 * under the static lock, which all instances share, and then notify the models after releasing it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using ALVITIA.Diagnostics;
using ALVITIA.Framework.Settings;
using ALVITIA.AppModels;
using ALVITIA.DatabaseSchema;
using ALVITIA.Logging;
using ALVITIA.Sequences;
using ALVITIA.Standard;
using Java.Lang.Reflect;

#nullable enable

namespace ALVITIA.Framework {
	/// <summary>
	/// V4 combines the TableIndex with the unique key.
	/// </summary>
	public class TableValueService_V4 : BaseService, ITableValueService {
		public TableValueService_V4 () {
		}

		void ITableValueService.AddObject (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, IModel row) {
			lock (_lock) {
				if (_isDebugModeEnabled ())
					Log.Debug ($"Add object {object_id} of type {type_id} ({row.GetType ()}) with unique_key {unique_key}.");

				// For example, unique key 42 with table index 7 gives key 42007; the same formula
				// appears in every method.
				var key = (long) unique_key * 1000 + (int) type_id;
				if (_references.TryGetValue (key, out var references)) {
					// Add returns a new array, so the write-back below is required.
					references = references.Add (new WeakReference<IModel> (row));
				} else {
					references = ImmutableArray.Create (new WeakReference<IModel> (row));
				}
				_references[key] = references;
			}
		}

		void ITableValueService.RemoveObject (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, IModel row) {
			lock (_lock) {
				if (_isDebugModeEnabled ())
					Log.Debug ($"Remove object {object_id} of type {type_id} ({row.GetType ()}) with unique_key {unique_key}.");

				var key = (long) unique_key * 1000 + (int) type_id;
				if (_references.TryGetValue (key, out var references)) {
					// Returns a new array without every live model carrying this object_id and
					// without references whose target was collected.
					references = references.RemoveAll (r => {
						if (r.TryGetTarget (out var row)) {
							return row.object_id == object_id;
						} else {
							// Remove the null reference.
							return true;
						}
					});
					_references[key] = references;
				} else {
					// A missing row with unique key 0 is ignored; any other key logs an error.
					if ((long) unique_key != 0)
						Log.Error ($"Should remove object {object_id} of type {type_id} ({row.GetType ()}) with unique_key {unique_key}, but it doesn't exist.");
				}
			}
		}

		T ITableValueService.GetPropertyValue<T> (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash) {
			lock (_lock) {
				// For example, property hash h on unique key 5 of table 12 looks up (h, 5012). A
				// found value is cast directly to T.
				var key = (property_hash, (long) unique_key * 1000 + (int) type_id);
				if (_values2.TryGetValue (key, out var value)) {
					return (T) value;
				}
				return default (T);
			}
		}

		T ITableValueService.GetPropertyValue<T> (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash, T value) {
			lock (_lock) {
				var key = (property_hash, (long) unique_key * 1000 + (int) type_id);
				if (_values2.TryGetValue (key, out var value2)) {
					return (T) value2;
				}
				return value;
			}
		}

		void ITableValueService.SetPropertyValue<T> (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash, T value) {
			var references = ImmutableArray<WeakReference<IModel>>.Empty;
			lock (_lock) {
				var key1 = (long) unique_key * 1000 + (int) type_id;
				var key2 = (property_hash, key1);
				// The value is stored before any model is notified, so a handler that reads the
				// property back sees this value or a later one.
				_values2[key2] = value;

				if (_references.TryGetValue (key1, out var references2)) {
					// Immutable, so this array can be walked after the lock is released without
					// copying it.
					references = references2;
				}
			}

			foreach (var reference in references) {
				if (reference.TryGetTarget (out var row)) {
					row.SendPropertyChanged (property_hash);
				}
			}
		}

		void ITableValueService.Lock (Action action) {
			// We must not attempt to lock the global lock since it's really slow. We only need to lock access to most of this class.
		}



		private static readonly object _lock = new object ();
		private readonly Dictionary<long, ImmutableArray<WeakReference<IModel>>> _references = new Dictionary<long, ImmutableArray<WeakReference<IModel>>> ();
		/// <summary>
		/// The second tuple element holds the packed row key, not the bare unique key.
		/// </summary>
		private readonly Dictionary<(PropertyNameHash hash, long unique_key), object?> _values2 = new Dictionary<(PropertyNameHash, long), object?> ();
		private bool? _cacheIsDebugModeEnabled;

		/// <summary>
		/// Reads the setting once per instance and reuses the cached answer afterwards.
		/// </summary>
		private bool _isDebugModeEnabled () {
			if (_cacheIsDebugModeEnabled.HasValue) {
				return _cacheIsDebugModeEnabled.Value;
			} else {
				var ret = _wrapper.Settings ().Get (FrameworkSettings.DebugModeModelProperties);
				_cacheIsDebugModeEnabled = ret;
				return ret;
			}
		}
	}
}
