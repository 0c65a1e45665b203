/*
 * Keeps row property values and the weakly held models showing each row. Both are keyed by the
 * packed row key unique_key * 1000 + table index. Values are held as strings: SetPropertyValue
 * stores what PrimitiveConverter.ToString returns, and the readers turn it back with
 * PrimitiveConverter.FromString<T>. After storing a value, SetPropertyValue takes the row's
 * immutable model array under the static lock and calls SendPropertyChanged on each live model
 * once the lock is released.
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
	/// V5 is almost identical to V4, but stores _values2 as a string. The method's type param T is converted with
	/// ALVITIA.Standard.PrimitiveConverter.
	/// </summary>
	public class TableValueService_V5 : BaseService, ITableValueService {
		public TableValueService_V5 () {
		}

		void ITableValueService.AddObject (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, IModel row) {
			lock (_lock) {
				if (_isDebugModeEnabled ())
					Log.Debug ($"Add object {object_id} of type {type_id} ({row.GetType ()}) with unique_key {unique_key}.");

				// For example, unique key 42 with table index 7 gives key 42007; reads and writes
				// use the same formula.
				var key = (long) unique_key * 1000 + (int) type_id;
				if (_references.TryGetValue (key, out var references)) {
					// ImmutableArray.Add returns a new array, so the result is written back below.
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
					// Drops every live model with this object_id and every reference whose target
					// was collected; the resulting array is stored back even when empty.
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
				var key = (property_hash, (long) unique_key * 1000 + (int) type_id);
				if (_values2.TryGetValue (key, out var value)) {
					// The stored string is handed to FromString<T>, so the T used here decides how
					// it is interpreted.
					return PrimitiveConverter.FromString<T> (value);
				}
				return default (T);
			}
		}

		/// <summary>
		/// Returns default_value only when no string has been stored for this property and row; a
		/// stored entry is converted even if it is null.
		/// </summary>
		T ITableValueService.GetPropertyValue<T> (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash, T default_value) {
			lock (_lock) {
				var key = (property_hash, (long) unique_key * 1000 + (int) type_id);
				if (_values2.TryGetValue (key, out var value)) {
					return PrimitiveConverter.FromString<T> (value);
				}
				return default_value;
			}
		}

		void ITableValueService.SetPropertyValue<T> (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash, T value) {
			var references = ImmutableArray<WeakReference<IModel>>.Empty;
			lock (_lock) {
				var key1 = (long) unique_key * 1000 + (int) type_id;
				var key2 = (property_hash, key1);
				// The key is built from the same packed row key used for the registry lookup
				// below.
				_values2[key2] = PrimitiveConverter.ToString (value);

				if (_references.TryGetValue (key1, out var references2)) {
					// Immutable, so iterating it after the lock is released needs no copy.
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
		/// The second tuple element is the packed row key; values are strings, so every read and
		/// write goes through PrimitiveConverter.
		/// </summary>
		private readonly Dictionary<(PropertyNameHash hash, long unique_key), string?> _values2 = new Dictionary<(PropertyNameHash, long), string?> ();
		private bool? _cacheIsDebugModeEnabled;

		/// <summary>
		/// The setting is fetched on the first call and cached, so later changes to it are not seen
		/// by this instance.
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
