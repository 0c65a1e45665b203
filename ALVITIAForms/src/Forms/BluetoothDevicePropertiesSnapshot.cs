/*
 * Gives read-only, typed access to a fixed ImmutableDictionary of device properties, as produced
 * by BluetoothDeviceProperties.GetSnapshot; Get follows the same missing-key and casting rules as
 * the live object's Get.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

namespace ALVITIA.Forms
{
    public sealed class BluetoothDevicePropertiesSnapshot
    {
        private readonly ImmutableDictionary<BluetoothDevicePropertyName, object> _data;

        public BluetoothDevicePropertiesSnapshot(
            ImmutableDictionary<BluetoothDevicePropertyName, object> data) =>
            _data = data;

        public IEnumerable<BluetoothDevicePropertyName> Keys => _data.Keys;

        public T Get<T>(BluetoothDevicePropertyName key) =>
            _data.TryGetValue(key, out object value) ? (T)value : default;
    }
}
