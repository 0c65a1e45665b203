// Stand-in for Mono.Android's Android.Bluetooth: the members the project's Bluetooth classes and
// the Android head's Bluetooth service call.
// This machine has no Bluetooth adapter, so the host hands out no devices.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Bluetooth
{
    public enum Bond { None = 10, Bonding = 11, Bonded = 12 }

    public enum BluetoothDeviceType { Unknown = 0, Classic = 1, Le = 2, Dual = 3 }

    public enum MajorDeviceClass { Misc = 0, Computer = 256, Phone = 512, Peripheral = 1280, Uncategorized = 7936 }

    public enum GattStatus { Success = 0, Failure = 257 }

    public enum ProfileState { Disconnected = 0, Connecting = 1, Connected = 2, Disconnecting = 3 }

    public sealed class BluetoothClass : Java.Lang.Object
    {
        public MajorDeviceClass MajorDeviceClass { get; set; } = MajorDeviceClass.Uncategorized;
    }


    public class BluetoothDevice : Java.Lang.Object
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionAclConnected = "android.bluetooth.device.action.ACL_CONNECTED";
        public const string ActionAclDisconnected = "android.bluetooth.device.action.ACL_DISCONNECTED";
        public const string ActionAclDisconnectRequested = "android.bluetooth.device.action.ACL_DISCONNECT_REQUESTED";
        public const string ActionPairingRequest = "android.bluetooth.device.action.PAIRING_REQUEST";
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";
        public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";

        public bool SetPairingConfirmation(bool confirm) => false;

        public string Address { get; set; }
        public string Name { get; set; }
        public BluetoothClass BluetoothClass { get; set; } = new BluetoothClass();
        public BluetoothDeviceType Type { get; set; }
        public Bond BondState { get; set; } = Bond.None;

        public Android.OS.ParcelUuid[] GetUuids() => Array.Empty<Android.OS.ParcelUuid>();

        public bool CreateBond() => false;

        public BluetoothGatt ConnectGatt(Android.Content.Context context, bool autoConnect, BluetoothGattCallback callback) => null;

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID uuid) => null;
    }

    public class BluetoothSocket : Java.Lang.Object
    {
        public Stream InputStream { get; } = Stream.Null;
        public Stream OutputStream { get; } = Stream.Null;

        public void Connect() => throw new IOException("no Bluetooth adapter");

        public void Close()
        {
        }
    }

    public class BluetoothGatt : Java.Lang.Object
    {
        public IList<BluetoothGattService> Services { get; } = new List<BluetoothGattService>();

        public bool DiscoverServices() => false;

        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable) => false;
    }

    public class BluetoothGattService : Java.Lang.Object
    {
        public Java.Util.UUID Uuid { get; set; }
        public IList<BluetoothGattCharacteristic> Characteristics { get; } = new List<BluetoothGattCharacteristic>();
    }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        private byte[] _value = Array.Empty<byte>();

        public Java.Util.UUID Uuid { get; set; }
        public BluetoothGattService Service { get; set; }

        public byte[] GetValue() => _value;
    }

    public class BluetoothGattDescriptor : Java.Lang.Object
    {
        public Java.Util.UUID Uuid { get; set; }
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status) { }
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState) { }
        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic) { }
        public virtual void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) { }
        public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) { }
        public virtual void OnDescriptorRead(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status) { }
        public virtual void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status) { }
        public virtual void OnReliableWriteCompleted(BluetoothGatt gatt, GattStatus status) { }
    }
}

namespace Android.Bluetooth
{
    public enum State { Off = 10, TurningOn = 11, On = 12, TurningOff = 13 }

    public enum ProfileType
    {
        Headset = 1, A2dp = 2, Health = 3, HidHost = 4, Pan = 5, Pbap = 6, Gatt = 7, GattServer = 8, Map = 9, Sap = 10,
        HearingAid = 21,
    }

    public interface IBluetoothProfile
    {
        IList<BluetoothDevice> ConnectedDevices { get; }
    }

    public interface IBluetoothProfileServiceListener
    {
        void OnServiceConnected(ProfileType profile, IBluetoothProfile proxy);
        void OnServiceDisconnected(ProfileType profile);
    }

    /// <summary>The host's Bluetooth adapter: this machine has none, so it stays off and finds nothing.</summary>
    public class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ExtraState = "android.bluetooth.adapter.extra.STATE";
        public const string ExtraPreviousState = "android.bluetooth.adapter.extra.PREVIOUS_STATE";

        public static BluetoothAdapter DefaultAdapter => null;

        public State State => State.Off;
        public bool IsEnabled => false;
        public bool IsDiscovering => false;
        public ICollection<BluetoothDevice> BondedDevices { get; } = new List<BluetoothDevice>();
        public bool Enable() => false;
        public bool Disable() => false;
        public bool StartDiscovery() => false;
        public bool CancelDiscovery() => false;
        public bool GetProfileProxy(Android.Content.Context context, IBluetoothProfileServiceListener listener, ProfileType profile) => false;
    }

    public class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;
        public IList<BluetoothDevice> GetConnectedDevices(ProfileType profile) => new List<BluetoothDevice>();
    }
}

namespace Android.OS
{
    public sealed class ParcelUuid : Java.Lang.Object
    {
        public ParcelUuid(Java.Util.UUID uuid) => Uuid = uuid;

        public Java.Util.UUID Uuid { get; }
    }
}
