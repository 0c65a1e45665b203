/*
 * Keeps a device's properties as boxed objects in an AtomicDictionary keyed by
 * BluetoothDevicePropertyName and reads them back by casting to the caller's type.
 * BluetoothDeviceEditable routes its typed properties through Get and Set, GetSnapshot hands the
 * dictionary's ImmutableDictionary to a read-only snapshot, and ToStringInternalLong formats that
 * same immutable view as text.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Standard;

namespace ALVITIA.Forms
{
    public sealed class BluetoothDeviceProperties
    {
        private readonly AtomicDictionary<BluetoothDevicePropertyName, object> _data =
            new AtomicDictionary<BluetoothDevicePropertyName, object>();

        public IEnumerable<BluetoothDevicePropertyName> Keys => _data.Keys;

        /// <summary>
        /// A missing key yields default(T), e.g. 0 for int or null for string; a present value must
        /// be exactly T when T is a value type, since unboxing a boxed int as long throws
        /// InvalidCastException.
        /// </summary>
        public T Get<T>(BluetoothDevicePropertyName key) =>
            _data.TryGetValue(key, out object value) ? (T)value : default;

        public void Set<T>(BluetoothDevicePropertyName key, T value) =>
            _data[key] = value;

        /// <summary>
        /// The snapshot wraps an ImmutableDictionary, so later Set calls cannot change which values
        /// it holds, though mutable stored objects are still shared.
        /// </summary>
        public BluetoothDevicePropertiesSnapshot GetSnapshot() =>
            new BluetoothDevicePropertiesSnapshot(_data.ImmutableDictionary);

        /// <summary>
        /// Builds entries of the form key = value; arrays are passed to Join with a comma, other
        /// values use ToString with null shown as empty, and entries come in no particular key
        /// order.
        /// </summary>
        internal string ToStringInternalLong() =>
            _data.ImmutableDictionary.Select(o =>
                o.Key + " = "
                + (o.Value switch
                    {
                        ImmutableArray<string> v => v.Join(","),
                        ImmutableArray<long> v => v.Join(","),
                        ImmutableArray<UnixTimestamp> v => v.Join(","),
                        _ => o.Value?.ToString() ?? string.Empty
                    }))
                .Join(", ");
    }
}
