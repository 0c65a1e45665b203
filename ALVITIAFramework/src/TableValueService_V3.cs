/*
 * Keeps row property values and the weakly held models showing each row, with storage split per
 * table index. Two 2000-slot arrays, indexed by the table index, each hold one dictionary per
 * table. One maps a unique key to the models registered for it. The other maps a (property hash,
 * unique key) pair to the stored value. Slots are created lazily on first use. Model lists are
 * immutable arrays that are replaced on each change, so SetPropertyValue can take the current
 * array under the lock and notify outside it without copying.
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
	public class TableValueService_V3 : BaseService, ITableValueService {
		public TableValueService_V3 () {
		}

		void ITableValueService.AddObject (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, IModel row) {
			lock (_lock) {
				if (_isDebugModeEnabled ())
					Log.Debug ($"Add object {object_id} of type {type_id} ({row.GetType ()}) with unique_key {unique_key}.");

				var references = _getReferencesDict (type_id);
				if (references.TryGetValue (unique_key, out var references2)) {
					// ImmutableArray.Add returns a new array and leaves the old one untouched, so
					// the write-back below is what makes the registration stick.
					references2 = references2.Add (new WeakReference<IModel> (row));
				} else {
					references2 = ImmutableArray.Create (new WeakReference<IModel> (row));
				}
				references[unique_key] = references2;
			}
		}

		void ITableValueService.RemoveObject (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, IModel row) {
			lock (_lock) {
				if (_isDebugModeEnabled ())
					Log.Debug ($"Remove object {object_id} of type {type_id} ({row.GetType ()}) with unique_key {unique_key}.");

				var references = _getReferencesDict (type_id);
				if (references.TryGetValue (unique_key, out var references2)) {
					// RemoveAll also returns a new array. It removes every live entry with this
					// object_id and any reference whose target was collected.
					references2 = references2.RemoveAll (r => {
						if (r.TryGetTarget (out var row)) {
							return row.object_id == object_id;
						} else {
							// Remove the null reference.
							return true;
						}
					});
					// An array emptied by the removal is stored back, not deleted, so the key
					// stays in the dictionary.
					references[unique_key] = references2;
				} else {
					// A missing row with unique key 0 is passed over silently; any other key logs
					// an error.
					if ((long) unique_key != 0)
						Log.Error ($"Should remove object {object_id} of type {type_id} ({row.GetType ()}) with unique_key {unique_key}, but it doesn't exist.");
				}
			}
		}

		T ITableValueService.GetPropertyValue<T> (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash) {
			lock (_lock) {
				// The table index is not in the key because each table already has its own
				// dictionary.
				var key = (property_hash, (long) unique_key);
				if (_getValuesDict (type_id).TryGetValue (key, out var value)) {
					return (T) value;
				}
				return default (T);
			}
		}

		T ITableValueService.GetPropertyValue<T> (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash, T value) {
			lock (_lock) {
				var key = (property_hash, (long) unique_key);
				if (_getValuesDict (type_id).TryGetValue (key, out var value2)) {
					return (T) value2;
				}
				return value;
			}
		}

		void ITableValueService.SetPropertyValue<T> (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash, T value) {
			var references = ImmutableArray<WeakReference<IModel>>.Empty;
			lock (_lock) {
				var key = (property_hash, (long) unique_key);
				_getValuesDict (type_id)[key] = value;

				var dict = _getReferencesDict (type_id);

				if (dict.TryGetValue (unique_key, out var references2)) {
					// The stored array is only ever replaced, never changed in place, so this
					// reference stays a stable snapshot for the loop after the lock is released.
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

		/// <summary>
		/// Indexed directly by the table index, so that index must lie in 0..1999 or the lookup
		/// throws; slots start null.
		/// </summary>
		private readonly Dictionary<RowUniqueIdentifier, ImmutableArray<WeakReference<IModel>>> [] _references = new Dictionary<RowUniqueIdentifier, ImmutableArray<WeakReference<IModel>>>[2000];
		private readonly Dictionary<(PropertyNameHash hash, long unique_key), object?> [] _values2 = new Dictionary<(PropertyNameHash, long), object?>[2000];
		/// <summary>
		/// Returns the dictionary for this table, creating and storing it on first use. Callers
		/// hold _lock because the slot is written with no other synchronization.
		/// </summary>
		private Dictionary<RowUniqueIdentifier, ImmutableArray<WeakReference<IModel>>> _getReferencesDict (TableIndex type_id) {
			var ret = _references [(int) type_id];
			if (ret == null) {
				ret = new Dictionary<RowUniqueIdentifier, ImmutableArray<WeakReference<IModel>>> ();
				_references [(int) type_id] = ret;
			}
			return ret;
		}
		private Dictionary<(PropertyNameHash hash, long unique_key), object?> _getValuesDict (TableIndex type_id) {
			var ret = _values2 [(int) type_id];
			if (ret == null) {
				ret = new Dictionary<(PropertyNameHash, long), object?> ();
				_values2 [(int) type_id] = ret;
			}
			return ret;
		}
		private static readonly object _lock = new object ();
		private bool? _cacheIsDebugModeEnabled;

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
