using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ALVITIA.Forms
{
	/// <summary>
	/// The Bluetooth devices a wrapper knows: one BluetoothDevice per device id, made on first
	/// request (its stored properties load then) and kept for the wrapper's life.
	/// </summary>
	public static class BluetoothDevices
	{
		private static readonly ConditionalWeakTable<Wrapper, ConcurrentDictionary<string, BluetoothDevice>> _devices = new ConditionalWeakTable<Wrapper, ConcurrentDictionary<string, BluetoothDevice>>();

		public static BluetoothDevice GetInstance(Wrapper wrapper, string unique_id)
		{
			return _devices.GetOrCreateValue(wrapper).GetOrAdd(unique_id, id => new BluetoothDevice(wrapper, id));
		}

		/// <summary>
		/// In the order of their ids.
		/// </summary>
		public static IReadOnlyList<BluetoothDevice> GetKnownDevices(this Wrapper wrapper)
		{
			return _devices.GetOrCreateValue(wrapper).OrderBy(p => p.Key).Select(p => p.Value).ToList();
		}
	}
}
