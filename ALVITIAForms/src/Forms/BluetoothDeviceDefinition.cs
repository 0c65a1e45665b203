/*
 * Defines the per-device-type base: each public query or TryHandle method first asks the protected
 * _checkDeviceSupported hook and only then calls the matching protected hook. Subclasses override
 * those hooks, which otherwise report false, None or null. A TryHandle result of null means the
 * device is not supported, while true or false is the hook's answer. GetDevices filters the
 * wrapper's known devices with the same check. The barcode region buffers characters from a device
 * typing as a keyboard and, on Enter, sends the buffered text on a worker thread to the root
 * page's handlers, then plays a beep that depends on the outcome.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public abstract class BluetoothDeviceDefinition
    : BaseService
    {
        /// <summary>
        /// The language argument is ignored, so every language resolves to the same generic beep
        /// file; subclasses may override these virtual properties.
        /// </summary>
        public virtual LocalizedExternalResource SoundBeep1 { get; } = LocalizedExternalResource.Create(language => ExternalResource.FromRelativePath("bluetooth", "generic", "beep1.wav"));
        public virtual LocalizedExternalResource SoundBeep2 { get; } = LocalizedExternalResource.Create(language => ExternalResource.FromRelativePath("bluetooth", "generic", "beep2.wav"));
        public virtual LocalizedExternalResource SoundBeep3 { get; } = LocalizedExternalResource.Create(language => ExternalResource.FromRelativePath("bluetooth", "generic", "beep3.wav"));
        public virtual ImageResource ProductImage { get; } = ExternalResource.FromRelativePath("bluetooth", "generic", "product_image.png");

        /// <summary>
        /// The hardware state control shows a generic definition's devices by device name instead
        /// of by Title.
        /// </summary>
        public virtual bool IsGeneric => false;
        /// <summary>
        /// The generic definition overrides this with -1, below this default of 0.
        /// </summary>
        public virtual long Priority => 0;
        public virtual string Title => string.Empty;

        /// <summary>
        /// Appears in the barcode event name; falls back to an empty string when FullName is null.
        /// </summary>
        public override string ToString()
        => GetType().FullName ?? "";

        public bool CheckDeviceSupported(BluetoothDevice device)
        => _checkDeviceSupported(device);

        /// <summary>
        /// The &amp;&amp; short-circuits, so the subclass hook runs only for devices that pass the
        /// support check.
        /// </summary>
        public bool MayWorkAsHardwareKeyboard(BluetoothDevice device)
        => _checkDeviceSupported(device) && _mayWorkAsHardwareKeyboard(device);

        public bool HasDiscoveredRequiredCharacteristics(BluetoothDevice device)
        => _checkDeviceSupported(device) && _hasDiscoveredRequiredCharacteristics(device);

        /// <summary>
        /// Unlike the neighbouring queries, this calls its hook without first checking support.
        /// </summary>
        public BluetoothDeviceMode GetPossibleActiveModes(BluetoothDevice device)
        => _getPossibleActiveModes(device);

        /// <summary>
        /// A null result means the definition has no setup page.
        /// </summary>
        public virtual BasePageControl? CreateSetupPage(IWindowContext window_context)
        => null;

        /// <summary>
        /// Returns null for an unsupported device, so callers can tell "not this definition's
        /// device" apart from a false result, which means "supported but not handled".
        /// </summary>
        public bool? TryHandleLogicalConnectionStateChanged(BluetoothDevice device, BluetoothLogicalConnectionState state_old, BluetoothLogicalConnectionState state_new)
        {
            if (_checkDeviceSupported(device))
            {
                return _handleLogicalConnectionStateChanged(device, state_old, state_new);
            }
            else
            {
                return null;
            }
        }

        public bool? TryHandleSocketConnectionStateChanged(BluetoothDevice device, BluetoothSocketConnectionState state_old, BluetoothSocketConnectionState state_new)
        {
            if (_checkDeviceSupported(device))
            {
                return _handleSocketConnectionStateChanged(device, state_old, state_new);
            }
            else
            {
                return null;
            }
        }

        public bool? TryHandleBondStateChanged(BluetoothDevice device, BluetoothBondState state_old, BluetoothBondState state_new)
        {
            if (_checkDeviceSupported(device))
            {
                return _handleBondStateChanged(device, state_old, state_new);
            }
            else
            {
                return null;
            }
        }

        public bool? TryHandleDeviceFoundByDiscovery(BluetoothDevice device)
        {
            if (_checkDeviceSupported(device))
            {
                return _handleDeviceFoundByDiscovery(device);
            }
            else
            {
                return null;
            }
        }

        public bool? TryHandleDeviceLostByDiscovery(BluetoothDevice device)
        {
            if (_checkDeviceSupported(device))
            {
                return _handleDeviceLostByDiscovery(device);
            }
            else
            {
                return null;
            }
        }

        public bool? TryHandleValueReceived(BluetoothDevice device, string key, string value)
        {
            if (_checkDeviceSupported(device))
            {
                return _handleValueReceived(device, key, value);
            }
            else
            {
                return null;
            }
        }

        public bool IsSocketConnectionSupported(BluetoothDevice device)
        => _checkDeviceSupported(device) && _isSocketConnectionSupported(device);

        /// <summary>
        /// Because this defaults to false, the base class accepts no device and none of the other
        /// hooks run until a subclass overrides it.
        /// </summary>
        protected virtual bool _checkDeviceSupported(BluetoothDevice device)
        => false;

        protected virtual bool _mayWorkAsHardwareKeyboard(BluetoothDevice device)
        => false;

        protected virtual bool _hasDiscoveredRequiredCharacteristics(BluetoothDevice device)
        => false;

        protected virtual BluetoothDeviceMode _getPossibleActiveModes(BluetoothDevice device)
        => BluetoothDeviceMode.None;

        protected virtual bool _handleLogicalConnectionStateChanged(BluetoothDevice device, BluetoothLogicalConnectionState state_old, BluetoothLogicalConnectionState state_new)
        => false;

        protected virtual bool _handleSocketConnectionStateChanged(BluetoothDevice device, BluetoothSocketConnectionState state_old, BluetoothSocketConnectionState state_new)
        => false;

        protected virtual bool _handleBondStateChanged(BluetoothDevice device, BluetoothBondState state_old, BluetoothBondState state_new)
        => false;

        protected virtual bool _handleDeviceFoundByDiscovery(BluetoothDevice device)
        => false;

        protected virtual bool _handleDeviceLostByDiscovery(BluetoothDevice device)
        => false;

        protected virtual bool _handleValueReceived(BluetoothDevice device, string key, string value)
        => false;

        protected virtual bool _isSocketConnectionSupported(BluetoothDevice device)
        => false;

        /// <summary>
        /// Lazy iterator: the known-device list is read again, and each device is checked again,
        /// every time the result is enumerated.
        /// </summary>
        public IEnumerable<BluetoothDevice> GetDevices()
        {
            foreach (var device in _wrapper.GetKnownDevices())
            {
                if (_checkDeviceSupported(device))
                {
                    yield return device;
                }
            }
        }

        /// <summary>
        /// Counts a device as connected if either its app-level logical state or its system-level
        /// state is Connected, and stops at the first match.
        /// </summary>
        public bool IsLogicallyConnected()
        {
            foreach (var device in GetDevices())
            {
                if (device.LogicalConnectionState == BluetoothLogicalConnectionState.Connected
                || device.SystemConnectionState == BluetoothSystemConnectionState.Connected)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same test, but also returns the first matching device; out_device is null when the
        /// method returns false.
        /// </summary>
        public bool IsLogicallyConnected(out BluetoothDevice? out_device)
        {
            foreach (var device in GetDevices())
            {
                if (device.LogicalConnectionState == BluetoothLogicalConnectionState.Connected
                || device.SystemConnectionState == BluetoothSystemConnectionState.Connected)
                {
                    out_device = device;
                    return true;
                }
            }
            out_device = null;
            return false;
        }

        #region barcodes

        /// <summary>
        /// Each definition instance has its own buffer, but all instances share the static lock
        /// below, so barcode handling is serialized across every definition.
        /// </summary>
        private readonly System.Text.StringBuilder _barcode_parts = new System.Text.StringBuilder();
        private static readonly object _barcode_parts_lock = new object();

        /// <summary>
        /// Exceptions are logged rather than thrown, so one bad character does not break the
        /// caller's key handling.
        /// </summary>
        public void HandleBarcodeCharReceived(BluetoothDevice device, char c)
        {
            try
            {
                lock (_barcode_parts_lock)
                {
                    _barcode_parts.Append(c);
                }
            }
            catch (System.Exception ex)
            {
                Log.Fatal($"{nameof(HandleBarcodeCharReceived)} on {this?.GetType().FullName} failed: {ex}");
            }
        }

        public void HandleBarcodeEnterReceived(BluetoothDevice device)
        {
            try
            {
                lock (_barcode_parts_lock)
                {
                    // Reading and clearing under the lock means characters that arrive afterwards
                    // start a new barcode.
                    var barcode = _barcode_parts.ToString();
                    _barcode_parts.Clear();
                    // An Enter with nothing buffered does nothing: no dispatch, no beep and no
                    // count change.
                    if (!string.IsNullOrEmpty(barcode))
                    {
                        var name = $"barcode '{barcode}' from '{this}' with device '{device}'";
                        // The handler chain runs on a pool thread with the captured local barcode,
                        // so clearing the buffer does not affect it and the caller is not blocked.
                        Tasks.Forget(Task.Run(delegate
                        {
                            try
                            {
                                // With no root page the result stays Unhandled, so the "not
                                // handled" beep (SoundBeep3) plays.
                                var result = BarcodeHandleResult.Unhandled;
                                var top = RootPageControl.FirstInstance;
                                if (top != null)
                                {
                                    result = top.RecursiveBarcodeEventOnWorkerThread(name, (h) =>
                                        h.TryHandleBarcodeOnWorkerThread(this, device, barcode)
                                        );
                                }
                                // Beep1 plays when the barcode was handled, Beep3 when it was not,
                                // and Beep2 on an exception; none of them plays while sounds are
                                // disabled.
                                if (result == BarcodeHandleResult.Handled)
                                {
                                    if (BluetoothExtensions.HasSounds())
                                    {
                                        AudioPlayer.Play(_wrapper, SoundBeep1, new AudioPlayerOptions { Volume = 1.0 });
                                    }
                                }
                                else
                                {
                                    if (BluetoothExtensions.HasSounds())
                                    {
                                        AudioPlayer.Play(_wrapper, SoundBeep3, new AudioPlayerOptions { Volume = 1.0 });
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                Log.Fatal($"{nameof(RootPageControl.RecursiveBarcodeEventOnWorkerThread)} invoke on {nameof(RootPageControl)} from {this?.GetType().FullName} failed: {name}: {ex}");
                                if (BluetoothExtensions.HasSounds())
                                {
                                    AudioPlayer.Play(_wrapper, SoundBeep2, new AudioPlayerOptions { Volume = 1.0 });
                                }
                            }
                        }));

                        // The received-value count goes up as soon as the work is scheduled,
                        // whatever the handlers later return.
                        device.TrackStateChange(d =>
                        {
                            d.CountReceivedValues++;
                        });
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Fatal($"{nameof(HandleBarcodeEnterReceived)} on {this?.GetType().FullName} failed: {ex}");
            }
        }

        /// <summary>
        /// Only key-down events are used, so each physical press that yields a character is
        /// buffered once. The nested calls
        /// take the same lock again, which Monitor allows because it is re-entrant.
        /// </summary>
        public void HandleKeyEvent(BluetoothDevice device, Android.Views.KeyEvent e)
        {
            try
            {
                lock (_barcode_parts_lock)
                {
                    if (e.Action == Android.Views.KeyEventActions.Down)
                    {
                        // Enter is tested before UnicodeChar, so the Enter key is never appended
                        // to the buffer.
                        if (e.KeyCode == Android.Views.Keycode.Enter)
                        {
                            HandleBarcodeEnterReceived(device);
                        }
                        else if (e.UnicodeChar != 0)
                        {
                            // Convert.ToChar throws for values outside the 16-bit char range; the
                            // catch below logs that case.
                            var c = System.Convert.ToChar(e.UnicodeChar);
                            HandleBarcodeCharReceived(device, c);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Fatal($"{nameof(HandleKeyEvent)} on {this?.GetType().FullName} failed: {ex}");
            }
        }

        #endregion
    }
}
