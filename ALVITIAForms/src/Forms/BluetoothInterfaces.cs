/*
 * Declares the contracts for objects that receive barcode and Bluetooth events, for relays that
 * hand out further receivers, and for a handler of global Bluetooth state changes.
 */
using System.Collections.Immutable;

namespace ALVITIA.Forms
{
    public interface IBarcodeEventHandler : IBarcodeEventHandlerBase
    {
        BarcodeHandleResult TryHandleBarcodeOnWorkerThread(BluetoothDeviceDefinition device_definition, BluetoothDevice device, string code);
    }

    public interface IBarcodeEventRelay : IBarcodeEventHandlerBase
    {
        /// <summary>
        /// A relay is itself an IBarcodeEventHandlerBase, so the returned array may hold further
        /// relays and receivers can be nested.
        /// </summary>
        ImmutableArray<IBarcodeEventHandlerBase> GetBarcodeHandlers();
    }

    public interface IBluetoothEventHandler : IBluetoothEventHandlerBase
    {
        /// <summary>
        /// Each event method returns a BluetoothHandleResult, while IBluetoothGlobalStateHandler's
        /// methods of the same names return nothing.
        /// </summary>
        BluetoothHandleResult HandleBluetoothHardwareStateChanged();
        BluetoothHandleResult HandleBluetoothDiscoveryStateChanged();
        BluetoothHandleResult HandleBluetoothDeviceListChanged();
        BluetoothHandleResult HandleBluetoothDeviceStateChanged();
        bool ShouldDoBluetoothDiscovery();
        bool ShouldResetFailureCounters();
    }

    public interface IBluetoothEventRelay : IBluetoothEventHandlerBase
    {
        ImmutableArray<IBluetoothEventHandlerBase> GetBluetoothHandlers();
    }

    public interface IBluetoothGlobalStateHandler
    {
        void HandleBluetoothHardwareStateChanged();
        void HandleBluetoothDiscoveryStateChanged();
        void HandleBluetoothDeviceStateChanged();
        void HandleHandlerAdded();
        void HandleHandlerRemoved();
    }
}
