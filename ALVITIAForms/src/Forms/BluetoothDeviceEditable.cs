/*
 * Gives typed, settable views of a Bluetooth device's properties: each property reads and writes
 * one BluetoothDevicePropertyName key in the BluetoothDeviceProperties object reached through the
 * wrapped device's InternalProperties. The struct holds only the device reference and fetches the
 * property object again on every access, so copies of the struct and the device itself see the
 * same values. Each key is read and written with the same type here, which matters because Get
 * casts the stored object back to the requested type and fails on a mismatch.
 */
using System.Collections.Immutable;

namespace ALVITIA.Forms
{
    /// <summary>
    /// Declared readonly, yet the setters compile and take effect because they change the shared
    /// property object, not a field of the struct.
    /// </summary>
    public readonly struct BluetoothDeviceEditable
    {
        /// <summary>
        /// A default instance leaves this null, so any property access on it throws
        /// NullReferenceException when _properties dereferences it.
        /// </summary>
        private readonly BluetoothDevice _device;

        public BluetoothDeviceEditable(BluetoothDevice device)
        {
            _device = device;
        }

        /// <summary>
        /// Evaluated on each use rather than cached, so the struct keeps no copy of the data and
        /// works against whatever properties object the device returns at that moment.
        /// </summary>
        private BluetoothDeviceProperties _properties => _device.InternalProperties;

        public string Name
        {
            // Returns null when the name key has never been set, since Get falls back to default
            // for a missing key; SocketConnectionFunction below behaves differently.
            get => _properties.Get<string>(BluetoothDevicePropertyName.name);
            set => _properties.Set(BluetoothDevicePropertyName.name, value);
        }
        public BluetoothDeviceApi Api
        {
            get => _properties.Get<BluetoothDeviceApi>(BluetoothDevicePropertyName.api);
            set => _properties.Set(BluetoothDevicePropertyName.api, value);
        }
        public BluetoothDeviceMode Mode
        {
            get => _properties.Get<BluetoothDeviceMode>(BluetoothDevicePropertyName.mode);
            set => _properties.Set(BluetoothDevicePropertyName.mode, value);
        }
        public BluetoothBondState BondState
        {
            get => _properties.Get<BluetoothBondState>(BluetoothDevicePropertyName.bond_state);
            set => _properties.Set(BluetoothDevicePropertyName.bond_state, value);
        }
        public BluetoothDiscoveredState DiscoveredState
        {
            get => _properties.Get<BluetoothDiscoveredState>(BluetoothDevicePropertyName.discovered_state);
            set => _properties.Set(BluetoothDevicePropertyName.discovered_state, value);
        }
        public BluetoothSocketConnectionState SocketConnectionState
        {
            get => _properties.Get<BluetoothSocketConnectionState>(
                BluetoothDevicePropertyName.socket_connection_state);
            set => _properties.Set(BluetoothDevicePropertyName.socket_connection_state, value);
        }
        public BluetoothSystemConnectionState SystemConnectionState
        {
            get => _properties.Get<BluetoothSystemConnectionState>(
                BluetoothDevicePropertyName.system_connection_state);
            set => _properties.Set(BluetoothDevicePropertyName.system_connection_state, value);
        }
        public BluetoothEventConnectionState EventConnectionState
        {
            get => _properties.Get<BluetoothEventConnectionState>(
                BluetoothDevicePropertyName.event_connection_state);
            set => _properties.Set(BluetoothDevicePropertyName.event_connection_state, value);
        }
        public BluetoothLogicalConnectionState LogicalConnectionState
        {
            get => _properties.Get<BluetoothLogicalConnectionState>(
                BluetoothDevicePropertyName.logical_connection_state);
            set => _properties.Set(BluetoothDevicePropertyName.logical_connection_state, value);
        }
        public BluetoothLogicalResultState LogicalResultState
        {
            get => _properties.Get<BluetoothLogicalResultState>(
                BluetoothDevicePropertyName.logical_result_state);
            set => _properties.Set(BluetoothDevicePropertyName.logical_result_state, value);
        }
        public BluetoothConnectionStateDetectionMethod ConnectionStateDetectionMethod
        {
            get => _properties.Get<BluetoothConnectionStateDetectionMethod>(
                BluetoothDevicePropertyName.connection_state_detection_method);
            set => _properties.Set(BluetoothDevicePropertyName.connection_state_detection_method, value);
        }
        public bool DiscoveredStateIsReliable
        {
            // Reads as false until first set.
            get => _properties.Get<bool>(BluetoothDevicePropertyName.discovered_state_is_reliable);
            set => _properties.Set(BluetoothDevicePropertyName.discovered_state_is_reliable, value);
        }
        public ImmutableArray<string> Uuids
        {
            // When uuids has never been set this returns a default ImmutableArray whose IsDefault
            // is true, not an empty one, so test IsDefaultOrEmpty before reading Length or
            // enumerating.
            get => _properties.Get<ImmutableArray<string>>(BluetoothDevicePropertyName.uuids);
            set => _properties.Set(BluetoothDevicePropertyName.uuids, value);
        }
        public BluetoothSocket Socket
        {
            get => _properties.Get<BluetoothSocket>(BluetoothDevicePropertyName.socket);
            set => _properties.Set(BluetoothDevicePropertyName.socket, value);
        }
        public string SocketConnectionFunction
        {
            // The ?? turns a missing or null value into an empty string, so unlike Name this
            // getter never returns null.
            get => _properties.Get<string>(BluetoothDevicePropertyName.socket_connection_function)
                ?? string.Empty;
            set => _properties.Set(BluetoothDevicePropertyName.socket_connection_function, value);
        }
        public int ConnectionCountFailed
        {
            // Reads as 0 until first set; a value stored under this key as any type other than
            // int, for example a long, would make the unboxing cast in Get throw
            // InvalidCastException.
            get => _properties.Get<int>(BluetoothDevicePropertyName.connection_count_failed);
            set => _properties.Set(BluetoothDevicePropertyName.connection_count_failed, value);
        }
        public int ConnectionCountSuccessful
        {
            get => _properties.Get<int>(BluetoothDevicePropertyName.connection_count_successful);
            set => _properties.Set(BluetoothDevicePropertyName.connection_count_successful, value);
        }
        public ImmutableArray<UnixTimestamp> ConnectionTimestampsFailed
        {
            // Both timestamp lists follow the same rule as Uuids: unset means a default array, not
            // an empty one.
            get => _properties.Get<ImmutableArray<UnixTimestamp>>(
                BluetoothDevicePropertyName.connection_timestamps_failed);
            set => _properties.Set(BluetoothDevicePropertyName.connection_timestamps_failed, value);
        }
        public ImmutableArray<UnixTimestamp> ConnectionTimestampsSuccessful
        {
            get => _properties.Get<ImmutableArray<UnixTimestamp>>(
                BluetoothDevicePropertyName.connection_timestamps_successful);
            set => _properties.Set(BluetoothDevicePropertyName.connection_timestamps_successful, value);
        }
        public bool ConnectionAttemptNextIsRequestedByUser
        {
            get => _properties.Get<bool>(
                BluetoothDevicePropertyName.connection_attempt_next_is_requested_by_user);
            set => _properties.Set(
                BluetoothDevicePropertyName.connection_attempt_next_is_requested_by_user, value);
        }
        /// <summary>
        /// Stored as long values, unlike the UnixTimestamp lists beside it, so readers must ask for
        /// ImmutableArray&lt;long&gt; to match what the setter stores.
        /// </summary>
        public ImmutableArray<long> ConnectionAttemptsRequestedByUser
        {
            get => _properties.Get<ImmutableArray<long>>(
                BluetoothDevicePropertyName.connection_attempts_requested_by_user);
            set => _properties.Set(
                BluetoothDevicePropertyName.connection_attempts_requested_by_user, value);
        }
        public long ConnectionAttempt
        {
            // The setter here boxes a long, which keeps Get<long> valid; code that writes this key
            // directly through BluetoothDeviceProperties.Set with an int such as 5 would box an
            // int and make this getter throw.
            get => _properties.Get<long>(BluetoothDevicePropertyName.connection_attempt);
            set => _properties.Set(BluetoothDevicePropertyName.connection_attempt, value);
        }
        public UnixTimestamp BondTimestampSuccessful
        {
            // A missing bond timestamp comes back as default(UnixTimestamp), not as any marker
            // value.
            get => _properties.Get<UnixTimestamp>(
                BluetoothDevicePropertyName.bond_timestamp_successful);
            set => _properties.Set(BluetoothDevicePropertyName.bond_timestamp_successful, value);
        }
        public UnixTimestamp BondTimestampFailed
        {
            get => _properties.Get<UnixTimestamp>(
                BluetoothDevicePropertyName.bond_timestamp_failed);
            set => _properties.Set(BluetoothDevicePropertyName.bond_timestamp_failed, value);
        }
        public UnixTimestamp BondTimestampAttempt
        {
            get => _properties.Get<UnixTimestamp>(
                BluetoothDevicePropertyName.bond_timestamp_attempt);
            set => _properties.Set(BluetoothDevicePropertyName.bond_timestamp_attempt, value);
        }
        public long CountReceivedValues
        {
            // Reads as 0 until set; incrementing through this property is a Get followed by a
            // separate Set, two distinct dictionary operations.
            get => _properties.Get<long>(BluetoothDevicePropertyName.count_received_values);
            set => _properties.Set(BluetoothDevicePropertyName.count_received_values, value);
        }
    }
}
