/*
 * Defines how the app treats one Bluetooth barcode scanner model: which found devices it claims,
 * which connection modes it allows, which setup page it opens, and which spoken sound plays at
 * each pairing, logical connection and socket connection change. The protected members override
 * BluetoothDeviceDefinition hooks. They start a bond when discovery finds an unbonded device and
 * map each state transition to a sound. Every sound and the setup HTML resolve per language
 * through LocalizedExternalResource, so the matching files must exist in the model's subfolder of
 * the barcodescanner resources for each language in use.
 */
using ALVITIA.Barcode;
using ALVITIA.Forms;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    public sealed class Inateck_BCST70 : BluetoothDeviceDefinition, IHardwareBarcodeScanner
    {
        public override string Title { get; } = "Inateck BCST-70";
        public override ImageResource ProductImage { get; } = ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "product_image.jpg");



        /// <summary>
        /// The lambda lowercases the language code and appends it before the extension, so language
        /// "DE" resolves to connecting.de.wav; every sound resource below follows the same pattern
        /// with its own base name.
        /// </summary>
        public LocalizedExternalResource SoundConnecting { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "connecting." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundConnected { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "connected." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundDisconnected { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "disconnected." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundConnectionFailed { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "connection_failed." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundConnectionLost { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "connection_lost." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundSocketConnecting { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "socket_connecting." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundSocketConnected { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "socket_connected." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundSocketDisconnecting { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "socket_disconnecting." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundSocketDisconnected { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "socket_disconnected." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundSocketConnectingDebug { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "socket_connecting_debug." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundSocketConnectedDebug { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "socket_connected_debug." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundSocketDisconnectingDebug { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "socket_disconnecting_debug." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundSocketDisconnectedDebug { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "socket_disconnected_debug." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundPairingStart { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "pairing_start." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundPairingSuccess { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "pairing_success." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundPairingError { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "pairing_error." + language.ToLower() + ".wav"));
        public LocalizedExternalResource SoundPairingRemoved { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "pairing_removed." + language.ToLower() + ".wav"));



        /// <summary>
        /// The setup HTML name also carries the lowercased operating system name, giving
        /// setup.&lt;language&gt;.&lt;os&gt;.html, so each platform needs its own file per
        /// language.
        /// </summary>
        public LocalizedExternalResource HtmlSetup { get; } = LocalizedExternalResource.Create((language) => ExternalResource.FromRelativePath("barcodescanner", "inateck_bcst70", "setup." + language.ToLower() + "." + Platform.OperatingSystem.ToString().ToLower() + ".html"));



        public override long Priority { get; } = 1;



        /// <summary>
        /// Returns a new page on every call; the page looks this definition up again through the
        /// wrapper rather than receiving this instance.
        /// </summary>
        public override BasePageControl CreateSetupPage(IWindowContext window_context)
        {
            return new Inateck_BCST70_SetupPage(window_context);
        }



        protected override bool _checkDeviceSupported(BluetoothDevice device)
        {
            // The device is claimed only if its advertised name begins with the exact prefix
            // including the trailing dash, so "BCST-70" alone does not match; the one-argument
            // StartsWith compares culture-sensitively.
            return device.Name.StartsWith("BCST-70-");
        }
        protected override bool _isSocketConnectionSupported(BluetoothDevice device)
        {
            return true;
        }
        protected override bool _mayWorkAsHardwareKeyboard(BluetoothDevice device)
        {
            return true;
        }
        protected override BluetoothDeviceMode _getPossibleActiveModes(BluetoothDevice device)
        {
            // Both modes are set in one flags value, so either HID keyboard input or a socket
            // connection may be active.
            return (BluetoothDeviceMode.BluetoothHID | BluetoothDeviceMode.BluetoothSocket);
        }



        protected override bool _handleDeviceFoundByDiscovery(BluetoothDevice device)
        {
            // Automatically perform bonding.
            if (device.BondState.IsAny(BluetoothBondState.None, BluetoothBondState.Bonding))
            {
                // Every AudioPlayer.Play call in this class sits behind
                // BluetoothExtensions.HasSounds(), so with sounds off the state logic still runs
                // silently.
                if (BluetoothExtensions.HasSounds()) AudioPlayer.Play(_wrapper, SoundPairingStart);
                // MakeBond is called for devices already in the Bonding state as well as unbonded
                // ones, so a repeated discovery event issues the request again.
                device.MakeBond();
            }

            // Returns false whether or not a bond was started.
            return false;
        }
        /// <summary>
        /// Picks a sound from the new logical state, using the old state or whether the user
        /// started the current attempt to suppress sounds for transitions nobody asked about;
        /// states not listed play nothing.
        /// </summary>
        protected override bool _handleLogicalConnectionStateChanged(BluetoothDevice device, BluetoothLogicalConnectionState state_old, BluetoothLogicalConnectionState state_new)
        {
            switch (state_new)
            {
                case BluetoothLogicalConnectionState.Connecting:
                    // Background reconnect attempts stay silent; only user-requested ones announce
                    // themselves.
                    if (device.ConnectionAttemptCurrentIsRequestedByUser)
                        if (BluetoothExtensions.HasSounds()) AudioPlayer.Play(_wrapper, SoundConnecting);
                    break;
                case BluetoothLogicalConnectionState.Connected:
                    if (BluetoothExtensions.HasSounds()) AudioPlayer.Play(_wrapper, SoundConnected);
                    break;
                case BluetoothLogicalConnectionState.Disconnecting:
                    // The disconnected sound is played on entering Disconnecting, not
                    // Disconnected, and is skipped when the device was already Disconnected, so a
                    // Disconnected to Disconnecting step makes no sound.
                    if (state_old != BluetoothLogicalConnectionState.Disconnected)
                        if (BluetoothExtensions.HasSounds()) AudioPlayer.Play(_wrapper, SoundDisconnected);
                    break;
                case BluetoothLogicalConnectionState.Disconnected:
                    // Reaching Disconnected during a user-requested attempt means that attempt did
                    // not connect, so the failure sound plays instead of a disconnect sound.
                    if (device.ConnectionAttemptCurrentIsRequestedByUser)
                        if (BluetoothExtensions.HasSounds()) AudioPlayer.Play(_wrapper, SoundConnectionFailed);
                    break;
            }

            // Returns true for every state, listed or not.
            return true;
        }
        /// <summary>
        /// Same pattern for the socket channel; with debug enabled each listed transition first
        /// plays a debug sound and then the normal one, both still gated by HasSounds.
        /// </summary>
        protected override bool _handleSocketConnectionStateChanged(BluetoothDevice device, BluetoothSocketConnectionState state_old, BluetoothSocketConnectionState state_new)
        {
            switch (state_new)
            {
                case BluetoothSocketConnectionState.Connecting:
                    // A socket attempt is announced when the system-level link is already up or
                    // when the user asked for it; other attempts stay silent.
                    if ((device.SystemConnectionState == BluetoothSystemConnectionState.Connected) || device.ConnectionAttemptCurrentIsRequestedByUser)
                    {
                        if (BluetoothExtensions.HasDebug()) if (BluetoothExtensions.HasSounds()) AudioPlayer.Play(_wrapper, SoundSocketConnectingDebug);
                        if (BluetoothExtensions.HasSounds()) AudioPlayer.Play(_wrapper, SoundSocketConnecting);
                    }
                    break;
                case BluetoothSocketConnectionState.Connected:
                    if (BluetoothExtensions.HasDebug()) if (BluetoothExtensions.HasSounds()) AudioPlayer.Play(_wrapper, SoundSocketConnectedDebug);
                    if (BluetoothExtensions.HasSounds()) AudioPlayer.Play(_wrapper, SoundSocketConnected);
                    break;
                case BluetoothSocketConnectionState.Disconnecting:
                    if (BluetoothExtensions.HasDebug()) if (BluetoothExtensions.HasSounds()) AudioPlayer.Play(_wrapper, SoundSocketDisconnectingDebug);
                    if (BluetoothExtensions.HasSounds()) AudioPlayer.Play(_wrapper, SoundSocketDisconnecting);
                    break;
                case BluetoothSocketConnectionState.Disconnected:
                    if (BluetoothExtensions.HasDebug()) if (BluetoothExtensions.HasSounds()) AudioPlayer.Play(_wrapper, SoundSocketDisconnectedDebug);
                    if (BluetoothExtensions.HasSounds()) AudioPlayer.Play(_wrapper, SoundSocketDisconnected);
                    break;
                // A failed socket connection reuses the logical failure sound, again only for
                // attempts the user requested.
                case BluetoothSocketConnectionState.ConnectionFailed:
                    if (device.ConnectionAttemptCurrentIsRequestedByUser)
                        if (BluetoothExtensions.HasSounds()) AudioPlayer.Play(_wrapper, SoundConnectionFailed);
                    break;
            }

            return true;
        }
    }
}
