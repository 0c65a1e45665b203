using ALVITIA.Forms;

namespace ALVITIA.Tests.Framework
{
    /// <summary>
    /// A machine without Bluetooth (the search bar of a list asks for the service).
    /// </summary>
    public sealed class NoBluetoothService : BluetoothService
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
