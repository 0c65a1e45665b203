/*
 * Defines the value sets for Bluetooth devices: bonding, discovery and connection states, event
 * handling results and log kinds. Several types give one number more than one name, and
 * Enum.ToString may return any name that shares a value, so compare values rather than names. The
 * four connection-state types use the same numbers for the same names, so a cast between them maps
 * each state to its namesake.
 */
namespace ALVITIA.Forms
{
    /// <summary>
    /// Unknown (0) is the default value. None and BondNone name Unbonded, so they equal 1, not 0;
    /// enum members may refer to members declared later.
    /// </summary>
    public enum BluetoothBondState
    {
        Unknown = 0,
        None = Unbonded,
        BondNone = Unbonded,
        Unbonded = 1,
        Bonding = 2,
        Bonded = 4,
        Error = 8,
        Timeout = 16,
        Unsupported = 32,
    }

    public enum BluetoothConnectionStateDetectionMethod
    {
        None = 0,
        DependingOnSocketState = 1,
        GetConnectedDevices = 2,
        UnreliableConnectionEvents = 4,
    }

    public enum BluetoothDeviceApi
    {
        None = 0,
        CLASSIC = 1,
        BLE = 2,
        /// <summary>
        /// A scanner reached over the network, which needs no bonding.
        /// </summary>
        Network = 4,
    }

    /// <summary>
    /// There are only three distinct nonzero values. HardwareKeyboard and BluetoothHID equal HID
    /// (1), Rfcomm and BluetoothSocket equal SPP (2), and Ble equals BLE (4). C# names are
    /// case-sensitive, so BLE and Ble are separate members.
    /// </summary>
    public enum BluetoothDeviceMode
    {
        None = 0,
        HID = 1,
        SPP = 2,
        BLE = 4,
        HardwareKeyboard = HID,
        Rfcomm = SPP,
        Ble = BLE,
        BluetoothHID = HID,
        BluetoothSocket = SPP,
    }

    /// <summary>
    /// Numbers run without gaps from invalid (0) to count_received_values (26), one per name.
    /// </summary>
    public enum BluetoothDevicePropertyName
    {
        invalid = 0,
        name = 1,
        api = 2,
        mode = 3,
        bond_state = 4,
        discovered_state = 5,
        socket_connection_state = 6,
        system_connection_state = 7,
        event_connection_state = 8,
        logical_connection_state = 9,
        logical_result_state = 10,
        connection_state_detection_method = 11,
        discovered_state_is_reliable = 12,
        uuids = 13,
        socket = 14,
        socket_connection_function = 15,
        connection_count_failed = 16,
        connection_count_successful = 17,
        connection_timestamps_failed = 18,
        connection_timestamps_successful = 19,
        connection_attempt_next_is_requested_by_user = 20,
        connection_attempts_requested_by_user = 21,
        connection_attempt = 22,
        bond_timestamp_successful = 23,
        bond_timestamp_failed = 24,
        bond_timestamp_attempt = 25,
        count_received_values = 26,
    }

    public enum BluetoothDiscoveredState
    {
        Unknown = 0,
        None = Unknown,
        FoundByDiscovery = 1,
        Found = FoundByDiscovery,
        LostAfterDiscovery = 2,
        NeverFoundByDiscovery = 4,
    }

    /// <summary>
    /// Stopped and Off have the same value as Idle (0), and Active the same as Running (2). A
    /// stopped discovery therefore cannot be told apart from one that never started.
    /// </summary>
    public enum BluetoothDiscoveryState
    {
        Idle = 0,
        Starting = 1,
        Running = 2,
        Stopped = Idle,
        Off = Idle,
        Active = Running,
    }

    public enum BluetoothEventConnectionState
    {
        None = 0,
        Connecting = 2,
        Connected = 4,
        Disconnecting = 8,
        Disconnected = 16,
        ConnectionFailed = 32,
        DisconnectRequested = 64,
        /// <summary>
        /// Unknown is an alias of None (0). DisconnectRequested (64) is the one state this type
        /// adds over the other connection-state types.
        /// </summary>
        Unknown = None,
    }

    /// <summary>
    /// Every alias below equals PassThrough (2), so Unhandled, Handled and PassThrough are the only
    /// distinct results.
    /// </summary>
    public enum BluetoothHandleResult
    {
        Unhandled = 0,
        Handled = 1,
        PassThrough = 2,
        /// <summary>
        /// Names the device pages use: they react to the event and let the other handlers see it
        /// too.
        /// </summary>
        Pass = PassThrough,
        Ok_Continue = PassThrough,
        IndicateIfNeeded = PassThrough,
        InAllPagesHandled = PassThrough,
    }

    /// <summary>
    /// Backed by long. The states are powers of two from 2 to 128, and BT_OFF and BT_ON alias
    /// PoweredOff and PoweredOn.
    /// </summary>
    public enum BluetoothHardwareState : long
    {
        Unknown = 0,
        Resetting = 2,
        Unsupported = 4,
        Unauthorized = 8,
        PoweredOff = 16,
        PoweredOn = 32,
        PoweringOff = 64,
        PoweringOn = 128,
        BT_OFF = PoweredOff,
        BT_ON = PoweredOn,
    }

    public enum BluetoothLogType
    {
        HARDWARE_STATE = 0,
        DISCOVERY_START = 1,
        DISCOVERY_STOP = 2,
        DISCOVERY_FOUND = 3,
        DISCOVERY_LOST = 4,
        DEVICE_LOGICAL_CONNECTION_STATE = 5,
        DEVICE_SYSTEM_CONNECTION_STATE = 6,
        DEVICE_BOND_STATE = 7,
        DEVICE_CONNECTION_REQUESTED = 8,
    }

    public enum BluetoothLogicalConnectionState
    {
        None = 0,
        Connecting = 2,
        Connected = 4,
        Disconnecting = 8,
        Disconnected = 16,
        ConnectionFailed = 32,
        ConnectingFailed = ConnectionFailed,
    }

    public enum BluetoothLogicalResultState
    {
        None = 0,
        Unknown = 2,
        Known = 4,
        ReadyToUse = 8,
        ExpectationOnly = 16,
        PartialExpectation = 32,
        FullExpectation = 64,
    }

    /// <summary>
    /// No member is 0, so default(BluetoothMajorDeviceClass) prints as the number 0. Members run as
    /// powers of two from Misc (1) to Error (2048).
    /// </summary>
    public enum BluetoothMajorDeviceClass
    {
        Misc = 1,
        Computer = 2,
        Phone = 4,
        Networking = 8,
        AudioVideo = 16,
        Peripheral = 32,
        Imaging = 64,
        Wearable = 128,
        Toy = 256,
        Health = 512,
        Uncategorized = 1024,
        Error = 2048,
    }

    public enum BluetoothSocketConnectionState
    {
        None = 0,
        Connecting = 2,
        Connected = 4,
        CONNECTED = Connected,
        Disconnecting = 8,
        Disconnected = 16,
        DISCONNECTED = Disconnected,
        ConnectionFailed = 32,
        ConnectingFailed = ConnectionFailed,
    }

    public enum BluetoothSystemConnectionState
    {
        None = 0,
        Connecting = 2,
        Connected = 4,
        Disconnecting = 8,
        Disconnected = 16,
        ConnectionFailed = 32,
    }
}
