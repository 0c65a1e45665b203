/*
 * Describes one family of Bluetooth barcode scanners and the setup page shown for it. The device's
 * advertised name is parsed into a HID, SPP or BLE mode, and that mode decides support, keyboard
 * behaviour, the active connection mode and whether a socket connection is used (SPP on Android,
 * BLE on iOS). Each discovery or state-change callback first runs the wrong-mode check; if the
 * scanner is in a mode the current platform cannot use, a spoken warning plays and the callback
 * stops. Otherwise localized sounds report pairing and connection progress. On iOS in BLE mode,
 * characteristic values are fed in as barcode characters followed by an enter. The setup page
 * shows localized HTML instructions and tells the Bluetooth service, once per appearance, to reset
 * failure counters.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace ALVITIA.Framework
{
    public sealed class Tera_T5100 :
        BluetoothDeviceDefinition,
        IHardwareBarcodeScanner
    {
        #region IDeviceDefinition

        public override string Title { get; } = "Tera T5100";

        public override ImageResource ProductImage { get; } =
            ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", "product_image.jpg");

        /// <summary>
        /// Each sound resource builds its file name from the lowercased language code, so "EN"
        /// resolves to "connected.en.wav" under the shared scanner folder for the connected sound;
        /// the same pattern holds for every sound below.
        /// </summary>
        public LocalizedExternalResource SoundConnecting { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"connecting.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundConnected { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"connected.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundDisconnected { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"disconnected.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundConnectionFailed { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"connection_failed.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundConnectionLost { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"connection_lost.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundSocketConnecting { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"socket_connecting.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundSocketConnected { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"socket_connected.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundSocketDisconnecting { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"socket_disconnecting.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundSocketDisconnected { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"socket_disconnected.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundSocketConnectingDebug { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"socket_connecting_debug.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundSocketConnectedDebug { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"socket_connected_debug.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundSocketDisconnectingDebug { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"socket_disconnecting_debug.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundSocketDisconnectedDebug { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"socket_disconnected_debug.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundPairingStart { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"pairing_start.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundPairingSuccess { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"pairing_success.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundPairingError { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", $"pairing_error.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundPairingRemoved { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", $"pairing_removed.{language.ToLower()}.wav"));

        /// <summary>
        /// The setup page is chosen by both language and platform: "DE" yields "setup.de." followed
        /// by the lowercased operating-system name and ".html", so each platform ships its own
        /// instructions.
        /// </summary>
        public LocalizedExternalResource HtmlSetup { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"setup.{language.ToLower()}.{Platform.OperatingSystem.ToString().ToLower()}.html"));

        public LocalizedExternalResource SoundWrongModeAndroidHidNotSpp { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"wrong_mode_android_hid_not_spp.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundWrongModeAndroidBleNotSpp { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"wrong_mode_android_ble_not_spp.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundWrongModeIosHidNotBle { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"wrong_mode_ios_hid_not_ble.{language.ToLower()}.wav"));

        public LocalizedExternalResource SoundWrongModeIosSppNotBle { get; } =
            LocalizedExternalResource.Create((language) =>
                ExternalResource.FromRelativePath("barcodescanner", "tera_t5100", $"wrong_mode_ios_spp_not_ble.{language.ToLower()}.wav"));



        public override long Priority => 1;

        /// <summary>
        /// Maps the advertised name to a mode with a case-insensitive prefix test, checked in the
        /// order HID, SPP, BLE. For example, "barcode scanner ble 01" gives BLE. A name that starts
        /// with the family prefix but carries none of the three suffixes gives None, even though
        /// _checkDeviceSupported still accepts it.
        /// </summary>
        public Tera_T5100_Mode GetTeraMode(BluetoothDevice device)
        {
            if (device.Name.StartsWith("BarCode Scanner HID", StringComparison.CurrentCultureIgnoreCase)) {
                return Tera_T5100_Mode.HID;
            }
            if (device.Name.StartsWith("BarCode Scanner SPP", StringComparison.CurrentCultureIgnoreCase)) {
                return Tera_T5100_Mode.SPP;
            }
            if (device.Name.StartsWith("BarCode Scanner BLE", StringComparison.CurrentCultureIgnoreCase)) {
                return Tera_T5100_Mode.BLE;
            }


            return Tera_T5100_Mode.None;
        }


        /// <summary>
        /// Gives the page that explains how to put the scanner in the right mode for the current
        /// platform.
        /// </summary>
        public override BasePageControl CreateSetupPage(IWindowContext window_context)
        {
            return new Tera_T5100_SetupPage(window_context);
        }

        #endregion


        #region IBluetoothDevice

        /// <summary>
        /// Accepts any device whose name begins with the shared family prefix, whatever its mode,
        /// so wrong-mode scanners still reach the handlers below and can trigger their warnings.
        /// </summary>
        protected override bool _checkDeviceSupported(BluetoothDevice device)
        {
            return device.Name.StartsWith("BarCode Scanner", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Only HID mode behaves like a hardware keyboard; SPP and BLE scans arrive through a
        /// socket or characteristic instead.
        /// </summary>
        protected override bool _mayWorkAsHardwareKeyboard(BluetoothDevice device)
        {
            return GetTeraMode(device) == Tera_T5100_Mode.HID;
        }

        /// <summary>
        /// Translates the name-derived mode one-to-one into the framework's mode enum. A device
        /// with an unknown suffix falls through the switch and reports None.
        /// </summary>
        protected override BluetoothDeviceMode _getPossibleActiveModes(BluetoothDevice device)
        {
            Log.RemoveLater($"GetTeraMode => {GetTeraMode(device)} for device {device.Name}: {device}");
            switch (GetTeraMode(device)) {
                case Tera_T5100_Mode.HID:
                    return BluetoothDeviceMode.HardwareKeyboard;
                case Tera_T5100_Mode.SPP:
                    return BluetoothDeviceMode.Rfcomm;
                case Tera_T5100_Mode.BLE:
                    return BluetoothDeviceMode.Ble;
            }
            return BluetoothDeviceMode.None;
        }


        /// <summary>
        /// The socket route is used only for the platform-and-mode pairs this code can read: SPP
        /// over RFCOMM on Android and BLE on iOS. Fake devices never take it. Every other pair,
        /// including BLE on Android, returns false.
        /// </summary>
        protected override bool _isSocketConnectionSupported(BluetoothDevice device)
        {
            if (device.IsFake) {
                return false;
            }

            var mode = GetTeraMode(device);

            bool ret = false;
            if (Platform.Is(OperatingSystem.Android) && mode == Tera_T5100_Mode.SPP) ret = true;
            if (Platform.Is(OperatingSystem.iOS) && mode == Tera_T5100_Mode.BLE) ret = true;

            Log.Debug($"{nameof(_isSocketConnectionSupported)} because mode is {mode}: ret = {ret}: {device}");
            return ret;
        }

        /// <summary>
        /// Returns true when the scanner is in a mode the current platform cannot use, and plays
        /// the matching spoken hint when sounds are enabled. Callers return false immediately on
        /// true. Because it runs on every discovery and state change, the warning repeats as long
        /// as the scanner stays in the wrong mode. Fake devices are never flagged.
        /// </summary>
        private bool _warnIfWrongMode(BluetoothDevice device)
        {
            if (device.IsFake) {
                return false;
            }

            var mode = GetTeraMode(device);

            if (Platform.Is(OperatingSystem.Android) && mode == Tera_T5100_Mode.HID) {
                // Problem: Scanner is in HID mode for Android.
                // Should be in SPP mode instead.

                if (BluetoothExtensions.HasSounds()) {
                    AudioPlayer.Play(_wrapper, SoundWrongModeAndroidHidNotSpp);
                }
                return true;
            }

            if (Platform.Is(OperatingSystem.iOS) && mode == Tera_T5100_Mode.HID) {
                // Problem: Scanner is in HID mode for iOS. But a connection check via
                // DeviceInformation is impossible in HID mode, so we cannot connect.
                // Should be in BLE mode instead.

                if (BluetoothExtensions.HasSounds()) {
                    AudioPlayer.Play(_wrapper, SoundWrongModeIosHidNotBle);
                }
                return true;
            }
            if (Platform.Is(OperatingSystem.iOS) && mode == Tera_T5100_Mode.SPP) {
                // Problem: Scanner is in SPP mode for iOS. But a connection check via
                // DeviceInformation is impossible in SPP mode, so we cannot connect.
                // Should be in BLE mode alone instead.

                if (BluetoothExtensions.HasSounds()) {
                    AudioPlayer.Play(_wrapper, SoundWrongModeIosSppNotBle);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks for the same characteristic key that _handleValueReceived listens on.
        /// </summary>
        protected override bool _hasDiscoveredRequiredCharacteristics(BluetoothDevice device)
        {
            return device.Uuids.Contains("FEEA:2AA1");
        }

        /// <summary>
        /// A single BLE notification carries the whole barcode. So each character is forwarded in
        /// order, followed by one enter, and "4006381333931" becomes thirteen character calls and
        /// then one enter call.
        /// </summary>
        protected override bool _handleValueReceived(BluetoothDevice device, string key, string value)
        {
            // With BLE mode, this coming together 
            // as one package.
            Log.Debug($"_handleValueReceived: key = {key}, value = {value}, device name = {device.Name}");

            // Null key or value becomes empty, so the comparison below cannot fail on null; a
            // matching key with an empty value still emits the enter.
            key ??= string.Empty;
            value ??= string.Empty;

            var mode = GetTeraMode(device);

            // Only the iOS BLE path is decoded here; any other key, platform or mode returns false
            // untouched.
            if (key == "FEEA:2AA1" && Platform.Is(OperatingSystem.iOS) && mode == Tera_T5100_Mode.BLE) {
                foreach (var ch in value) {
                    HandleBarcodeCharReceived(device, ch);
                }
                HandleBarcodeEnterReceived(device);
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Every path through this method returns false, whether or not a wrong-mode warning was
        /// played.
        /// </summary>
        protected override bool _handleDeviceFoundByDiscovery(BluetoothDevice device)
        {
            if (_warnIfWrongMode(device)) {
                return false;
            }


            // All three bond states are listed, so any device that is not in the wrong mode gets a
            // fresh bond request and, if sounds are on, the pairing-start sound each time
            // discovery reports it.
            if (device.BondState.IsAny(BluetoothBondState.None, BluetoothBondState.Bonding, BluetoothBondState.Bonded)) {
                // Restart bonding -> connecting -> connected process
                // manually, since we see many bonding problems.

                if (BluetoothExtensions.HasSounds()) {
                    AudioPlayer.Play(_wrapper, SoundPairingStart);
                }
                device.MakeBond();
            }

            return false;
        }

        /// <summary>
        /// Returns false only on a wrong-mode device, and true for every other state change,
        /// including states that play no sound.
        /// </summary>
        protected override bool _handleLogicalConnectionStateChanged(BluetoothDevice device, BluetoothLogicalConnectionState state_old, BluetoothLogicalConnectionState state_new)
        {
            if (_warnIfWrongMode(device)) {
                return false;
            }


            switch (state_new) {
                case BluetoothLogicalConnectionState.Connecting:
                    // Only a user-requested attempt gets a sound while connecting; background
                    // reconnects stay silent.
                    if (device.ConnectionAttemptCurrentIsRequestedByUser && BluetoothExtensions.HasSounds()) {
                        AudioPlayer.Play(_wrapper, SoundConnecting);
                    }
                    break;
                case BluetoothLogicalConnectionState.Connected:
                    if (BluetoothExtensions.HasSounds()) {
                        AudioPlayer.Play(_wrapper, SoundConnected);
                    }
                    break;
                case BluetoothLogicalConnectionState.Disconnecting:
                    break;
                case BluetoothLogicalConnectionState.Disconnected:
                    // A first report of Disconnected coming straight from None is a device that
                    // was never connected, so it stays silent; only a real drop plays the sound.
                    if (state_old != BluetoothLogicalConnectionState.None) {
                        if (BluetoothExtensions.HasSounds()) {
                            AudioPlayer.Play(_wrapper, SoundDisconnected);
                        }
                    }
                    break;
                // As with Connecting, a failed attempt is announced only when the user started it,
                // so automatic retries don't repeat the failure sound.
                case BluetoothLogicalConnectionState.ConnectingFailed:
                    if (device.ConnectionAttemptCurrentIsRequestedByUser && BluetoothExtensions.HasSounds()) {
                        AudioPlayer.Play(_wrapper, SoundConnectionFailed);
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Mirrors the logical-state handler for the socket layer. When debug is enabled, a debug
        /// sound plays before the normal one, and the wrong-mode check again turns the whole call
        /// into a false return.
        /// </summary>
        protected override bool _handleSocketConnectionStateChanged(BluetoothDevice device, BluetoothSocketConnectionState state_old, BluetoothSocketConnectionState state_new)
        {
            if (_warnIfWrongMode(device)) {
                return false;
            }

            switch (state_new) {
                case BluetoothSocketConnectionState.Connecting:

                    // IF we disconnected due to scanner timeout, we will get the sound for disconnected - which is nice, because the AudioPlayer.Play() instances do not overlay!
                    // Hence, the "User" wants to connect, he gets this sound.
                    if (device.SystemConnectionState == BluetoothSystemConnectionState.Disconnected
                        || device.ConnectionAttemptCurrentIsRequestedByUser) {
                        if (BluetoothExtensions.HasDebug() && BluetoothExtensions.HasSounds()) {
                            AudioPlayer.Play(_wrapper, SoundSocketConnectingDebug);
                        }
                        if (BluetoothExtensions.HasSounds()) {
                            AudioPlayer.Play(_wrapper, SoundSocketConnecting);
                        }
                    }
                    break;
                // Connected, Disconnecting and Disconnected always play their sounds when sounds
                // are enabled, unlike Connecting and ConnectingFailed, which are gated on how the
                // attempt started.
                case BluetoothSocketConnectionState.Connected:
                    if (BluetoothExtensions.HasDebug() && BluetoothExtensions.HasSounds()) {
                        AudioPlayer.Play(_wrapper, SoundSocketConnectedDebug);
                    }
                    if (BluetoothExtensions.HasSounds()) {
                        AudioPlayer.Play(_wrapper, SoundSocketConnected);
                    }
                    break;
                case BluetoothSocketConnectionState.Disconnecting:
                    if (BluetoothExtensions.HasDebug() && BluetoothExtensions.HasSounds()) {
                        AudioPlayer.Play(_wrapper, SoundSocketDisconnectingDebug);
                    }
                    if (BluetoothExtensions.HasSounds()) {
                        AudioPlayer.Play(_wrapper, SoundSocketDisconnecting);
                    }
                    break;
                case BluetoothSocketConnectionState.Disconnected:
                    if (BluetoothExtensions.HasDebug() && BluetoothExtensions.HasSounds()) {
                        AudioPlayer.Play(_wrapper, SoundSocketDisconnectedDebug);
                    }
                    if (BluetoothExtensions.HasSounds()) {
                        AudioPlayer.Play(_wrapper, SoundSocketDisconnected);
                    }
                    break;
                // Socket failures reuse the logical-connection failure sound, so the user hears
                // the same message whichever layer failed.
                case BluetoothSocketConnectionState.ConnectingFailed:
                    if (device.ConnectionAttemptCurrentIsRequestedByUser && BluetoothExtensions.HasSounds()) {
                        AudioPlayer.Play(_wrapper, SoundConnectionFailed);
                    }
                    break;
            }
            return true;
        }




        #endregion

    }


    /// <summary>
    /// Hosts the setup instructions and takes part in Bluetooth event dispatch while visible, so
    /// discovery keeps running and failure counters can be reset when the user opens it.
    /// </summary>
    public sealed class Tera_T5100_SetupPage : BasePageControl, IBluetoothEventHandler
    {
        /// <summary>
        /// Resolved through the wrapper on every access rather than stored, so it reflects whatever
        /// instance the wrapper holds when it is read.
        /// </summary>
        private Tera_T5100 _device_definition => _wrapper.Get<Tera_T5100>();

        public Tera_T5100_SetupPage(IWindowContext window_context)
            : base(window_context, window_context.Wrapper.Get<Tera_T5100>().Title)
        {
            HasHelpIcon = false;
            HasTimeIcon = false;

            var grid = new Xamarin.Forms.Grid()
            {
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                Margin = 10.0,
            };
            // One star-sized column, plus a star-sized row for the web view above a fixed 100-unit
            // row; only row 0 gets a child in this constructor.
            grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition() { Width = new Xamarin.Forms.GridLength(1.0, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition() { Height = new Xamarin.Forms.GridLength(1.0, Xamarin.Forms.GridUnitType.Star) });
            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition() { Height = new Xamarin.Forms.GridLength(100.0, Xamarin.Forms.GridUnitType.Absolute) });
            string html_filepath = _device_definition.HtmlSetup.GetFullPath(_wrapper);
            string html;
            // When the localized HTML has not been downloaded yet, the page shows a short prompt
            // with the missing file's name instead of failing.
            if (!System.IO.File.Exists(html_filepath)) {
                html = $"Please synchronize now. <br><br><br>File is missing: {System.IO.Path.GetFileName(html_filepath)}";
            }
            else {
                html = System.IO.File.ReadAllText(html_filepath) ?? string.Empty;
            }
            // Picks the host name by checking whether the short application name contains a given
            // substring; the result replaces the placeholder token in the HTML, so the same file
            // works for either build.
            string appstore_server = global::Platform.ApplicationDetails.AppNameShort.Contains("tallerel")
                ? "app1.appstore.example"
                : "app2.appstore.example";
            html = html.Replace("HOSTNAME_BUILDSERVER", appstore_server);

            var web_view = new Xamarin.Forms.WebView()
            {
                Source = new Xamarin.Forms.HtmlWebViewSource()
                {
                    Html = html,
                },
            };
            Xamarin.Forms.Grid.SetRow(web_view, 0);
            Xamarin.Forms.Grid.SetColumn(web_view, 0);
            grid.Children.Add(web_view);

            Content = grid;
            // On every appearance, Bluetooth processing is intensified for twenty seconds so the
            // scanner is found quickly while the user follows the instructions.
            Appearing.Add(0, () =>
            {
                _wrapper.Get<BluetoothService>().IntensifyProcessing(TimeSpan.FromSeconds(20.0));

                // Ask user to enable BLE if needed.
                _wrapper.Get<BluetoothService>().AskUserToEnableHardwareIfNeeded(_window_context);
            });
            // Arms a one-shot flag that ShouldResetFailureCounters consumes, giving one reset per
            // time the page is shown.
            Appeared.Add(0, () =>
            {
                _should_reset_failure_counters = true;
            });
        }


        bool _should_reset_failure_counters = false;


        #region IPageHandleBluetooth

        /// <summary>
        /// The page registers only itself as a handler.
        /// </summary>
        public override ImmutableArray<IBluetoothEventHandler> GetBluetoothHandlers()
        {
            return new IBluetoothEventHandler[] { this }.ToImmutableArray();
        }


        BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothDiscoveryStateChanged()
        {
            return BluetoothHandleResult.InAllPagesHandled;
        }

        BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothHardwareStateChanged()
        {
            return BluetoothHandleResult.InAllPagesHandled;
        }

        BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothDeviceListChanged()
        {
            return BluetoothHandleResult.InAllPagesHandled;
        }

        BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothDeviceStateChanged() {
            return BluetoothHandleResult.InAllPagesHandled;
        }

        /// <summary>
        /// Returns true unconditionally, so the page asks for discovery whenever it is queried.
        /// </summary>
        bool IBluetoothEventHandler.ShouldDoBluetoothDiscovery()
        {
            return true;
        }

        /// <summary>
        /// Reads and clears the flag in one step, so the first query after the page appears returns
        /// true and every later query returns false until the page appears again.
        /// </summary>
        bool IBluetoothEventHandler.ShouldResetFailureCounters()
        {
            var ret = _should_reset_failure_counters;
            _should_reset_failure_counters = false;
            return ret;
        }


        #endregion

    }

}
