/*
 * Change-tracking key/value store for one kind of HTML state. Writes through the indexer store or
 * remove a value, and they mark the key dirty only when it really changed.
 * GetDirtyItemsAndMarkClean hands the changes out and clears them, while MakeDirty re-marks every
 * stored key so the whole state goes out again.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using ALVITIA.Standard;


namespace ALVITIA.Web.Html {

    public sealed class HtmlBag<TValue> {

        private readonly AtomicDictionary<string, TValue> _values = new AtomicDictionary<string, TValue>();
        private readonly AtomicArray<string> _dirty_keys = new AtomicArray<string>();

        public ImmutableDictionary<string, TValue> Values => _values.ImmutableDictionary;

        public ImmutableArray<string> DirtyKeys => _dirty_keys.ImmutableArray;

        public TValue GetValueOrDefault(string key, TValue default_value) => _values.GetValueOrDefault(key, default_value);

        public bool TryGetValue(string key, out TValue value) => _values.TryGetValue(key, out value);

        public TValue this[string key, TValue default_value] => _values.GetValueOrDefault(key, default_value);

        public TValue this[string key] {
            // A null value removes the key. The key turns dirty when it appears, disappears or
            // gets an unequal value: null to "x" or "x" to "y" dirties it, but "x" to "x" does
            // not.
            set {
                var val_old = _values.GetValueOrDefault(key, default(TValue));
                if (value != null) {
                    _values.Add(key, value);
                } else {
                    _values.Remove(key);
                }
                if ((value != null != (val_old != null)) || ((value != null) && (val_old != null) && !(value.Equals(val_old)))) {
                    _dirty_keys.Add(key);
                }
            }
        }

        public void RemoveDirtyKey(string key) {
            _dirty_keys.Remove(key);
        }

        public void MakeDirty() {
            foreach (var key in _values.Keys) {
                _dirty_keys.Add(key);
            }
        }

        public IEnumerable<(string name, TValue value)> GetDirtyItemsAndMarkClean(TValue default_value = default) {
            // Walks a snapshot and clears each key as it is yielded. Removed keys yield
            // default_value, so deletions reach the consumer. Keys not reached because enumeration
            // stopped early stay dirty.
            foreach (var key in _dirty_keys.ImmutableArray) {
                var value = _values.GetValueOrDefault(key, default_value);
                _dirty_keys.Remove(key);
                yield return (key, value);
            }
        }

        internal HtmlBag<TValue> Clone() {
            // Copies values only, so the clone starts with no dirty keys.
            var clone = new HtmlBag<TValue>();
            foreach (var (key, value) in _values) {
                clone._values.Add(key, value);
            }
            return clone;
        }

    }

}
