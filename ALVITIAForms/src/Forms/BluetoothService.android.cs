/*
 * Connects the app's shared Bluetooth service layer to the Android Bluetooth stack. The service
 * looks up the system manager and adapter, registers one broadcast receiver for adapter,
 * discovery, connection, pairing and bond events, and requests a proxy for each profile type.
 * Broadcasts and the service's polling methods both take `_hardware_lock`, and both write the
 * shared `_hardware_state`, `_discovery_state` and the per-device state reached through
 * `BluetoothDevices`. Most entry points call `_initHardware` first, so the hardware is set up
 * lazily and only once until `_destroyHardware` runs. Exceptions are logged and not rethrown, so
 * failing system calls come back as logged errors or `false` results.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using Android;
using Android.Bluetooth;
using Android.Content;
using Android.Runtime;
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Java.Lang;
using Java.Util;
using AndroidBluetoothAdapter = Android.Bluetooth.BluetoothAdapter;
using AndroidBluetoothDevice = Android.Bluetooth.BluetoothDevice;
using AndroidBluetoothGatt = Android.Bluetooth.BluetoothGatt;
using AndroidBluetoothGattService = Android.Bluetooth.BluetoothGattService;

namespace ALVITIA.Forms
{
    /// <summary>
    /// Android implementation of `BluetoothService`, driven by the base class through its overrides
    /// and by activity lifecycle and key-event hooks.
    /// </summary>
    public sealed class AndroidBluetoothService : BluetoothService
    {
        /// <summary>
        /// Holds one entry per profile whose proxy has connected at least once; `is_added` turns
        /// false after the system reports that profile disconnected, and the list is emptied when
        /// the hardware is torn down.
        /// </summary>
        private readonly AtomicArray<(ProfileType profile, IBluetoothProfile proxy, bool is_added)> _profile_proxies = new AtomicArray<(ProfileType profile, IBluetoothProfile proxy, bool is_added)>();

        /// <summary>
        /// One listener is created per profile requested in `_initHardware`, and it forwards proxy
        /// connect and disconnect callbacks to the owning service.
        /// </summary>
        private sealed class MyBluetoothProfileServiceListener : Java.Lang.Object, IBluetoothProfileServiceListener
        {
            private readonly Wrapper _wrapper;
            private readonly AndroidBluetoothService _service;
            private readonly ProfileType _profile;

            public MyBluetoothProfileServiceListener(Wrapper wrapper, AndroidBluetoothService service, ProfileType profile)
            {
                _wrapper = wrapper;
                _service = service;
                _profile = profile;
            }

            /// <summary>
            /// A profile that differs from the one this listener was built for is logged as fatal,
            /// but the proxy is still stored under the profile the system passed in.
            /// </summary>
            public void OnServiceConnected(ProfileType profile, IBluetoothProfile proxy)
            {
                if (profile != _profile)
                    Log.Fatal($"This should never happen. {nameof(IBluetoothProfileServiceListener)}.{nameof(OnServiceConnected)}: profile type in class ({_profile}) does not the requested profile type: {profile}");

                Log.Information($"{nameof(IBluetoothProfileServiceListener)}.{nameof(OnServiceConnected)}: profile type = {_profile}, proxy = {proxy?.ToString()} ({proxy?.GetType().FullName})");
                // The callback has no lock of its own; `_addBluetoothProfile` takes the hardware
                // lock before it touches the shared list.
                _service._addBluetoothProfile(profile, proxy);
            }

            /// <summary>
            /// As with connects, a mismatched profile is only logged, and the disconnect is still
            /// applied to the profile passed in.
            /// </summary>
            public void OnServiceDisconnected(ProfileType profile)
            {
                if (profile != _profile)
                    Log.Fatal($"This should never happen. {nameof(IBluetoothProfileServiceListener)}.{nameof(OnServiceDisconnected)}: profile type in class ({_profile}) does not the requested profile type: {profile}");

                Log.Information($"{nameof(IBluetoothProfileServiceListener)}.{nameof(OnServiceDisconnected)}: profile type = {_profile}");
                _service._removeBluetoothProfile(profile);
            }

        }

        /// <summary>
        /// Receives every Android broadcast registered in `_initHardware` and turns each one into
        /// changes to the service state or to device state.
        /// </summary>
        private sealed class MyBroadcastReceiver : BroadcastReceiver
        {
            private readonly Wrapper _wrapper;
            private readonly AndroidBluetoothService _service;

            public MyBroadcastReceiver(Wrapper wrapper, AndroidBluetoothService service)
            {
                _wrapper = wrapper;
                _service = service;
            }

            /// <summary>
            /// Each registered action has its own branch inside one lock and one log scope; any
            /// exception is caught and logged so that one bad intent does not escape the receiver.
            /// </summary>
            public override void OnReceive(Context context, Intent intent)
            {
                string action = intent.Action;
                // Discovery results for devices without a name are dropped here, before any log
                // scope or lock is taken, so unnamed nearby devices produce no work and no log
                // entries.
                if (action == AndroidBluetoothDevice.ActionFound)
                {
                    if (string.IsNullOrEmpty(((AndroidBluetoothDevice)intent.GetParcelableExtra(AndroidBluetoothDevice.ExtraDevice)).Name))
                        return;
                }

                using (var ls = new LogScope($"Bluetooth Broadcast Receiver ('{action}')"))
                {
                    try
                    {
                        // This is the same lock the service's hardware methods take, so a
                        // broadcast cannot change state while `_updateDevices` or discovery start
                        // or stop is running.
                        lock (_hardware_lock)
                        {
                            if (action == AndroidBluetoothAdapter.ActionStateChanged)
                            {
                                // If an extra is missing, `GetIntExtra` returns 0; 0 is none of
                                // Off, On, TurningOff or TurningOn, so the switch below maps it to
                                // `Unsupported`.
                                var previous_state = (Android.Bluetooth.State)intent.GetIntExtra(AndroidBluetoothAdapter.ExtraPreviousState, 0);
                                var new_state = (Android.Bluetooth.State)intent.GetIntExtra(AndroidBluetoothAdapter.ExtraState, 0);

                                Log.Information($"Bluetooth Hardware: native hardware state changed from {previous_state} to {new_state}");

                                // Stores the new native state in the service's own enum;
                                // `_restartHardwareLoopStep` reads this value to decide when to
                                // switch the adapter back on.
                                _service._hardware_state = new_state switch
                                {
                                    Android.Bluetooth.State.Off => BluetoothHardwareState.PoweredOff,
                                    Android.Bluetooth.State.On => BluetoothHardwareState.PoweredOn,
                                    Android.Bluetooth.State.TurningOff => BluetoothHardwareState.PoweringOff,
                                    Android.Bluetooth.State.TurningOn => BluetoothHardwareState.PoweringOn,
                                    _ => BluetoothHardwareState.Unsupported,
                                };
                            }
                            else if (action == AndroidBluetoothDevice.ActionAclConnected ||
                                    action == AndroidBluetoothDevice.ActionAclDisconnected ||
                                    action == AndroidBluetoothDevice.ActionAclDisconnectRequested)
                            {
                                // Maps each of the three ACL actions accepted by the surrounding
                                // condition to the matching event connection state.
                                var new_state = action == AndroidBluetoothDevice.ActionAclConnected
                                    ? BluetoothEventConnectionState.Connected
                                    : action == AndroidBluetoothDevice.ActionAclDisconnected
                                    ? BluetoothEventConnectionState.Disconnected
                                    : action == AndroidBluetoothDevice.ActionAclDisconnectRequested
                                    ? BluetoothEventConnectionState.DisconnectRequested
                                    : BluetoothEventConnectionState.Unknown;

                                // Devices are keyed by `GetUniqueId`, so the same physical device
                                // always resolves to the same shared instance, which is then
                                // rebound to the current native object.
                                var native_device = (AndroidBluetoothDevice)intent.GetParcelableExtra(AndroidBluetoothDevice.ExtraDevice);
                                var unique_id = native_device.GetUniqueId();
                                var device = BluetoothDevices.GetInstance(_wrapper, unique_id);
                                device.SetNativeDevice(native_device);

                                Log.Information($"Bluetooth Action ACL Event: {action}: device: {device}");

                                // Only the event connection state changes here; system and socket
                                // connection states are reconciled separately in `_updateDevices`.
                                device.TrackStateChange(d =>
                                {
                                    d.EventConnectionState = new_state;
                                });
                            }
                            else if (action == AndroidBluetoothAdapter.ActionDiscoveryStarted)
                            {
                                Log.Information("Bluetooth Discovery: started");

                                // When a new scan starts, every device seen by an earlier scan is
                                // marked unreliable; `ActionFound` marks the devices that answer
                                // again, and `ActionDiscoveryFinished` treats the rest as lost.
                                foreach (var device in BluetoothDevices.GetKnownDevices(_wrapper))
                                {
                                    if (device.DiscoveredState != BluetoothDiscoveredState.NeverFoundByDiscovery)
                                    {
                                        device.TrackStateChange(d =>
                                        {
                                            d.DiscoveredStateIsReliable = false;
                                        });
                                    }
                                }

                                // This replaces the `Starting` value that `_startDiscovery` set
                                // before asking the adapter to scan.
                                _service._discovery_state = BluetoothDiscoveryState.Running;
                            }
                            else if (action == AndroidBluetoothAdapter.ActionDiscoveryFinished)
                            {
                                Log.Information("Bluetooth Discovery: stopping");

                                // Example: a device found in the last scan is set unreliable at
                                // start; if it does not answer during this scan it is still
                                // unreliable here and becomes `LostAfterDiscovery`.
                                _service._discovery_state = BluetoothDiscoveryState.Idle;

                                foreach (var device in BluetoothDevices.GetKnownDevices(_wrapper))
                                {
                                    if (device.DiscoveredStateIsReliable == false)
                                    {
                                        device.TrackStateChange(d =>
                                        {
                                            d.DiscoveredStateIsReliable = true;
                                            d.DiscoveredState = BluetoothDiscoveredState.LostAfterDiscovery;
                                        });
                                    }
                                }
                            }
                            else if (action == AndroidBluetoothDevice.ActionFound)
                            {
                                var native_device = (AndroidBluetoothDevice)intent.GetParcelableExtra(AndroidBluetoothDevice.ExtraDevice);
                                var unique_id = native_device.GetUniqueId();

                                // The early return above already drops unnamed devices; only named
                                // ones are recorded as found.
                                if (!string.IsNullOrEmpty(native_device.Name))
                                {
                                    var device = BluetoothDevices.GetInstance(_wrapper, unique_id);
                                    device.SetNativeDevice(native_device);

                                    Log.Information($"Bluetooth Discovery: found device: {device}");

                                    // Marks the device as found and reliable again, so the finish
                                    // handler leaves it out of the lost devices.
                                    device.TrackStateChange(d =>
                                    {
                                        d.DiscoveredState = BluetoothDiscoveredState.FoundByDiscovery;
                                        d.DiscoveredStateIsReliable = true;
                                    });
                                }
                            }
                            else if (action == AndroidBluetoothDevice.ActionPairingRequest)
                            {
                                Log.Information("Bluetooth Device: Pairing Request");

                                var native_device = (AndroidBluetoothDevice)intent.GetParcelableExtra(AndroidBluetoothDevice.ExtraDevice);
                                var unique_id = native_device.GetUniqueId();

                                // A pairing request for a device that is already bonded is only
                                // logged as fatal; nothing is confirmed in that case.
                                if (native_device.BondState == Bond.Bonded)
                                {
                                    var device = BluetoothDevices.GetInstance(_wrapper, unique_id);
                                    device.SetNativeDevice(native_device);

                                    Log.Information($"Bluetooth Device: Pairing does not make any sense, device is already paired? {device}");
                                    Log.Fatal($"Bluetooth Device: Pairing does not make any sense, device is already paired? {device}");
                                }
                                else
                                {
                                    var device = BluetoothDevices.GetInstance(_wrapper, unique_id);
                                    device.SetNativeDevice(native_device);

                                    Log.Information($"Bluetooth Device: Pairing: {device}");
                                    Log.State($"Bluetooth Device: Pairing: {device}");

                                    try
                                    {
                                        // Confirms the pairing for the user without a prompt; if
                                        // the platform refuses, the exception is logged and the
                                        // broadcast still ends normally.
                                        native_device.SetPairingConfirmation(true);
                                    }
                                    catch (System.Exception e)
                                    {
                                        Log.Fatal($"Bluetooth Device: Pairing: Failed to set pairing confirmation: {device} \n \n {e}");
                                    }
                                }
                            }
                            else if (action == AndroidBluetoothDevice.ActionBondStateChanged)
                            {
                                Log.Information("Bluetooth Device: Bond State Changed");

                                var native_device = (AndroidBluetoothDevice)intent.GetParcelableExtra(AndroidBluetoothDevice.ExtraDevice);
                                var unique_id = native_device.GetUniqueId();

                                // Only rebinds the native device to the shared instance; no bond
                                // state is written in this branch.
                                BluetoothDevices.GetInstance(_wrapper, unique_id).SetNativeDevice(native_device);
                            }
                            else
                            {
                                // Only the actions registered in `_initHardware` should reach this
                                // receiver, so anything else is logged as fatal.
                                Log.Fatal("Bluetooth Device: Unknown action received: " + action);
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        Log.Fatal($"Bluetooth Broadcast Receiver: {action}: {e}");
                    }
                }
            }
        }

        /// <summary>
        /// The receiver, manager and adapter are created in `_initHardware` and cleared in
        /// `_destroyHardware`; other methods use `_manager` and `_adapter` only after calling
        /// `_initHardware`.
        /// </summary>
        private MyBroadcastReceiver _receiver = null;

        private BluetoothManager _manager = null;
        private AndroidBluetoothAdapter _adapter = null;

        /// <summary>
        /// Guards `_initHardware` and `_destroyHardware` so that repeated calls do nothing until
        /// the state flips.
        /// </summary>
        private bool _is_initialized;

        /// <summary>
        /// Tears down what `_initHardware` built, so that a following `_initHardware` registers the
        /// receiver again and requests fresh profile proxies.
        /// </summary>
        private void _destroyHardware()
        {
            lock (_hardware_lock)
            {
                if (!_is_initialized)
                    return;

                _is_initialized = false;

                var context = global::Android.App.Application.Context;

                {
                    // The receiver was registered once per action, but a single unregister call on
                    // Android removes it for all of its filters.
                    var receiver = _receiver;
                    if (receiver != null)
                        context.UnregisterReceiver(receiver);
                }
                _receiver = null;
                _manager = null;

                _adapter = null;
                // Profile entries are dropped without waiting for disconnect callbacks; the
                // proxies requested by the next `_initHardware` fill the list again.
                _profile_proxies.Clear();
            }
        }

        /// <summary>
        /// Sets up the system services, the broadcast receiver and the profile proxies once; the
        /// monitor is reentrant, so callers that already hold `_hardware_lock` can call this.
        /// </summary>
        private void _initHardware()
        {
            lock (_hardware_lock)
            {
                if (_is_initialized)
                    return;
                _is_initialized = true;

                var context = global::Android.App.Application.Context;

                // Throws when the system manager or the default adapter is missing; every caller
                // catches the exception and logs it.
                _manager = context.GetSystemService(Context.BluetoothService) as BluetoothManager
                    ?? throw new System.Exception($"Could not get {nameof(BluetoothManager)}");

                _adapter = AndroidBluetoothAdapter.DefaultAdapter
                    ?? throw new System.Exception($"Could not get {nameof(AndroidBluetoothAdapter)}");

                // A single receiver instance serves every action, and each action is registered
                // with its own filter.
                _receiver = new MyBroadcastReceiver(
                    _wrapper,
                    this
                );

                context.RegisterReceiver(_receiver, new IntentFilter(AndroidBluetoothAdapter.ActionStateChanged));

                context.RegisterReceiver(_receiver, new IntentFilter(AndroidBluetoothAdapter.ActionDiscoveryStarted));
                context.RegisterReceiver(_receiver, new IntentFilter(AndroidBluetoothAdapter.ActionDiscoveryFinished));
                context.RegisterReceiver(_receiver, new IntentFilter(AndroidBluetoothDevice.ActionFound));

                context.RegisterReceiver(_receiver, new IntentFilter(AndroidBluetoothDevice.ActionAclConnected));
                context.RegisterReceiver(_receiver, new IntentFilter(AndroidBluetoothDevice.ActionAclDisconnectRequested));
                context.RegisterReceiver(_receiver, new IntentFilter(AndroidBluetoothDevice.ActionAclDisconnected));
                context.RegisterReceiver(_receiver, new IntentFilter(AndroidBluetoothDevice.ActionPairingRequest));
                context.RegisterReceiver(_receiver, new IntentFilter(AndroidBluetoothDevice.ActionBondStateChanged));

                // Asks for a proxy for each `ProfileType` value from 1 to 19 except `Sap`, giving
                // 18 requests.
                var known_profiles = Enumerable.Range(1, 19)
                    .Select(i => (ProfileType)i)
                    .Except(new ProfileType[]
                    {
                        ProfileType.Sap,
                    })
                    .ToArray();

                foreach (var profile in known_profiles)
                {
                    try
                    {
                        Log.Information($"Try to establish {nameof(IBluetoothProfileServiceListener)}: profile = {profile}");
                        // The call only starts the request; the proxy arrives later through the
                        // listener's `OnServiceConnected`, which stores it with
                        // `_addBluetoothProfile`.
                        var proxy_has_been_established = _adapter.GetProfileProxy(
                            context: context,
                            listener: new MyBluetoothProfileServiceListener(
                                    wrapper: _wrapper,
                                    service: this,
                                    profile: profile
                                ),
                            profile: profile
                        );

                        // A `false` result means no proxy will arrive for this profile; it is
                        // logged as a warning and the loop moves on to the next profile.
                        if (!proxy_has_been_established)
                        {
                            Log.Warning($"Got false as return value when trying to establish {nameof(IBluetoothProfileServiceListener)}: profile = {profile}");
                        }
                    }
                    catch (System.Exception e)
                    {
                        Log.Fatal($"Failed to establish {nameof(IBluetoothProfileServiceListener)}: profile = {profile}: {e}");
                    }
                }
            }
        }

        /// <summary>
        /// Tells the base class that restarting the adapter is not supported on this platform.
        /// </summary>
        protected override bool _restartHardwareIsSupported() => false;

        /// <summary>
        /// First half of a power cycle: it updates the base-class counters and flags, turns the
        /// adapter off, and leaves switching it back on to `_restartHardwareLoopStep`.
        /// </summary>
        protected override void _restartHardwareBegin()
        {
            lock (_hardware_lock)
            {
                try
                {
                    // Counts the attempt, clears the pending request and marks the cycle as
                    // running, so that `_restartHardwareLoopStep` starts acting on it.
                    _times_turn_off_on++;
                    _is_turn_off_on_requested = false;
                    _is_turn_off_on_running = true;

                    Log.Information("Bluetooth Turn off and on: init hardware...");
                    _initHardware();
                    Log.Information("Bluetooth Turn off and on: turn it off.");
                    // `Disable` returns right away; the real power-off is reported later through
                    // `ActionStateChanged`, which updates `_hardware_state`.
                    var result = _adapter.Disable();
                    Log.Information($"Bluetooth Turn off and on: turn it off: immediate result = {result}");
                }
                catch (System.Exception e)
                {
                    Log.Fatal($"Bluetooth Turn off and on: failed: {e}");
                }
            }
        }

        /// <summary>
        /// Called repeatedly while a cycle runs: once the state reads powered off it asks the
        /// adapter to enable, and once it reads powered on the cycle ends.
        /// </summary>
        protected override void _restartHardwareLoopStep()
        {
            if (!_is_turn_off_on_running)
                return;

            // `_hardware_state` is written by the receiver's state-change branch and by
            // `_updateHardwareStateIfSupported`, so this step depends on one of them having run
            // since `Disable`.
            if (_hardware_state.IsAny(BluetoothHardwareState.PoweredOff))
            {
                Log.Information("Bluetooth Turn off and on: turn it back on.");
                var result = _adapter.Enable();
                Log.Information($"Bluetooth Turn off and on: turn it back on: immediate result = {result}");
            }
            else if (_hardware_state.IsAny(BluetoothHardwareState.PoweredOn))
            {
                // Clearing the flag makes later loop steps return at once until the next
                // `_restartHardwareBegin`.
                Log.Information("Bluetooth Turn off and on: turn on seems to have worked.");
                _is_turn_off_on_running = false;
            }
        }

        /// <summary>
        /// Rebuilds all Android-side registrations by tearing down and initializing again under the
        /// lock.
        /// </summary>
        public override void ResetHardware()
        {
            lock (_hardware_lock)
            {
                try
                {
                    // Both calls take the same lock again, which a reentrant monitor allows;
                    // `_destroyHardware` must run first or `_initHardware` would return early.
                    _destroyHardware();
                    _initHardware();
                }
                catch (System.Exception e)
                {
                    Log.Fatal($"Bluetooth Discovery: reset hardware failed: {e}");
                }
            }
        }

        /// <summary>
        /// Platform callback that reports whether a hardware keyboard is attached; it is set from
        /// outside through `SetHasHardwareKeyboardAttachedFunc`.
        /// </summary>
        private Func<bool> _has_hardware_keyboard_attached_func;

        public void SetHasHardwareKeyboardAttachedFunc(Func<bool> has_hardware_keyboard_attached_func)
        {
            _has_hardware_keyboard_attached_func = has_hardware_keyboard_attached_func;
        }

        private void _updateHasHardwareKeyboard()
        {
            // With no callback set, the base flag is false, so `TryHandleKeyEvent` treats no
            // device as a keyboard.
            _has_hardware_keyboard_attached = _has_hardware_keyboard_attached_func?.Invoke() ?? false;
        }

        /// <summary>
        /// Refreshes the keyboard flag and reads the adapter state into `_hardware_state`, using
        /// the same mapping as the broadcast receiver.
        /// </summary>
        protected override void _updateHardwareStateIfSupported()
        {
            lock (_hardware_lock)
            {
                try
                {
                    _initHardware();
                    _updateHasHardwareKeyboard();

                    // A null adapter makes the switch input null, which only the discard arm
                    // matches, so the state becomes `Unsupported`.
                    _hardware_state = _adapter?.State switch
                    {
                        State.Off => BluetoothHardwareState.PoweredOff,
                        State.On => BluetoothHardwareState.PoweredOn,
                        State.TurningOff => BluetoothHardwareState.PoweringOff,
                        State.TurningOn => BluetoothHardwareState.PoweringOn,
                        _ => BluetoothHardwareState.Unsupported,
                    };
                }
                catch (System.Exception e)
                {
                    Log.Fatal($"Bluetooth Update Hardware State: failed: {e}");
                }
            }
        }

        /// <summary>
        /// Replaces any earlier entry for the profile, so the list keeps at most one entry per
        /// profile, marked as added.
        /// </summary>
        private void _addBluetoothProfile(ProfileType profile, IBluetoothProfile proxy)
        {
            lock (_hardware_lock)
            {
                _profile_proxies.RemoveAll(o => o.profile == profile);
                _profile_proxies.Add((profile, proxy, true));
            }
        }

        /// <summary>
        /// Keeps the proxy but stores the entry with `is_added` false; a profile that never
        /// connected leaves the list unchanged.
        /// </summary>
        private void _removeBluetoothProfile(ProfileType profile_removed)
        {
            lock (_hardware_lock)
            {
                foreach (var (profile, proxy, is_added) in _profile_proxies)
                {
                    if (profile == profile_removed)
                    {
                        _profile_proxies.RemoveAll(o => o.profile == profile);
                        _profile_proxies.Add((profile, proxy, false));
                    }
                }
            }
        }

        public void HandleNewIntent(global::Android.App.Activity activity, Intent intent)
        {
        }

        /// <summary>
        /// Resuming an activity restarts processing, and exceptions are logged so they do not reach
        /// the activity.
        /// </summary>
        public void HandleResume(global::Android.App.Activity activity)
        {
            try
            {
                Log.Information("Bluetooth Handle Resume: start processing (if not still running) because activity was resumed.");
                StartProcessing();
            }
            catch (System.Exception e)
            {
                Log.Fatal($"Bluetooth-related exception during HandleResume event: {e}");
            }
        }

        public void HandlePause(global::Android.App.Activity activity)
        {
            // The flag is set by `_updateDevices` when a real, non-generic device is bonded or
            // logically connected; processing then keeps running while the app is in the
            // background.
            if (_had_actual_device_in_range_or_bonded)
            {
                Log.Information("Bluetooth Handle Pause: do not suspend processing because actual supported device is in range or bonded.");
            }
            else
            {
                Log.Information("Bluetooth Handle Pause: suspend processing because no actual supported device is in range or bonded.");

                try
                {
                    StopProcessing();
                }
                catch (System.Exception e)
                {
                    Log.Fatal($"Bluetooth-related exception during HandlePause event: {e}");
                }
            }
        }

        /// <summary>
        /// Gives a key event to the one bonded device that may act as a hardware keyboard; `true`
        /// means the event was consumed and `false` means the caller should handle it.
        /// </summary>
        public bool TryHandleKeyEvent(Android.Views.KeyEvent e)
        {
            try
            {
                // Collects every device of every definition that may act as a keyboard, is bonded,
                // and is present while the platform reports an attached hardware keyboard.
                var matching_devices = new List<(BluetoothDeviceDefinition def, BluetoothDevice device)>();

                foreach (var def in _wrapper.Get<BluetoothService>().GetAllDeviceDefinitions())
                {
                    foreach (var device in def.GetDevices())
                    {
                        Log.Information($"TryHandleKeyEvent: MayWorkAsHardwareKeyboard ({device.Id}) = {def.MayWorkAsHardwareKeyboard(device)} && device.BondState ({device.BondState}) == {BluetoothBondState.Bonded} && _has_hardware_keyboard_attached ({_has_hardware_keyboard_attached})");

                        if (def.MayWorkAsHardwareKeyboard(device) &&
                            device.BondState == BluetoothBondState.Bonded &&
                            _has_hardware_keyboard_attached)
                        {
                            matching_devices.Add((def, device));
                        }
                    }
                }

                // With two or more candidates the source of the key is unclear, so the event is
                // consumed and the user is told to keep only one scanner connected, with each
                // candidate's title numbered from 1.
                if (matching_devices.Count >= 2)
                {
                    Dialogs.OpenMessageBox(null, (_wrapper.GetLanguage() == "DE" ?
                        "Es ist mehr als ein Barcodescanner gekoppelt, der im Tastatur-Modus arbeitet. Bitte stellen Sie sicher, dass nur ein Scanner angeschlossen ist." :
                        "More than one HID-based bluetooth barcode scanenr is connected. Please connect only one.") +
                        " \n \n" + string.Concat(matching_devices.Select((d, i) => $"{i + 1}) {d.def.Title} \n \n"))
                    );

                    return true;
                }
                else if (matching_devices.Count == 1)
                {
                    // With exactly one candidate the loop runs once, handing the event to that
                    // device's definition.
                    foreach (var (def, device) in matching_devices)
                    {
                        def.HandleKeyEvent(device, e);
                        break;
                    }

                    return true;
                }
            }
            catch (System.Exception e2)
            {
                Log.Fatal($"Bluetooth-related exception during TryHandleKeyEvent: {e2}");
            }

            // Reached when nothing matched or an exception was logged, so the key goes through
            // normal handling.
            return false;
        }

        /// <summary>
        /// Checks only whether the adapter is enabled and shows a message if not; the adapter is
        /// not switched on here.
        /// </summary>
        protected override void _askUserToEnableHardwareIfNeeded(IWindowContext window_context)
        {
            lock (_hardware_lock)
            {
                try
                {
                    Log.Information("Bluetooth Discovery: starting...");

                    _initHardware();

                    if (!_adapter.IsEnabled)
                    {
                        Dialogs.OpenMessageBox(window_context, "#bluetooth please enable bluetooth in system settings");
                    }
                }
                catch (System.Exception e)
                {
                    Log.Fatal($"Bluetooth-related exception during {nameof(_askUserToEnableHardwareIfNeeded)}: {e}");
                }
            }
        }

        /// <summary>
        /// Starts a discovery scan and returns `true` only when the request was issued; each guard
        /// that blocks it returns `false` with a warning.
        /// </summary>
        protected override bool _startDiscovery()
        {
            lock (_hardware_lock)
            {
                try
                {
                    Log.Information("Bluetooth Discovery: starting...");

                    _initHardware();

                    // Discovery needs a current activity, so none is started while no activity is
                    // available.
                    if (Platform.Android.CurrentActivity == null)
                    {
                        Log.Warning("Bluetooth Discovery: could not start discovery because activity is null.");
                        return false;
                    }

                    // No scan is started while any known device is in the middle of bonding.
                    if (BluetoothDevices.GetKnownDevices(_wrapper).Any(d =>
                        d.BondState == BluetoothBondState.Bonding
                    ))
                    {
                        Log.Warning("Bluetooth Discovery: could not start discovery because some device is currently bonding.");
                        return false;
                    }

                    if (_adapter.IsDiscovering)
                    {
                        Log.Warning("Bluetooth Discovery: could not start discovery because it is already running...");
                        return false;
                    }

                    // `Starting` is set before the request; the receiver moves it to `Running` on
                    // `ActionDiscoveryStarted` and to `Idle` on `ActionDiscoveryFinished`.
                    _discovery_state = BluetoothDiscoveryState.Starting;
                    _adapter.StartDiscovery();

                    Log.Information("Bluetooth Discovery: started...");
                    return true;
                }
                catch (System.Exception e)
                {
                    Log.Fatal($"Bluetooth Discovery: start failed: {e}");
                    return false;
                }
            }
        }

        /// <summary>
        /// Cancels a running scan; an idle adapter also counts as success, so `false` means only
        /// that an exception was caught.
        /// </summary>
        protected override bool _stopDiscovery()
        {
            lock (_hardware_lock)
            {
                try
                {
                    Log.Information("Bluetooth Discovery: stopping discovery...");

                    _initHardware();

                    if (_adapter.IsDiscovering)
                    {
                        _adapter.CancelDiscovery();
                        Log.Information("Bluetooth Discovery: stopped discovery...");
                    }
                    else
                    {
                        Log.Information("Bluetooth Discovery: could not stop discovery because it was not running...");
                    }

                    return true;
                }
                catch (System.Exception e)
                {
                    Log.Fatal($"Bluetooth Discovery: stop failed: {e}");
                    return false;
                }
            }
        }

        /// <summary>
        /// Polling pass: records the named GATT-connected and bonded devices from Android, then
        /// reconciles every known device's connection, bond and discovery flags and starts
        /// connections where needed.
        /// </summary>
        protected override void _updateDevices()
        {
            using (var ls = new LogScope($"Bluetooth Update Devices"))
            {
                try
                {
                    lock (_hardware_lock)
                    {
                        DK_Benchmark.Start("_updateDevices_init");
                        _initHardware();
                        _updateHasHardwareKeyboard();
                        DK_Benchmark.Stop("_updateDevices_init");

                        // These lists hold the unique ids seen in this pass; each known device's
                        // `Id` is checked against them below.
                        var connected_addresses = new List<string>();
                        var bonded_addresses = new List<string>();

                        DK_Benchmark.Start("_updateDevices_GetDevicesMatchingConnectionStates");
                        DK_Benchmark.Stop("_updateDevices_GetDevicesMatchingConnectionStates");

                        DK_Benchmark.Start($"_updateDevices_GetConnectedDevices(Gatt)");
                        // Gets the devices the manager reports as connected over GATT; unnamed
                        // devices are skipped, as in the broadcast receiver, and the index is not
                        // used.
                        foreach (var (i, native_device) in _manager.GetConnectedDevices(ProfileType.Gatt).ToArray().Select((o, i) => (i, o)))
                        {
                            if (!string.IsNullOrEmpty(native_device.Name))
                            {
                                var unique_id = native_device.GetUniqueId();
                                var device = BluetoothDevices.GetInstance(_wrapper, unique_id);
                                device.SetNativeDevice(native_device);
                                connected_addresses.Add(unique_id);
                            }
                        }
                        DK_Benchmark.Stop("_updateDevices_GetConnectedDevices(Gatt)");

                        DK_Benchmark.Start("_updateDevices_BondedDevices");
                        // Named bonded devices are bound to their shared instances and recorded,
                        // so stale bond states can be detected below.
                        foreach (var (i, native_device) in _adapter.BondedDevices.ToArray().Select((o, i) => (i, o)))
                        {
                            if (!string.IsNullOrEmpty(native_device.Name))
                            {
                                var unique_id = native_device.GetUniqueId();
                                var device = BluetoothDevices.GetInstance(_wrapper, unique_id);
                                device.SetNativeDevice(native_device);
                                bonded_addresses.Add(unique_id);
                            }
                        }
                        DK_Benchmark.Stop("_updateDevices_BondedDevices");

                        DK_Benchmark.Start("_updateDevices_GetKnownDevices");
                        // Iterates a snapshot of the known devices, so the loop sees a fixed set
                        // even if the set changes while it runs.
                        var devices = BluetoothDevices.GetKnownDevices(_wrapper).ToImmutableArray();
                        foreach (var (i, device) in devices.Select((o, i) => (i, o)))
                        {
                            // A device on the GATT connected list becomes `Connected`; any other
                            // device becomes `Disconnected` only if it already had a state other
                            // than `None`, so devices never seen connected stay `None`.
                            if (connected_addresses.Contains(device.Id))
                            {
                                device.TrackStateChange(d =>
                                {
                                    d.SystemConnectionState = BluetoothSystemConnectionState.Connected;
                                });
                            }
                            else
                            {
                                device.TrackStateChange(d =>
                                {
                                    if (d.SystemConnectionState != BluetoothSystemConnectionState.None)
                                    {
                                        d.SystemConnectionState = BluetoothSystemConnectionState.Disconnected;
                                    }
                                });
                            }

                            // A device still marked bonded but missing from the adapter's bonded
                            // list has been unpaired outside the app and is set to `Unbonded`.
                            if (device.BondState == BluetoothBondState.Bonded &&
                                !bonded_addresses.Contains(device.Id))
                            {
                                device.TrackStateChange(d =>
                                {
                                    d.BondState = BluetoothBondState.Unbonded;
                                });
                            }

                            if (device.BondState == BluetoothBondState.Bonding)
                            {
                                // A bond attempt older than 40 seconds is given up; for example,
                                // an attempt started 41 s ago becomes `Timeout`.
                                if ((UnixTimestamp.Now - device.BondTimestampAttempt).TotalSeconds > 40)
                                {
                                    device.TrackStateChange(d =>
                                    {
                                        d.BondState = BluetoothBondState.Timeout;
                                    });
                                }
                            }

                            // Classic devices that are real, non-generic, bonded, not
                            // socket-connected, socket-capable and not known to be
                            // system-disconnected get a socket connection attempt.
                            if (!device.IsFake &&
                                !device.Definition.IsGeneric &&
                                device.Api == BluetoothDeviceApi.CLASSIC &&
                                device.BondState == BluetoothBondState.Bonded &&
                                device.SocketConnectionState.IsAny(BluetoothSocketConnectionState.None, BluetoothSocketConnectionState.Disconnected, BluetoothSocketConnectionState.ConnectionFailed) &&
                                device.Definition.IsSocketConnectionSupported(device) &&
                                !(device.SystemConnectionState == BluetoothSystemConnectionState.Disconnected) &&
                                device.Definition.IsSocketConnectionSupported(device))
                            {
                                // Automatic retries stop after 3 failed connections; a
                                // user-requested attempt goes through no matter how many have
                                // failed.
                                if (device.ConnectionAttemptNextIsRequestedByUser || device.ConnectionCountFailed < 3)
                                {
                                    device.ConnectSocket();
                                }
                            }

                            // BLE devices that are real, non-generic and not system-connected get
                            // a connection attempt, limited by the same three-failure rule.
                            if (!device.IsFake &&
                                !device.Definition.IsGeneric &&
                                device.Api == BluetoothDeviceApi.BLE &&
                                device.SystemConnectionState.IsAny(BluetoothSystemConnectionState.None, BluetoothSystemConnectionState.Disconnected, BluetoothSystemConnectionState.ConnectionFailed))
                            {
                                if (device.ConnectionAttemptNextIsRequestedByUser || device.ConnectionCountFailed < 3)
                                {
                                    device.ConnectBLE();
                                }
                            }

                            if (!device.IsFake &&
                                !device.Definition.IsGeneric &&
                                device.Api == BluetoothDeviceApi.BLE &&
                                device.SystemConnectionState.IsAny(BluetoothSystemConnectionState.Connected))
                            {
                                // A connected BLE device with no known service UUIDs has its
                                // services discovered again.
                                if (device.Uuids.Length == 0)
                                {
                                    Log.Information($"DiscoverServices ({device.Id} {device.Name}) because Uuids are empty");
                                    device.DiscoverServicesBLE();
                                }
                            }

                            // Sets the flag that keeps `HandlePause` from stopping processing; it
                            // is set to true here and never to false in this method.
                            if (!device.IsFake &&
                                !device.Definition.IsGeneric)
                            {
                                if (device.BondState == BluetoothBondState.Bonded ||
                                    device.LogicalConnectionState == BluetoothLogicalConnectionState.Connected)
                                {
                                    _had_actual_device_in_range_or_bonded = true;
                                }
                            }

                            // Per-device logging happens only when debug device detection is on,
                            // which is the only use of the index.
                            if (BluetoothExtensions.HasDebugDeviceDetection())
                            {
                                Log.Information($"known device {i} of {devices.Length}: {device}");
                            }
                        }
                        DK_Benchmark.Stop("_updateDevices_GetKnownDevices");
                    }
                }
                catch (System.Exception e)
                {
                    Log.Fatal(e);
                }
            }
        }
    }
}
