namespace ALVITIA.Forms
{
    public static class BluetoothDeviceStateExtensions
    {
        /// <summary>
        /// A text that changes whenever a device is added or removed or one of its names, modes
        /// or connection states changes, so lists rebuild only then.
        /// </summary>
        public static string GetStateHash(this IEnumerable<BluetoothDevice> devices)
        {
            return string.Join(";", devices.Select(d => string.Join("|",
                d.Id, d.Name, d.Mode, d.BondState, d.DiscoveredState, d.SocketConnectionState,
                d.SystemConnectionState, d.EventConnectionState, d.LogicalConnectionState, d.LogicalResultState)));
        }
    }
}
