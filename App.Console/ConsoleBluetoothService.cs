using ALVITIA.Forms;

namespace ALVITIA.PlatformConsole
{
    /// <summary>
    /// Bluetooth of the console platform: a machine without Bluetooth hardware, so no discovery and
    /// no devices (the phone's is AndroidBluetoothService).
    /// </summary>
    public sealed class ConsoleBluetoothService : BluetoothService
    {
        protected override bool _restartHardwareIsSupported() => false;
        protected override void _restartHardwareBegin() { }
        protected override void _restartHardwareLoopStep() { }
        protected override void _updateHardwareStateIfSupported() => _hardware_state = BluetoothHardwareState.Unsupported;
        protected override bool _startDiscovery() => false;
        protected override bool _stopDiscovery() => false;
        protected override void _updateDevices() { }
        protected override void _askUserToEnableHardwareIfNeeded(IWindowContext window_context) { }
        public override void ResetHardware() { }
    }
}
