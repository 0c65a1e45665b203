/*
 * Keeps property values for table rows in memory and tracks the model objects that currently show
 * each row, so they can be told when a value changes. AddObject and RemoveObject maintain a
 * registry of weakly held models per row. SetPropertyValue stores a value and then raises
 * SendPropertyChanged on the live models registered for that row. The GetPropertyValue overloads
 * read values back. Both dictionaries are touched only inside the static _lock, so every instance
 * of the service shares one lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using ALVITIA.Diagnostics;
using ALVITIA.AppModels;
using ALVITIA.DatabaseSchema;
using ALVITIA.Logging;
using ALVITIA.Sequences;
using ALVITIA.Standard;

#nullable enable

namespace ALVITIA.Framework {
	public class TableValueService_V2 : BaseService, ITableValueService {
		public TableValueService_V2 () {
		}

		void ITableValueService.AddObject (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, IModel row) {
			lock (_lock) {
				if (_isDebugModeEnabled ())
					Log.Debug ($"Add object {object_id} of type {type_id} ({row.GetType ()}) with unique_key {unique_key}.");

				// Packs both identifiers into one long. For example, unique key 42 with table
				// index 7 gives 42 * 1000 + 7 = 42007. Every method uses this formula, so
				// registrations, writes and reads meet on the same entry.
				var index = (long) unique_key * 1000 + (int) type_id;
				if (_references.TryGetValue (index, out var references)) {
					// Only a weak reference is kept, so registering a model does not keep it
					// alive; adding the same model twice gives two entries.
					references.Add (new WeakReference<IModel> (row));
				} else {
					references = new List<WeakReference<IModel>> ();
					references.Add (new WeakReference<IModel> (row));
					_references[index] = references;
				}
			}
		}

		void ITableValueService.RemoveObject (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, IModel row) {
			lock (_lock) {
				if (_isDebugModeEnabled ())
					Log.Debug ($"Remove object {object_id} of type {type_id} ({row.GetType ()}) with unique_key {unique_key}.");

				var index = (long) unique_key * 1000 + (int) type_id;
				if (_references.TryGetValue (index, out var references)) {
					// Drops every live reference whose object_id matches, not just the first, and
					// also discards references whose target was collected; a list emptied this way
					// stays in the dictionary.
					references.RemoveAll (r => {
						if (r.TryGetTarget (out var row)) {
							return row.object_id == object_id;
						} else {
							// Remove the null reference.
							return true;
						}
					});
				} else {
					Log.Error ($"Should remove object {object_id} of type {type_id} ({row.GetType ()}) with unique_key {unique_key}, but it doesn't exist.");
				}
			}
		}

		/// <summary>
		/// Returns default(T) when neither the property nor the row was ever set; a stored value is
		/// cast directly to T, so it must be read with the type it was written as.
		/// </summary>
		T ITableValueService.GetPropertyValue<T> (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash) {
			lock (_lock) {
				var index = (long) unique_key * 1000 + (int) type_id;
				if (_values2.TryGetValue (property_hash, out var values))
					if (values.TryGetValue (index, out var value)) {
						return (T) value;
					}
				return default;
			}
		}

		/// <summary>
		/// Same lookup as the overload above, but the caller's value is the fallback when nothing
		/// is stored.
		/// </summary>
		T ITableValueService.GetPropertyValue<T> (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash, T value) {
			lock (_lock) {
				var index = (long) unique_key * 1000 + (int) type_id;
				if (_values2.TryGetValue (property_hash, out var values))
					if (values.TryGetValue (index, out var value2)) {
						return (T) value2;
					}
				return value;
			}
		}

		void ITableValueService.SetPropertyValue<T> (RowObjectIdentifier object_id, TableIndex type_id, RowUniqueIdentifier unique_key, PropertyNameHash property_hash, T value) {
			// The references are copied under the lock so that notification below runs outside it;
			// a row handler that calls back into this service cannot deadlock on _lock. Without
			// registered objects the copy stays empty.
			var references = System.Collections.Immutable.ImmutableArray<WeakReference<IModel>>.Empty;
			lock (_lock) {
				var index = (long) unique_key * 1000 + (int) type_id;
				if (_values2.TryGetValue (property_hash, out var values)) {
					values[index] = value;
				} else {
					values = new Dictionary<long, object?> ();
					values[index] = value;
					_values2[property_hash] = values;
				}

				if (_references.TryGetValue (index, out var references2)) {
					references = references2.ToImmutableArray ();
				}
			}

			foreach (var reference in references) {
				if (reference.TryGetTarget (out var row)) {
					// Every live model registered for the row is notified, including the one whose
					// setter led here; collected references are skipped but stay listed until
					// RemoveObject prunes them.
					row.SendPropertyChanged (property_hash);
				}
			}
		}

		void ITableValueService.Lock (Action action) {
		}


		private static readonly object _lock = new object ();
		private readonly Dictionary<long, List<WeakReference<IModel>>> _references = new Dictionary<long, List<WeakReference<IModel>>> ();
		/// <summary>
		/// Outer key is the property hash, inner key the packed row key, so all rows' values for
		/// one property share one inner dictionary.
		/// </summary>
		private readonly Dictionary<PropertyNameHash, Dictionary<long, object?>> _values2 = new Dictionary<PropertyNameHash, Dictionary<long, object?>> ();
		private bool? _cacheIsDebugModeEnabled;

		/// <summary>
		/// The setting is fetched on the first call and cached for the life of the instance, so
		/// later changes to it are not seen.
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
