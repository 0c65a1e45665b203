using Java.Util;

namespace ALVITIA.Forms
{
    public static class BluetoothAndroidExtensions
    {
        public static string GetUniqueId(this Android.Bluetooth.BluetoothDevice device)
        => device.Address ?? string.Empty;

        /// <summary>
        /// Takes characters 4 to 7 of the UUID string, the short 16-bit form. For
        /// 0000180f-0000-1000-8000-00805f9b34fb this gives "180F".
        /// </summary>
        public static string GetShortUuid(this UUID? value)
        => value?.ToString()?.Substring(4, 4).ToUpperInvariant() ?? string.Empty;
    }
}
