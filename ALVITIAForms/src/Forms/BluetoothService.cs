/*
 * Runs the platform-neutral core of a Bluetooth service: subclasses supply the hardware operations
 * through the abstract hooks, and this class runs them from one background thread. StartProcessing
 * starts that thread once; each pass of its loop restarts hardware if asked, refreshes the
 * hardware state, and then, while processing is on and the hardware is powered on, updates devices
 * and may start discovery on the main thread. The discovery and hardware state properties log each
 * real change and notify the registered state handlers and the root page's event handlers on
 * background tasks. StopProcessing only pauses the inner loop; the thread keeps polling.
 */
using ALVITIA.Crypto;
using ALVITIA.Logging;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ALVITIA.Forms
{
    /// <summary>
    /// Subclasses must implement the hardware hooks; the thread loop calls them without holding any
    /// lock, so they must cope with being called from a background thread.
    /// </summary>
    public abstract class BluetoothService : BaseService
    {
        private BluetoothDiscoveryState _discovery_state_internal;
        private UnixTimestamp _discovery_state_timestamp_internal;
        private BluetoothHardwareState _hardware_state_internal;
        /// <summary>
        /// Set once by StartProcessing and never cleared, so at most one loop thread is created per
        /// instance.
        /// </summary>
        private bool _is_thread_started = false;
        private bool _is_thread_processing = false;
        /// <summary>
        /// An int rather than a bool so the loop can read and clear it atomically with
        /// Interlocked.Exchange; 1 means processing was switched on or off since the last pass.
        /// </summary>
        private int _was_thread_processing_changed = 0;
        protected bool _is_turn_off_on_requested = false;
        protected bool _is_turn_off_on_running = false;
        /// <summary>
        /// While this stays zero, the loop begins a hardware restart on every pass even without a
        /// request.
        /// </summary>
        protected int _times_turn_off_on = 0;
        protected bool _had_actual_device_in_range_or_bonded = false;
        protected bool _has_hardware_keyboard_attached = false;
        /// <summary>
        /// The default value lies in the past, so the loop uses the slow delay until
        /// IntensifyProcessing is called.
        /// </summary>
        private UnixTimestamp _intensified_processing_until = default(UnixTimestamp);

        /// <summary>
        /// Both locks are static, so they are shared by every instance of every subclass.
        /// </summary>
        protected static readonly object _hardware_lock = new object();
        protected static readonly object _thread_lock = new object();

        protected abstract bool _restartHardwareIsSupported();
        protected abstract void _restartHardwareBegin();
        protected abstract void _restartHardwareLoopStep();
        protected abstract void _updateHardwareStateIfSupported();
        protected abstract bool _startDiscovery();
        protected abstract bool _stopDiscovery();
        protected abstract void _updateDevices();
        protected abstract void _askUserToEnableHardwareIfNeeded(IWindowContext window_context);
        public abstract void ResetHardware();

        private readonly AtomicArray<IBluetoothGlobalStateHandler> _state_handlers = new AtomicArray<IBluetoothGlobalStateHandler>();

        public BluetoothService()
            : base()
        {
        }

        public BluetoothDiscoveryState GetDiscoveryState()
        {
            return _discovery_state_internal;
        }

        /// <summary>
        /// Setting a different value stamps the change time, logs it and notifies handlers; setting
        /// the same value does nothing at all, not even a timestamp update.
        /// </summary>
        protected BluetoothDiscoveryState _discovery_state
        {
            get
            {
                return _discovery_state_internal;
            }
            set
            {
                if (_discovery_state_internal != value)
                {
                    BluetoothDiscoveryState old_value = _discovery_state_internal;
                    _discovery_state_internal = value;
                    _discovery_state_timestamp_internal = UnixTimestamp.Now;
                    Log.Information($"Bluetooth Discovery: State changed: {old_value} => {value}");
                    if (value == BluetoothDiscoveryState.Running)
                    {
                        BluetoothLog.Log(new BluetoothLogEntry(_wrapper) { Type = BluetoothLogType.DISCOVERY_START });
                    }
                    else if (value == BluetoothDiscoveryState.Stopped)
                    {
                        BluetoothLog.Log(new BluetoothLogEntry(_wrapper) { Type = BluetoothLogType.DISCOVERY_STOP });
                    }
                    Log.Information("_state_handlers = " + string.Join(",", _state_handlers.Select(o => o.ToString())));
                    foreach (var handler in _state_handlers)
                    {
                        // Each handler runs on its own task and the setter does not wait, so
                        // handlers may run in any order and after later state changes.
                        Tasks.Forget(Task.Run(() =>
                        {
                            handler.HandleBluetoothDiscoveryStateChanged();
                        }));
                    }
                    Tasks.Forget(Task.Run(() =>
                    {
                        _invokeOnHandlerOnWorkerThread(nameof(IBluetoothEventHandler.HandleBluetoothDiscoveryStateChanged),
                                                       h => h.HandleBluetoothDiscoveryStateChanged());
                    }));
                }
            }
        }

        /// <summary>
        /// The discovery decision reads this to hold a five-second pause after discovery stops
        /// before asking handlers whether to rediscover.
        /// </summary>
        protected UnixTimestamp _discovery_state_timestamp
        {
            get
            {
                return _discovery_state_timestamp_internal;
            }
            set
            {
                _discovery_state_timestamp_internal = value;
            }
        }

        public BluetoothHardwareState GetHardwareState()
        {
            return _hardware_state_internal;
        }

        /// <summary>
        /// Works like _discovery_state: only a real change is logged to both logs and sent to
        /// handlers, and the loop's inner part runs only while this is PoweredOn.
        /// </summary>
        protected BluetoothHardwareState _hardware_state
        {
            get
            {
                return _hardware_state_internal;
            }
            set
            {
                if (_hardware_state_internal != value)
                {
                    BluetoothHardwareState old_value = _hardware_state_internal;
                    _hardware_state_internal = value;
                    Log.Information($"Bluetooth Hardware: State changed: {old_value} => {value}");
                    BluetoothLog.Log(new BluetoothLogEntry(_wrapper) { Type = BluetoothLogType.HARDWARE_STATE, Payload = value.ToString() });
                    Log.Information("_state_handlers = " + string.Join(",", _state_handlers.Select(o => o.ToString())));
                    foreach (var handler in _state_handlers)
                    {
                        Tasks.Forget(Task.Run(() =>
                        {
                            handler.HandleBluetoothHardwareStateChanged();
                        }));
                    }
                    Tasks.Forget(Task.Run(() =>
                    {
                        _invokeOnHandlerOnWorkerThread(nameof(IBluetoothEventHandler.HandleBluetoothHardwareStateChanged),
                                                       h => h.HandleBluetoothHardwareStateChanged());
                    }));
                }
            }
        }

        /// <summary>
        /// Sends the device-changed event to the same two audiences as the state setters, without
        /// any change check, so each call notifies every handler.
        /// </summary>
        public void SendDeviceStateChanged()
        {
            foreach (var handler in _state_handlers)
            {
                Tasks.Forget(Task.Run(() =>
                {
                    handler.HandleBluetoothDeviceStateChanged();
                }));
            }
            Tasks.Forget(Task.Run(() =>
            {
                _invokeOnHandlerOnWorkerThread(nameof(IBluetoothEventHandler.HandleBluetoothDeviceStateChanged),
                                               h => h.HandleBluetoothDeviceStateChanged());
            }));
        }

        /// <summary>
        /// The added callback runs on a background task, so it may arrive after events sent to the
        /// new handler.
        /// </summary>
        public void AddStateHandler(IBluetoothGlobalStateHandler value)
        {
            _state_handlers.Add(value);
            Tasks.Forget(Task.Run(() =>
            {
                value.HandleHandlerAdded();
            }));
        }

        public void RemoveStateHandler(IBluetoothGlobalStateHandler value)
        {
            _state_handlers.Remove(value);
            Tasks.Forget(Task.Run(() =>
            {
                value.HandleHandlerRemoved();
            }));
        }

        /// <summary>
        /// Returns false when no devices are known.
        /// </summary>
        public bool IsAnySupportedDeviceReady()
        {
            return BluetoothDevices.GetKnownDevices(_wrapper).Any(d => d.LogicalResultState == BluetoothLogicalResultState.ReadyToUse);
        }

        /// <summary>
        /// Returns every registered definition, highest Priority first.
        /// </summary>
        public IEnumerable<BluetoothDeviceDefinition> GetAllDeviceDefinitions()
        {
            return _wrapper.GetMultiple(t => typeof(BluetoothDeviceDefinition).IsAssignableFrom(t))
                           .OfType<BluetoothDeviceDefinition>()
                           .OrderByDescending(d => d.Priority);
        }

        /// <summary>
        /// Any exception from the subclass hook is logged as fatal and swallowed, so callers never
        /// see it.
        /// </summary>
        public void AskUserToEnableHardwareIfNeeded(IWindowContext window_context)
        {
            try
            {
                _askUserToEnableHardwareIfNeeded(window_context);
            }
            catch (Exception ex)
            {
                Log.Fatal($"Bluetooth-related exception during {nameof(AskUserToEnableHardwareIfNeeded)}: {ex}");
            }
        }

        /// <summary>
        /// If processing is already on, nothing happens. If it was off, the flag is set and the
        /// change marked; a new thread is created only the first time, otherwise the running loop
        /// just resumes its inner part.
        /// </summary>
        public void StartProcessing()
        {
            lock (_thread_lock)
            {
                if (!_is_thread_processing)
                {
                    _is_thread_processing = true;
                    _was_thread_processing_changed = 1;
                    if (_is_thread_started)
                    {
                        return;
                    }
                    _is_thread_started = true;
                }
                else
                {
                    return;
                }
            }
            // The thread is started after the lock is released; _is_thread_started is already
            // true, so a concurrent call cannot start a second thread.
            var thread = new Thread(_internalThreadLoop);
            thread.Start();
        }

        /// <summary>
        /// Only clears the flag; the inner loop leaves within about 300 ms of its sleep checks, and
        /// the thread itself keeps running.
        /// </summary>
        public void StopProcessing()
        {
            lock (_thread_lock)
            {
                if (_is_thread_processing)
                {
                    _is_thread_processing = false;
                    _was_thread_processing_changed = 1;
                }
            }
        }

        /// <summary>
        /// For example, a ten-second duration makes the loop wait 500 ms instead of 3000 ms between
        /// passes until ten seconds from now; a later call replaces the earlier end time rather
        /// than extending it.
        /// </summary>
        public void IntensifyProcessing(TimeSpan duration)
        {
            lock (_thread_lock)
            {
                _intensified_processing_until = UnixTimestamp.Now + duration;
            }
        }

        /// <summary>
        /// Does nothing when there is no root page instance. Exceptions are logged as fatal and not
        /// rethrown, so a failing handler cannot stop the loop or a state setter.
        /// </summary>
        protected void _invokeOnHandlerOnWorkerThread(string name, Func<IBluetoothEventHandler, BluetoothHandleResult> action, bool silent = false)
        {
            try
            {
                RootPageControl.FirstInstance?.RecursiveBluetoothEventOnWorkerThread(name, action, silent);
            }
            catch (Exception ex)
            {
                Log.Fatal($"{nameof(RootPageControl.RecursiveBluetoothEventOnWorkerThread)} invoke on {nameof(RootPageControl)} from {(this != null ? GetType().FullName : null)} failed: {name}: {ex}");
            }
        }

        private void _resetFailureCounters()
        {
            // Takes a snapshot of the known devices before changing each one.
            var devices = BluetoothDevices.GetKnownDevices(_wrapper).ToImmutableArray();
            foreach (var device in devices)
            {
                device.TrackStateChange(d => {
                    d.ConnectionCountFailed = 0;
                    d.ConnectionTimestampsFailed = d.ConnectionTimestampsFailed.Clear();
                });
            }
        }

        /// <summary>
        /// The thread waits three seconds before its first pass; the outer loop never ends, so the
        /// thread lives for the rest of the process.
        /// </summary>
        private void _internalThreadLoop()
        {
            Thread.Sleep(3000);
            var fast_discovery_delay = TimeSpan.FromMilliseconds(500);
            var slow_discovery_delay = TimeSpan.FromMilliseconds(3000);
            long i = 0;
            var stopwatch = new Stopwatch();
            // Fake devices are added about four seconds after the loop starts, on a separate task.
            Tasks.Forget(Task.Run(async () =>
            {
                await Task.Delay(4000);
                AddFakeDevices();
            }));
            UnixTimestamp timestamp_last_discovery = default(UnixTimestamp);
            while (true)
            {
                _wrapper.UpdateDebug();
                // An ongoing restart is advanced one step per pass; a new one is begun only on
                // request or while the restart counter is zero.
                if (_restartHardwareIsSupported())
                {
                    if (_is_turn_off_on_running)
                    {
                        _restartHardwareLoopStep();
                    }
                    else if (_is_turn_off_on_requested || _times_turn_off_on == 0)
                    {
                        _restartHardwareBegin();
                    }
                }
                _updateHardwareStateIfSupported();
                // Runs only while processing is on, the hardware reports PoweredOn and Bluetooth
                // is enabled; if any of these fails, the outer loop waits 700 ms and polls the
                // hardware again.
                while (_is_thread_processing && _hardware_state == BluetoothHardwareState.PoweredOn && BluetoothExtensions.IsEnabled())
                {
                    {

                        _wrapper.UpdateDebug();
                        // Work is collected into one delegate so it runs in one main-thread call;
                        // devices are always updated before any discovery start added below.
                        Action after_discovery_start = () => { };
                        after_discovery_start += () =>
                        {
                            _updateDevices();
                        };
                        // After processing is switched on or off, discovery starts at once and
                        // failure counters are reset. timestamp_last_discovery is not set here, so
                        // on the next pass the decision still sees its default and asks for
                        // discovery again.
                        if (Interlocked.Exchange(ref _was_thread_processing_changed, 0) == 1)
                        {
                            Log.Information("Bluetooth Discovery: start discovery because processing was recently started");
                            after_discovery_start += () =>
                            {
                                _startDiscovery();
                            };
                            _resetFailureCounters();
                        }
                        else
                        {
                            // Only this branch records when discovery was last requested, which
                            // drives the ten-minute rule in _inThreadLoopDecideIfDiscovery.
                            if (_inThreadLoopDecideIfDiscovery(ref timestamp_last_discovery, out var discovery_requesters))
                            {
                                timestamp_last_discovery = UnixTimestamp.Now;
                                Log.Information("Bluetooth Discovery: start discovery again, because it was requested by " + string.Join(" and ", discovery_requesters) + ".");
                                after_discovery_start += () =>
                                {
                                    _startDiscovery();
                                };
                            }
                            if (_inThreadLoopDecideIfResetFailureCounters())
                            {
                                _resetFailureCounters();
                            }
                        }
                        // Blocks the loop until the main thread has run the collected work.
                        MainThread.Of(_wrapper).WaitForInvokeOnMainThread(after_discovery_start);
                        // Both checks are true on the first pass (i is 0), so the log is sent and
                        // a collection runs right away, then every 10th and every 50th pass.
                        if (i % 10 == 0)
                        {
                            DK_Benchmark.SendLog();
                        }
                        if (i % 50 == 0)
                        {
                            GC.Collect();
                        }
                        i++;
                        // Chosen on each pass, so an IntensifyProcessing call takes effect from
                        // the next wait.
                        var delay = UnixTimestamp.Now < _intensified_processing_until ? fast_discovery_delay : slow_discovery_delay;
                        stopwatch.Restart();
                        while (stopwatch.Elapsed < delay)
                        {
                            // Sleeps in slices of 50 to 300 ms so a stop is seen quickly. With a
                            // 3000 ms delay the slices are 300 ms until fewer remain; if 120 ms
                            // remain it sleeps 120, and if 20 remain it still sleeps 50.
                            Thread.Sleep(TimeSpan.FromMilliseconds(Math.Max(50, Math.Min(300, (delay - stopwatch.Elapsed).TotalMilliseconds))));
                            if (!_is_thread_processing)
                            {
                                break;
                            }
                        }
                        stopwatch.Stop();
                    }
                }
                Thread.Sleep(TimeSpan.FromMilliseconds(700));
            }
        }

        /// <summary>
        /// Discovery is wanted when handlers ask for it after discovery has been stopped for over
        /// five seconds, or when no discovery has been recorded yet, or when the last one was over
        /// ten minutes ago. The requester names are returned only for the log message.
        /// </summary>
        private bool _inThreadLoopDecideIfDiscovery(ref UnixTimestamp timestamp_last_discovery, out List<string> out_discovery_requesters)
        {
            var discovery_requesters = new List<string>(1);
            bool should_do_discovery = false;
            lock (_hardware_lock)
            {
                if (_discovery_state == BluetoothDiscoveryState.Stopped)
                {
                    if ((UnixTimestamp.Now - _discovery_state_timestamp).TotalSeconds > 5)
                    {
                        // The handler walk runs in silent mode; each handler that asks for
                        // discovery is named, and PassThrough lets the walk reach the remaining
                        // handlers.
                        _invokeOnHandlerOnWorkerThread(nameof(IBluetoothEventHandler.ShouldDoBluetoothDiscovery), h => {
                            if (h.ShouldDoBluetoothDiscovery())
                            {
                                should_do_discovery = true;
                                discovery_requesters.Add(h?.GetType().FullName);
                            }
                            return BluetoothHandleResult.PassThrough;
                        }, true);
                    }
                }
                // A default timestamp means no discovery has been recorded on this thread yet.
                if (timestamp_last_discovery == default(UnixTimestamp) ||
                    (UnixTimestamp.Now - timestamp_last_discovery).TotalMinutes > 10)
                {
                    should_do_discovery = true;
                    discovery_requesters.Add("'timestamp_last_discovery'");
                }
            }
            out_discovery_requesters = discovery_requesters;
            return should_do_discovery;
        }

        /// <summary>
        /// Returns true if any handler reached by the walk asks for a reset; PassThrough keeps the
        /// walk going past the first yes.
        /// </summary>
        private bool _inThreadLoopDecideIfResetFailureCounters()
        {
            bool should_reset_failure_counters = false;
            _invokeOnHandlerOnWorkerThread(nameof(IBluetoothEventHandler.ShouldResetFailureCounters), h => {
                if (h.ShouldResetFailureCounters())
                {
                    should_reset_failure_counters = true;
                }
                return BluetoothHandleResult.PassThrough;
            }, true);
            return should_reset_failure_counters;
        }

        /// <summary>
        /// Registers five fake devices for users with the bluetooth-debug2 role or on the test
        /// runtime platform, then marks the scanner device bonded and sets its connection state.
        /// </summary>
        internal void AddFakeDevices()
        {
            if (_wrapper.AuthenticationDetails.CurrentUser.HasRole("bluetooth-debug2") || Platform.Is(OperatingSystem.TEST_RUNTIME_HAS_BLAZED))

            {
                // GetInstance is called with fixed ids, so a repeated call works with the same ids
                // again.
                var BCST_70 = BluetoothDevices.GetInstance(_wrapper, "FAKE_INATECK_1");
                BCST_70.SetFake("BCST-70-FAKE-TEST", "FAKE_INATECK_1", BluetoothMajorDeviceClass.Peripheral);
                var BarCodeScannerHIDDevice1 = BluetoothDevices.GetInstance(_wrapper, "FAKE_TERA_1");
                BarCodeScannerHIDDevice1.SetFake("BarCode Scanner HID FAKE TEST", "FAKE_TERA_1", BluetoothMajorDeviceClass.Peripheral);
                var OtherDevice1 = BluetoothDevices.GetInstance(_wrapper, "FAKE_OTHER_1");
                OtherDevice1.SetFake("Fake Other Device 1", "FAKE_OTHER_1", BluetoothMajorDeviceClass.Networking);
                var OtherDevice2 = BluetoothDevices.GetInstance(_wrapper, "FAKE_OTHER_2");
                OtherDevice2.SetFake("Fake Other Device 2", "FAKE_OTHER_2", BluetoothMajorDeviceClass.Networking);
                var OtherDevice3 = BluetoothDevices.GetInstance(_wrapper, "FAKE_OTHER_3");
                OtherDevice3.SetFake("Fake Other Device 3", "FAKE_OTHER_3", BluetoothMajorDeviceClass.Networking);
                double rand = new Random().Next();
                // Both state changes are applied to the same device, one after the other, so the
                // second one sets the state it keeps.
                BCST_70.TrackStateChange(d =>
                {
                    d.BondState = BluetoothBondState.Bonded;
                    d.SocketConnectionState = rand > 0.5 ? BluetoothSocketConnectionState.CONNECTED : BluetoothSocketConnectionState.DISCONNECTED;
                });
                BCST_70.TrackStateChange(d =>
                {
                    d.BondState = BluetoothBondState.Bonded;
                    d.SocketConnectionState = rand > 0.5 ? BluetoothSocketConnectionState.DISCONNECTED : BluetoothSocketConnectionState.CONNECTED;
                });
            }
        }
    }
}
