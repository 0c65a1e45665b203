/*
 * Models one Bluetooth device for the app: it keeps the device's state in a property store, fills
 * it from persisted settings at construction, and updates it from the Android native device, the
 * socket connection path and the GATT callback nested below. Every state change goes through
 * TrackStateChange. That method applies the edit, picks a matching device definition, derives the
 * mode and the logical connection and result states, and compares snapshots taken before and
 * after. When anything changed, it saves the persisted subset and raises announcements on the
 * thread pool, which log entries and offer the change to each device definition in turn. Equality,
 * ordering and hashing use only the id.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using System.ComponentModel;

using Android.Bluetooth;
using Android.OS;
using Android.Runtime;
using Environment = System.Environment;

using Newtonsoft.Json;

using ALVITIA;
using ALVITIA.Diagnostics;
using ALVITIA.Exceptions;
using ALVITIA.Ontology;
using ALVITIA.Settings;




using NumericExtensions = global::NumericExtensions;
using StandardCollectionExtensions = ALVITIA.StandardCollectionExtensions;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Identity is the id alone, so two instances with the same id are equal and sort together even
	/// if their addresses or names differ.
	/// </summary>
	public sealed class BluetoothDevice :
		IEquatable<BluetoothDevice>,
		IComparable<BluetoothDevice>,
		IComparable
	{
		/// <summary>
		/// Service locator used to reach settings, the Bluetooth service and the generic
		/// definition; every settings key below is built from the type name plus _id.
		/// </summary>
		private readonly Wrapper _wrapper;

		private readonly string _id;
		/// <summary>
		/// Set only by SetFake and SetNativeDevice, so it stays null after construction until one
		/// of them runs; Address hides that by returning an empty string.
		/// </summary>
		private string _address;
		private BluetoothMajorDeviceClass _major_class;
		/// <summary>
		/// Starts as the generic definition and is replaced by _updateDefinition whenever a
		/// registered definition claims the device.
		/// </summary>
		private BluetoothDeviceDefinition _definition;
		/// <summary>
		/// Backing store for every state property exposed below; TrackStateChange snapshots it
		/// before and after an edit to find what changed.
		/// </summary>
		private readonly BluetoothDeviceProperties _properties = new BluetoothDeviceProperties();

		/// <summary>
		/// Construction order matters: the immutable arrays are seeded with empty values first, so
		/// later code can call Add or Contains on them. _definition is set before _load because the
		/// TrackStateChange in _load reads _definition when no registered definition matches.
		/// </summary>
		internal BluetoothDevice(Wrapper wrapper, string id)
		{
			_wrapper = wrapper;
			_id = id;

			// This editable is used outside TrackStateChange on purpose, so these defaults raise
			// no change log, no save and no announcement.
			var d = new BluetoothDeviceEditable(this);
			d.Uuids = ImmutableArray<string>.Empty;
			d.ConnectionTimestampsFailed = ImmutableArray<UnixTimestamp>.Empty;
			d.ConnectionTimestampsSuccessful = ImmutableArray<UnixTimestamp>.Empty;
			d.ConnectionAttemptsRequestedByUser = ImmutableArray<long>.Empty;

			_definition = wrapper.Get<BluetoothDeviceDefinitionGeneric>();

			_load();
		}

		public Wrapper Wrapper => _wrapper;

		public string Id => _id;

		public string Address => _address ?? string.Empty;

		public BluetoothMajorDeviceClass MajorClass => _major_class;

		public BluetoothDeviceDefinition Definition => _definition;

		/// <summary>
		/// Generic definitions carry no device-specific title, so the device's own name is shown
		/// instead; an empty name gives an empty title.
		/// </summary>
		public string GetTitleForUser()
		{
			if (_definition.IsGeneric) return this.Name;

			return _definition.Title;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal BluetoothDeviceProperties InternalProperties => _properties;

		/// <summary>
		/// The getters below read straight from the property store; a key that was never written
		/// yields whatever the store returns for an unset value, and only Name and
		/// SocketConnectionFunction map null to an empty string.
		/// </summary>
		public string Name => _properties.Get<string>(BluetoothDevicePropertyName.name) ?? string.Empty;

		public BluetoothDeviceApi Api => _properties.Get<BluetoothDeviceApi>(BluetoothDevicePropertyName.api);

		public BluetoothDeviceMode Mode => _properties.Get<BluetoothDeviceMode>(BluetoothDevicePropertyName.mode);

		public BluetoothBondState BondState => _properties.Get<BluetoothBondState>(BluetoothDevicePropertyName.bond_state);

		public BluetoothDiscoveredState DiscoveredState => _properties.Get<BluetoothDiscoveredState>(BluetoothDevicePropertyName.discovered_state);

		public BluetoothSocketConnectionState SocketConnectionState => _properties.Get<BluetoothSocketConnectionState>(BluetoothDevicePropertyName.socket_connection_state);

		public BluetoothSystemConnectionState SystemConnectionState => _properties.Get<BluetoothSystemConnectionState>(BluetoothDevicePropertyName.system_connection_state);

		public BluetoothEventConnectionState EventConnectionState => _properties.Get<BluetoothEventConnectionState>(BluetoothDevicePropertyName.event_connection_state);

		public BluetoothLogicalConnectionState LogicalConnectionState => _properties.Get<BluetoothLogicalConnectionState>(BluetoothDevicePropertyName.logical_connection_state);

		public BluetoothLogicalResultState LogicalResultState => _properties.Get<BluetoothLogicalResultState>(BluetoothDevicePropertyName.logical_result_state);

		public BluetoothConnectionStateDetectionMethod ConnectionStateDetectionMethod => _properties.Get<BluetoothConnectionStateDetectionMethod>(BluetoothDevicePropertyName.connection_state_detection_method);

		public bool DiscoveredStateIsReliable => _properties.Get<bool>(BluetoothDevicePropertyName.discovered_state_is_reliable);

		public ImmutableArray<string> Uuids => _properties.Get<ImmutableArray<string>>(BluetoothDevicePropertyName.uuids);

		public BluetoothSocket Socket => _properties.Get<BluetoothSocket>(BluetoothDevicePropertyName.socket);

		public string SocketConnectionFunction => _properties.Get<string>(BluetoothDevicePropertyName.socket_connection_function) ?? string.Empty;

		public int ConnectionCountFailed => _properties.Get<int>(BluetoothDevicePropertyName.connection_count_failed);

		public int ConnectionCountSuccessful => _properties.Get<int>(BluetoothDevicePropertyName.connection_count_successful);

		public ImmutableArray<UnixTimestamp> ConnectionTimestampsFailed => _properties.Get<ImmutableArray<UnixTimestamp>>(BluetoothDevicePropertyName.connection_timestamps_failed);

		public ImmutableArray<UnixTimestamp> ConnectionTimestampsSuccessful => _properties.Get<ImmutableArray<UnixTimestamp>>(BluetoothDevicePropertyName.connection_timestamps_successful);

		public bool ConnectionAttemptNextIsRequestedByUser => _properties.Get<bool>(BluetoothDevicePropertyName.connection_attempt_next_is_requested_by_user);

		public ImmutableArray<long> ConnectionAttemptsRequestedByUser => _properties.Get<ImmutableArray<long>>(BluetoothDevicePropertyName.connection_attempts_requested_by_user);

		public long ConnectionAttempt => _properties.Get<long>(BluetoothDevicePropertyName.connection_attempt);

		public UnixTimestamp BondTimestampSuccessful => _properties.Get<UnixTimestamp>(BluetoothDevicePropertyName.bond_timestamp_successful);

		public UnixTimestamp BondTimestampFailed => _properties.Get<UnixTimestamp>(BluetoothDevicePropertyName.bond_timestamp_failed);

		public UnixTimestamp BondTimestampAttempt => _properties.Get<UnixTimestamp>(BluetoothDevicePropertyName.bond_timestamp_attempt);

		public long CountReceivedValues => _properties.Get<long>(BluetoothDevicePropertyName.count_received_values);

		/// <summary>
		/// True when the current attempt number was recorded as user-requested, e.g. list {3} with
		/// attempt 3 gives true, and the next automatic attempt 4 gives false.
		/// </summary>
		public bool ConnectionAttemptCurrentIsRequestedByUser => this.ConnectionAttemptsRequestedByUser.Contains(this.ConnectionAttempt);

		/// <summary>
		/// Requires a non-empty name, then allows logging in debug builds or for names starting
		/// with either prefix; the second prefix is matched case-insensitively and the first is
		/// not.
		/// </summary>
		public bool IsLoggingAllowed => !string.IsNullOrEmpty(this.Name) && (BluetoothExtensions.HasDebug() || this.Name.StartsWith("BCST-70-") || this.Name.StartsWith("BarCode Scanner", StringComparison.OrdinalIgnoreCase));

		/// <summary>
		/// A device counts as fake when its address contains the marker, which SetFake can supply;
		/// the match is case-sensitive.
		/// </summary>
		public bool IsFake => this.Address.Contains("FAKE");

		/// <summary>
		/// Native handles: the Android device comes from SetNativeDevice, while the GATT callback
		/// and connection are created lazily by ConnectBLE.
		/// </summary>
		private Android.Bluetooth.BluetoothDevice _native_device;
		private MyBluetoothGattCallback _native_gatt_callback;
		private BluetoothGatt _native_gatt;

		public Android.Bluetooth.BluetoothDevice NativeDevice => _native_device;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetFake(string name, string address, BluetoothMajorDeviceClass major_class)
		{
			_address = address?.Trim() ?? string.Empty;
			_major_class = major_class;

			this.TrackStateChange(d =>
			{
				d.Name = name?.Trim() ?? string.Empty;
				d.Uuids = ImmutableArray<string>.Empty;
			});
		}

		/// <summary>
		/// Restores the persisted subset of properties through TrackStateChange, so derived states
		/// are computed right after loading. The casts assume the stored value types: enums come
		/// back as long and are narrowed to int before the enum cast.
		/// </summary>
		private void _load()
		{
			this.TrackStateChange(d =>
			{
				d.Name = (string)_wrapper.Settings().Get($"{nameof(BluetoothDevice)}.{_id}.{BluetoothDevicePropertyName.name}");
				d.Api = (BluetoothDeviceApi)(int)(long)_wrapper.Settings().Get($"{nameof(BluetoothDevice)}.{_id}.{BluetoothDevicePropertyName.api}");
				d.Mode = (BluetoothDeviceMode)(int)(long)_wrapper.Settings().Get($"{nameof(BluetoothDevice)}.{_id}.{BluetoothDevicePropertyName.mode}");
				d.ConnectionStateDetectionMethod = (BluetoothConnectionStateDetectionMethod)(int)(long)_wrapper.Settings().Get($"{nameof(BluetoothDevice)}.{_id}.{BluetoothDevicePropertyName.connection_state_detection_method}");
				d.DiscoveredState = (BluetoothDiscoveredState)(int)(long)_wrapper.Settings().Get($"{nameof(BluetoothDevice)}.{_id}.{BluetoothDevicePropertyName.discovered_state}");
				d.SocketConnectionFunction = (string)_wrapper.Settings().Get($"{nameof(BluetoothDevice)}.{_id}.{BluetoothDevicePropertyName.socket_connection_function}") ?? string.Empty;
				d.ConnectionCountFailed = (int)_wrapper.Settings().Get($"{nameof(BluetoothDevice)}.{_id}.{BluetoothDevicePropertyName.connection_count_failed}");
				d.ConnectionCountSuccessful = (int)_wrapper.Settings().Get($"{nameof(BluetoothDevice)}.{_id}.{BluetoothDevicePropertyName.connection_count_successful}");
				// Timestamp lists are stored as comma-separated seconds. A part that does not
				// parse falls back to 0, and any timestamp equal to default(UnixTimestamp) is
				// filtered out.
				d.ConnectionTimestampsFailed = ((string)_wrapper.Settings().Get($"{nameof(BluetoothDevice)}.{_id}.{BluetoothDevicePropertyName.connection_timestamps_failed}")).Split(',').Select(s => UnixTimestamp.FromUnixTimeSeconds(global::NumericExtensions.ToLong(s, 0L))).Where(t => t != default(UnixTimestamp)).ToImmutableArray();
				d.ConnectionTimestampsSuccessful = ((string)_wrapper.Settings().Get($"{nameof(BluetoothDevice)}.{_id}.{BluetoothDevicePropertyName.connection_timestamps_successful}")).Split(',').Select(s => UnixTimestamp.FromUnixTimeSeconds(global::NumericExtensions.ToLong(s, 0L))).Where(t => t != default(UnixTimestamp)).ToImmutableArray();
				d.CountReceivedValues = (int)(long)_wrapper.Settings().Get($"{nameof(BluetoothDevice)}.{_id}.{BluetoothDevicePropertyName.count_received_values}");
			});
		}

		/// <summary>
		/// Writes back the same keys _load reads; socket, bond, connection-attempt and live
		/// connection states are not among them, so they start fresh on each construction.
		/// </summary>
		private void _save()
		{
			_wrapper.Settings().Set($"{nameof(BluetoothDevice)}.{this.Id}.{BluetoothDevicePropertyName.name}", this.Name);
			_wrapper.Settings().Set($"{nameof(BluetoothDevice)}.{this.Id}.{BluetoothDevicePropertyName.api}", (long)this.Api);
			_wrapper.Settings().Set($"{nameof(BluetoothDevice)}.{this.Id}.{BluetoothDevicePropertyName.mode}", (long)this.Mode);
			_wrapper.Settings().Set($"{nameof(BluetoothDevice)}.{this.Id}.{BluetoothDevicePropertyName.connection_state_detection_method}", (long)this.ConnectionStateDetectionMethod);
			// A transient FoundByDiscovery is stored as LostAfterDiscovery, so a device seen
			// during the last discovery loads as lost, not as currently found.
			_wrapper.Settings().Set($"{nameof(BluetoothDevice)}.{this.Id}.{BluetoothDevicePropertyName.discovered_state}", (long)(this.DiscoveredState == BluetoothDiscoveredState.FoundByDiscovery ? BluetoothDiscoveredState.LostAfterDiscovery : this.DiscoveredState));
			_wrapper.Settings().Set($"{nameof(BluetoothDevice)}.{this.Id}.{BluetoothDevicePropertyName.socket_connection_function}", this.SocketConnectionFunction ?? string.Empty);
			_wrapper.Settings().Set($"{nameof(BluetoothDevice)}.{this.Id}.{BluetoothDevicePropertyName.connection_count_failed}", this.ConnectionCountFailed);
			_wrapper.Settings().Set($"{nameof(BluetoothDevice)}.{this.Id}.{BluetoothDevicePropertyName.connection_count_successful}", this.ConnectionCountSuccessful);
			// Only the newest 30 timestamps are kept, e.g. 45 recorded failures persist as the
			// last 30 joined with commas.
			_wrapper.Settings().Set($"{nameof(BluetoothDevice)}.{this.Id}.{BluetoothDevicePropertyName.connection_timestamps_failed}", this.ConnectionTimestampsFailed.TakeLast(30).Select(t => t.UnixTimeSeconds.ToString()).Join(","));
			_wrapper.Settings().Set($"{nameof(BluetoothDevice)}.{this.Id}.{BluetoothDevicePropertyName.connection_timestamps_successful}", this.ConnectionTimestampsSuccessful.TakeLast(30).Select(t => t.UnixTimeSeconds.ToString()).Join(","));
			_wrapper.Settings().Set($"{nameof(BluetoothDevice)}.{this.Id}.{BluetoothDevicePropertyName.count_received_values}", this.CountReceivedValues);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetNativeDevice(Android.Bluetooth.BluetoothDevice native_device)
		{
			if (string.IsNullOrEmpty(native_device.Address))
			{
				Log.Fatal($"Bluetooth device: address of native device '{native_device.Name}' is empty. {Environment.StackTrace}");
				return;
			}
			var registered = _native_device == null;

			var previous_device = _native_device;

			_native_device = native_device;
			_address = native_device.Address?.Trim() ?? string.Empty;
			// Maps the Android major class to the local enum by name; a name with no local
			// counterpart becomes Uncategorized.
			_major_class = Enum.TryParse(native_device.BluetoothClass.MajorDeviceClass.ToString(), out BluetoothMajorDeviceClass major_class) ? major_class : BluetoothMajorDeviceClass.Uncategorized;

			this.TrackStateChange(d =>
			{
				d.Api =
					native_device.Type == BluetoothDeviceType.Classic ? BluetoothDeviceApi.CLASSIC :
					native_device.Type == BluetoothDeviceType.Le ? BluetoothDeviceApi.BLE :
					native_device.Type == BluetoothDeviceType.Dual ? BluetoothDeviceApi.CLASSIC : // dual means both CLASSIC and LE are supported, use CLASSIC for normal communication
					BluetoothDeviceApi.None;

				// Only a pure LE device forces BLE mode; Classic and Dual devices keep whatever
				// mode was loaded or coerced.
				if (native_device.Type == BluetoothDeviceType.Le) d.Mode = BluetoothDeviceMode.BLE;

				// Prefers the native name, then the name already held; both empty or null yields
				// an empty string.
				d.Name = native_device.Name?.Trim().NullIfEmpty() ?? d.Name?.NullIfEmpty() ?? string.Empty;
				// These are full upper-case UUID strings, unlike the short service and
				// characteristic keys the GATT callback adds; a null UUID array gives an empty
				// list.
				d.Uuids = native_device.GetUuids()?.Select(u => u.Uuid?.ToString().ToUpperInvariant()).Where(u => u != null).ToImmutableArray() ?? ImmutableArray<string>.Empty;
				var bond = native_device.BondState;
				d.BondState =
					bond == Bond.Bonded ? BluetoothBondState.Bonded :
					bond == Bond.Bonding ? BluetoothBondState.Bonding :
					bond == Bond.None ? BluetoothBondState.BondNone :
					BluetoothBondState.None;
			});

			// The old native handle is disposed only after the new one is installed and the state
			// change has run, so nothing reads a disposed object in between.
			previous_device?.Dispose();

			if (registered) Log.Information($"Bluetooth device: Registered: {this}");
		}

		/// <summary>
		/// Opens a GATT connection with autoConnect set to true, reusing one callback per device.
		/// The result is stored even when null, so DiscoverServicesBLE can detect a failed connect.
		/// Exceptions are logged, not rethrown.
		/// </summary>
		public void ConnectBLE()
		{
			try
			{
				Log.Information("Bluetooth device: Connect BLE: " + this.Name);

				if (_native_gatt_callback == null) _native_gatt_callback = new MyBluetoothGattCallback(this);
				_native_gatt = _native_device.ConnectGatt(Platform.Android.AppContext, true, _native_gatt_callback);
				if (_native_gatt != null)
				{
					Log.Information($"Bluetooth device: Got a native gatt object: {_native_gatt}");
				}
				else
				{
					Log.Information($"Bluetooth device: Did not get a native gatt object: {_native_gatt}");
				}
			}
			catch (Exception ex)
			{
				Log.Fatal($"Bluetooth device: Connect BLE: {ex}");
			}
		}

		/// <summary>
		/// Connects first when no GATT object exists. Discovery is skipped once any UUID is known,
		/// which includes UUIDs copied from the native device in SetNativeDevice. Results arrive
		/// asynchronously in MyBluetoothGattCallback.OnServicesDiscovered.
		/// </summary>
		public void DiscoverServicesBLE()
		{
			try
			{
				Log.Information("Bluetooth device: Discover services BLE: " + this.Name);

				if (_native_gatt == null) ConnectBLE();

				if (_native_gatt == null)
				{
					Log.Fatal("Bluetooth device: Discover services BLE: Native gatt is null: " + this.Name);
					return;
				}

				if (this.Uuids.Length > 0)
				{
					Log.Warning("Bluetooth device: Discover services BLE: There are already some uuids, so services are already discovered. Do nothing. " + this.Name);
					return;
				}

				_native_gatt.DiscoverServices();
			}
			catch (Exception ex)
			{
				Log.Fatal($"Bluetooth device: Discover services BLE: {ex}");
			}
		}

		/// <summary>
		/// The first definition whose check accepts this device wins, so the order from
		/// GetAllDeviceDefinitions decides ties; with no match the previous definition is kept.
		/// </summary>
		private void _updateDefinition()
		{
			foreach (var d in _wrapper.Get<BluetoothService>().GetAllDeviceDefinitions())
			{
				if (d.CheckDeviceSupported(this))
				{
					_definition = d;
					return;
				}
			}
		}

		/// <summary>
		/// Refuses while a socket exists in a busy or connected state. Otherwise it consumes the
		/// one-shot user-request flag, increments the attempt number, drops the old socket
		/// reference and marks Connecting, then builds the socket off the calling thread.
		/// </summary>
		public void ConnectSocket()
		{
			if (this.Socket != null && this.SocketConnectionState.IsAny(BluetoothSocketConnectionState.Connecting, BluetoothSocketConnectionState.Disconnecting, BluetoothSocketConnectionState.Connected))
			{
				Log.Fatal($"Bluetooth Device: cannot connect socket, because there already is a socket and the device is in state {this.SocketConnectionState}: {this}");
				return;
			}

			// Read before the flag is cleared inside the edit, so the user request is credited to
			// this attempt and not the next one.
			var is_requested_by_user = this.ConnectionAttemptNextIsRequestedByUser;

			this.TrackStateChange(d =>
			{
				d.ConnectionAttemptNextIsRequestedByUser = false;
				d.ConnectionAttempt++;
				if (is_requested_by_user)
				{
					// Relies on the edit being visible through `this` at once, so the incremented
					// number is recorded, e.g. attempt 2 becomes 3 and 3 is added.
					d.ConnectionAttemptsRequestedByUser = d.ConnectionAttemptsRequestedByUser.Add(this.ConnectionAttempt);
				}
				if (d.Socket != null)
				{
					d.Socket = null;
				}
				d.SocketConnectionState = BluetoothSocketConnectionState.Connecting;
			});

			// https://stackoverflow.com/questions/42677192/bluetoothsocket-connectasync-doesnt-work-includes-possible-solution

			Tasks.Forget(Task.Run(() => new BluetoothSocket(this, is_requested_by_user)));
		}

		/// <summary>
		/// Does nothing without a native device or when it is already bonded. The attempt timestamp
		/// is recorded only when CreateBond reports the request started; the bond result itself
		/// arrives through later bond-state updates.
		/// </summary>
		public void MakeBond()
		{
			Log.Information($"Bluetooth Device: make bond: {this}");

			if (_native_device != null && _native_device.BondState != Bond.Bonded)
			{
				if (_native_device.CreateBond())
				{
					this.TrackStateChange(d =>
					{
						d.BondTimestampAttempt = UnixTimestamp.Now;
					});
				}
				else
				{
					Log.Fatal($"Bluetooth Device: make bond: immediately returned false!");
				}
			}
		}

		/// <summary>
		/// Single entry point for state edits. It runs the caller's edit, re-derives definition,
		/// mode, logical connection and result states and discovery defaults, then diffs snapshots
		/// to log, announce, persist and notify. The diff relies on edits made through the editable
		/// being visible in _properties afterwards.
		/// </summary>
		public void TrackStateChange(Action<BluetoothDeviceEditable> action)
		{
			var properties_old = _properties.GetSnapshot();
			{
				var d = new BluetoothDeviceEditable(this);
				action(d);

				// The definition is refreshed after the caller's edit because definitions decide
				// support from the device's current state, e.g. its name or UUIDs.
				this._updateDefinition();

				// coerce mode if necessary
				//
				if (!_definition.IsGeneric)
				{
					// Possible modes are combined as flags: a mode is valid when it shares a bit
					// with them. Exactly one possible mode is adopted automatically, e.g. None
					// with only SPP possible becomes SPP; several possible modes leave None
					// unresolved.
					var possible_modes = _definition.GetPossibleActiveModes(this);
					if (this.Mode == BluetoothDeviceMode.None || (this.Mode & possible_modes) == 0)
					{
						if (possible_modes == BluetoothDeviceMode.HID || possible_modes == BluetoothDeviceMode.SPP || possible_modes == BluetoothDeviceMode.BLE)
						{
							Log.Information($"Bluetooth Device: name = {this.Name}: coerce bluetooth device mode from current mode {this.Mode} to {possible_modes} because it is the only possible choice. (definition = {_definition})");
							d.Mode = possible_modes;
						}
						else if (this.Mode != BluetoothDeviceMode.None)
						{
							Log.Fatal($"Bluetooth Device: name = {this.Name}: mode should not be possible: current mode '{this.Mode}' vs possible modes '{possible_modes}' (definition = {_definition}) \n{Environment.StackTrace}");
						}
						else
						{
							Log.Information($"Bluetooth Device: name = {this.Name}: mode is not set, and there are multiple possible modes: '{possible_modes}' (definition = {_definition})");
						}
					}
				}

				// logical connection state changes follow system connection state changes
				//
				if (this.Mode == BluetoothDeviceMode.BLE)
				{
					// For BLE, the logical state mirrors the system state, except that a
					// system-connected device whose required characteristics have not been
					// discovered yet stays logically Connecting.
					if (_definition.HasDiscoveredRequiredCharacteristics(this))
					{
						// These direct casts assume the logical enum shares numeric values with
						// the system and socket connection enums.
						d.LogicalConnectionState = (BluetoothLogicalConnectionState)this.SystemConnectionState;
					}
					else
					{
						if (this.SystemConnectionState == BluetoothSystemConnectionState.Connected)
						{
							d.LogicalConnectionState = BluetoothLogicalConnectionState.Connecting;
						}
						else
						{
							d.LogicalConnectionState = (BluetoothLogicalConnectionState)this.SystemConnectionState;
						}
					}
				}
				else if (this.Mode == BluetoothDeviceMode.SPP)
				{
					d.LogicalConnectionState = (BluetoothLogicalConnectionState)this.SocketConnectionState;
				}
				else
				{
					d.LogicalConnectionState = BluetoothLogicalConnectionState.None;
				}

				// Chosen in priority order: logically connected gives full expectation, else
				// bonded gives partial, else a BLE device that has received values gives partial,
				// else expectation only.
				d.LogicalResultState =
					this.LogicalConnectionState == BluetoothLogicalConnectionState.Connected ? BluetoothLogicalResultState.FullExpectation :
					this.BondState == BluetoothBondState.Bonded ? BluetoothLogicalResultState.PartialExpectation :
					this.Mode == BluetoothDeviceMode.BLE && this.CountReceivedValues != 0 ? BluetoothLogicalResultState.PartialExpectation :
					BluetoothLogicalResultState.ExpectationOnly;

				// Runs on every call, so a device never seen by discovery gets an explicit
				// NeverFoundByDiscovery marked as reliable instead of None.
				if (d.DiscoveredState == BluetoothDiscoveredState.None)
				{
					d.DiscoveredState = BluetoothDiscoveredState.NeverFoundByDiscovery;
					d.DiscoveredStateIsReliable = true;
				}
			}
			var properties_new = _properties.GetSnapshot();

			var properties_changed = new Dictionary<string, string>();
			foreach (var key in properties_new.Keys)
			{
				// Values are compared by their string form, so any two values whose ToString
				// results match count as unchanged; missing keys compare as empty strings.
				var value_new = properties_new.Get<object>(key)?.ToString() ?? string.Empty;
				var value_old = properties_old.Get<object>(key)?.ToString() ?? string.Empty;
				// Reliability flags are left out of the diff, so a change that only flips
				// reliability triggers no log, save or announcement.
				if (!key.ToString().Contains("is_reliable") && value_new != value_old)
				{
					properties_changed[key.ToString()] = value_new;
				}
			}
			// Returning here means an edit that changed nothing causes no save and no service
			// notification.
			if (properties_changed.Count == 0) return;

			using (new LogScope("Bluetooth TrackStateChange"))
			{
				Log.Information($"Bluetooth Device: properties changed: {this}: {JsonConvert.SerializeObject(properties_changed)}");

				var bond_state_old = properties_old.Get<BluetoothBondState>(BluetoothDevicePropertyName.bond_state);
				var bond_state_new = properties_new.Get<BluetoothBondState>(BluetoothDevicePropertyName.bond_state);

				var connection_state_old = properties_old.Get<BluetoothSocketConnectionState>(BluetoothDevicePropertyName.socket_connection_state);
				var connection_state_new = properties_new.Get<BluetoothSocketConnectionState>(BluetoothDevicePropertyName.socket_connection_state);

				var logical_connection_state_old = properties_old.Get<BluetoothLogicalConnectionState>(BluetoothDevicePropertyName.logical_connection_state);
				var logical_connection_state_new = properties_new.Get<BluetoothLogicalConnectionState>(BluetoothDevicePropertyName.logical_connection_state);

				var system_connection_state_old = properties_old.Get<BluetoothSystemConnectionState>(BluetoothDevicePropertyName.system_connection_state);
				var system_connection_state_new = properties_new.Get<BluetoothSystemConnectionState>(BluetoothDevicePropertyName.system_connection_state);

				var discovered_state_old = properties_old.Get<BluetoothDiscoveredState>(BluetoothDevicePropertyName.discovered_state);
				var discovered_state_new = properties_new.Get<BluetoothDiscoveredState>(BluetoothDevicePropertyName.discovered_state);
				var discovered_state_is_reliable_old = properties_old.Get<bool>(BluetoothDevicePropertyName.discovered_state_is_reliable);
				var discovered_state_is_reliable_new = properties_new.Get<bool>(BluetoothDevicePropertyName.discovered_state_is_reliable);

				var connection_attempt_old = properties_old.Get<long>(BluetoothDevicePropertyName.connection_attempt);
				var connection_attempt_new = properties_new.Get<long>(BluetoothDevicePropertyName.connection_attempt);

				// Each announcement runs as its own fire-and-forget task with values captured
				// here, so several changes from one edit may be handled in any order and after
				// this method has returned. Transitions to None are not announced.
				if (bond_state_old != bond_state_new)
				{
					Tasks.Forget(Task.Run(() =>
					{
						if (bond_state_new != BluetoothBondState.None) _announceBondStateChanged(bond_state_old, bond_state_new);
					}));
				}
				if (connection_state_old != connection_state_new)
				{
					Tasks.Forget(Task.Run(() =>
					{
						if (connection_state_new != BluetoothSocketConnectionState.None) _announceSocketConnectionStateChanged(connection_state_old, connection_state_new);
					}));
				}

				if (logical_connection_state_old != logical_connection_state_new)
				{
					Tasks.Forget(Task.Run(() =>
					{
						if (logical_connection_state_new != BluetoothLogicalConnectionState.None) _announceLogicalConnectionStateChanged(logical_connection_state_old, logical_connection_state_new);
					}));
				}
				if (system_connection_state_old != system_connection_state_new)
				{
					Tasks.Forget(Task.Run(() =>
					{
						if (system_connection_state_new != BluetoothSystemConnectionState.None) _announceSystemConnectionStateChanged(system_connection_state_old, system_connection_state_new);
					}));
				}
				if (discovered_state_old != discovered_state_new)
				{
					Tasks.Forget(Task.Run(() =>
					{
						// Discovery changes are announced only when the new state is marked
						// reliable, and only for the found and lost states.
						if (discovered_state_is_reliable_new)
						{
							switch (discovered_state_new)
							{
								case BluetoothDiscoveredState.FoundByDiscovery: _announceFoundByDiscovery(); break;
								case BluetoothDiscoveredState.LostAfterDiscovery: _announceLostByDiscovery(); break;
							}
						}
					}));
				}

				if (connection_attempt_old != connection_attempt_new)
				{
					Tasks.Forget(Task.Run(() =>
					{
						if (connection_attempt_new != 0) _announceConnectionAttemptChanged(connection_attempt_old, connection_attempt_new);
					}));
				}

				if (properties_changed.Count > 0)
				{
					// Saving happens on the calling thread, before the announcement tasks are
					// guaranteed to have run.
					_save();
					_wrapper.Get<BluetoothService>().SendDeviceStateChanged();
				}
			}
		}

		/// <summary>
		/// Logs a connection request only when the new attempt number is in the user-requested
		/// list; automatic attempts leave no entry.
		/// </summary>
		private void _announceConnectionAttemptChanged(long socket_connection_attempt_old, long socket_connection_attempt_new)
		{
			// only log if this was user-requested
			//
			if (this.ConnectionAttemptsRequestedByUser.Contains(socket_connection_attempt_new))
			{
				BluetoothLog.Log(new BluetoothLogEntry(_wrapper) { Type = BluetoothLogType.DEVICE_CONNECTION_REQUESTED, Device = this });
			}
		}

		private void _announceLogicalConnectionStateChanged(BluetoothLogicalConnectionState state_old, BluetoothLogicalConnectionState state_new)
		{
			using (new LogScope())
			{
				// Connecting is logged only for user-requested attempts, which keeps automatic
				// reconnect loops out of the log; all other new states are logged.
				if (this.ConnectionAttemptCurrentIsRequestedByUser || state_new != BluetoothLogicalConnectionState.Connecting)
				{
					BluetoothLog.Log(new BluetoothLogEntry(_wrapper) { Type = BluetoothLogType.DEVICE_LOGICAL_CONNECTION_STATE, Payload = state_new.ToString(), Device = this });
				}

				// Definitions get the change in order, and the first one that returns true stops
				// the loop; the other announce methods below use the same rule.
				foreach (var dd in _wrapper.Get<BluetoothService>().GetAllDeviceDefinitions())
				{
					if (dd.TryHandleLogicalConnectionStateChanged(this, state_old, state_new) == true)
					{
						break;
					}
				}
			}
		}

		private void _announceSystemConnectionStateChanged(BluetoothSystemConnectionState state_old, BluetoothSystemConnectionState state_new)
		{
			using (new LogScope())
			{
				// System-level Connecting is never logged; other states are logged, and no
				// definition is asked to handle system changes.
				if (state_new != BluetoothSystemConnectionState.Connecting) BluetoothLog.Log(new BluetoothLogEntry(_wrapper) { Type = BluetoothLogType.DEVICE_SYSTEM_CONNECTION_STATE, Payload = state_new.ToString(), Device = this });
			}
		}

		/// <summary>
		/// Socket changes are not written to the Bluetooth log here; they only go to the
		/// definitions.
		/// </summary>
		private void _announceSocketConnectionStateChanged(BluetoothSocketConnectionState state_old, BluetoothSocketConnectionState state_new)
		{
			using (new LogScope())
			{
				foreach (var dd in this._wrapper.Get<BluetoothService>().GetAllDeviceDefinitions())
				{
					if (dd.TryHandleSocketConnectionStateChanged(this, state_old, state_new) == true)
					{
						break;
					}
				}
			}
		}

		private void _announceBondStateChanged(BluetoothBondState state_old, BluetoothBondState state_new)
		{
			using (new LogScope())
			{
				if (state_new != BluetoothBondState.None)
				{
					BluetoothLog.Log(new BluetoothLogEntry(_wrapper) { Type = BluetoothLogType.DEVICE_BOND_STATE, Payload = state_new.ToString(), Device = this });
				}

				foreach (var dd in this._wrapper.Get<BluetoothService>().GetAllDeviceDefinitions())
				{
					if (dd.TryHandleBondStateChanged(this, state_old, state_new) == true)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Called only for a reliable transition into FoundByDiscovery; the log entry is written
		/// before any definition runs.
		/// </summary>
		private void _announceFoundByDiscovery()
		{
			using (new LogScope())
			{
				BluetoothLog.Log(new BluetoothLogEntry(this._wrapper) { Type = BluetoothLogType.DISCOVERY_FOUND, Device = this });

				foreach (var dd in this._wrapper.Get<BluetoothService>().GetAllDeviceDefinitions())
				{
					if (dd.TryHandleDeviceFoundByDiscovery(this) == true)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Mirror of the found case for a reliable transition into LostAfterDiscovery.
		/// </summary>
		private void _announceLostByDiscovery()
		{
			using (new LogScope())
			{
				BluetoothLog.Log(new BluetoothLogEntry(this._wrapper) { Type = BluetoothLogType.DISCOVERY_LOST, Device = this });

				foreach (var dd in this._wrapper.Get<BluetoothService>().GetAllDeviceDefinitions())
				{
					if (dd.TryHandleDeviceLostByDiscovery(this) == true)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Receives Android GATT events for one device and turns them into state edits and value
		/// deliveries. Each handled callback catches its own exceptions and still calls the base
		/// implementation.
		/// </summary>
		public sealed class MyBluetoothGattCallback : BluetoothGattCallback
		{
			private readonly BluetoothDevice _device;

			public MyBluetoothGattCallback(BluetoothDevice device)
			{
				_device = device;
			}

			/// <summary>
			/// Records each service's short UUID and each "service:characteristic" pair in Uuids
			/// and turns on notifications for every characteristic. Each addition is its own
			/// TrackStateChange, so a device with 3 services runs at least 3 edits, and duplicates
			/// are skipped.
			/// </summary>
			public override void OnServicesDiscovered(BluetoothGatt gatt, [GeneratedEnum] GattStatus status)
			{
				Log.Information($"Bluetooth device: Gatt: {_device.Name}: {nameof(this.OnServicesDiscovered)}: gatt status = {status}");

				try
				{
					Log.Information($"Bluetooth Device: Discovered Services: name = {_device.Name}, count = {gatt.Services.Count}");
					foreach (var service in gatt.Services)
					{
						var service_uuid = service.Uuid.GetShortUuid();
						Log.Information($"Bluetooth Device: Discovered Service: name = {_device.Name}, service uuid = {service_uuid}");

						_device.TrackStateChange(d =>
						{
							if (!d.Uuids.Contains(service_uuid)) d.Uuids = d.Uuids.Add(service_uuid);
						});

						Log.Information($"Bluetooth Device: Discovered Characteristics: name = {_device.Name}, service uuid = {service_uuid}, count = {service.Characteristics.Count}");
						foreach (var characteristic in service.Characteristics)
						{
							var characteristic_uuid = characteristic.Uuid.GetShortUuid();
							Log.Information($"Bluetooth Device: Discovered Characteristic: name = {_device.Name}, service uuid = {service_uuid}, characteristic uuid = {characteristic_uuid}");
							gatt.SetCharacteristicNotification(characteristic, true);

							var key = service_uuid + ":" + characteristic_uuid;

							_device.TrackStateChange(d =>
							{
								if (!d.Uuids.Contains(key)) d.Uuids = d.Uuids.Add(key);
							});
						}
					}
				}
				catch (Exception ex)
				{
					Log.Fatal(ex);
				}

				base.OnServicesDiscovered(gatt, status);
			}

			/// <summary>
			/// A failed disconnect counts one failure and stamps it. A successful connect counts a
			/// success, resets the failure count and clears failure timestamps, then starts service
			/// discovery on the same GATT object.
			/// </summary>
			public override void OnConnectionStateChange(BluetoothGatt gatt, [GeneratedEnum] GattStatus status, [GeneratedEnum] ProfileState newState)
			{
				Log.Information($"Bluetooth device: Gatt: {_device.Name}: {nameof(this.OnConnectionStateChange)}: gatt status = {status}, profile state = {newState}");

				try
				{
					if (newState == ProfileState.Disconnected && status == GattStatus.Failure)
					{
						_device.TrackStateChange(d =>
						{
							d.ConnectionCountFailed++;
							d.ConnectionTimestampsFailed = d.ConnectionTimestampsFailed.Add(UnixTimestamp.Now);
						});
					}
					else if (newState == ProfileState.Connected)
					{
						_device.TrackStateChange(d =>
						{
							d.ConnectionCountSuccessful++;
							d.ConnectionCountFailed = 0;
							d.ConnectionTimestampsSuccessful = d.ConnectionTimestampsSuccessful.Add(UnixTimestamp.Now);
							d.ConnectionTimestampsFailed = d.ConnectionTimestampsFailed.Clear();
						});

						gatt.DiscoverServices();
					}
				}
				catch (Exception ex)
				{
					Log.Fatal(ex);
				}

				base.OnConnectionStateChange(gatt, status, newState);
			}

			/// <summary>
			/// Decodes the notified bytes as UTF-8, then ASCII, then hex if decoding throws, and
			/// passes the "service:characteristic" key and text to the device's current definition.
			/// </summary>
			public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
			{
				Log.Information($"Bluetooth device: Gatt: {_device.Name}: {nameof(this.OnCharacteristicChanged)}: characteristic = {characteristic.Uuid}");

				try
				{
					var service_uuid = characteristic.Service.Uuid.GetShortUuid();
					var characteristic_uuid = characteristic.Uuid.GetShortUuid();
					var key = service_uuid + ":" + characteristic_uuid;

					var data = characteristic.GetValue();

					Log.Information($"Bluetooth Device: Received Characteristic Value: name = {_device.Name}, service uuid = {service_uuid}, characteristic uuid = {characteristic_uuid}, value data = {data.Select(i => (int)i).Join(",")}");

					string value;
					try
					{
						value = Encoding.UTF8.GetString(data);
					}
					catch (Exception ex)
					{
						Log.Warning(ex);
						try
						{
							value = Encoding.ASCII.GetString(data);
						}
						catch (Exception ex2)
						{
							Log.Warning(ex2);
							value = data.ToHexString();
						}
					}

					Log.Information($"Bluetooth Device: Received Characteristic Value: name = {_device.Name}, key = {key}, value = {value}");

					_device.Definition.TryHandleValueReceived(_device, key, value);
				}
				catch (Exception ex)
				{
					Log.Fatal(ex);
				}

				base.OnCharacteristicChanged(gatt, characteristic);
			}

			/// <summary>
			/// The read, write, descriptor and reliable-write callbacks below only log the event
			/// and defer to the base class.
			/// </summary>
			public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status)
			{
				Log.Information($"Bluetooth device: Gatt: {_device.Name}: {nameof(this.OnCharacteristicRead)}: characteristic = {characteristic.Uuid}, status = {status}");
				base.OnCharacteristicRead(gatt, characteristic, status);
			}

			public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status)
			{
				Log.Information($"Bluetooth device: Gatt: {_device.Name}: {nameof(this.OnCharacteristicWrite)}: characteristic = {characteristic.Uuid}, status = {status}");
				base.OnCharacteristicWrite(gatt, characteristic, status);
			}

			public override void OnDescriptorRead(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, [GeneratedEnum] GattStatus status)
			{
				Log.Information($"Bluetooth device: Gatt: {_device.Name}: {nameof(this.OnDescriptorRead)}: descriptor = {descriptor.Uuid}, status = {status}");
				base.OnDescriptorRead(gatt, descriptor, status);
			}

			public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, [GeneratedEnum] GattStatus status)
			{
				Log.Information($"Bluetooth device: Gatt: {_device.Name}: {nameof(this.OnDescriptorWrite)}: descriptor = {descriptor.Uuid}, status = {status}");
				base.OnDescriptorWrite(gatt, descriptor, status);
			}

			public override void OnReliableWriteCompleted(BluetoothGatt gatt, [GeneratedEnum] GattStatus status)
			{
				Log.Information($"Bluetooth device: Gatt: {_device.Name}: {nameof(this.OnReliableWriteCompleted)}: status = {status}");
				base.OnReliableWriteCompleted(gatt, status);
			}
		}

		/// <summary>
		/// Includes the long property dump, so the string grows with the property store and is used
		/// throughout the log messages above.
		/// </summary>
		public override string ToString()
		{
			return $"[{this.GetType().Name}: id = {_id}, name = {this.Name}, address = {_address}, major_class = {_major_class}, is_logging_allowed = {(this.IsLoggingAllowed ? 1 : 0)}, {_properties.ToStringInternalLong()}]";
		}

		/// <summary>
		/// Ordinal-style id comparison; a null other is compared as an empty string, not ordered
		/// first.
		/// </summary>
		public int CompareTo(BluetoothDevice other)
		{
			return _id.CompareTo(other?._id ?? string.Empty);
		}

		public bool Equals(BluetoothDevice other)
		{
			return other != null && other._id == _id;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as BluetoothDevice);
		}

		/// <summary>
		/// Consistent with Equals, which also uses only the id; a null id hashes to 0.
		/// </summary>
		public override int GetHashCode()
		{
			return _id?.GetHashCode() ?? 0;
		}

		/// <summary>
		/// A non-device argument becomes null and is compared like a null device.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			return this.CompareTo(obj as BluetoothDevice);
		}
	}
}
