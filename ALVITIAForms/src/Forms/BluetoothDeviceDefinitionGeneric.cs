/*
 * Fallback definition that accepts every device, is marked generic and ranks at priority -1. When
 * both debug and sounds are enabled, it plays language-specific connection sounds on logical state
 * changes. It reports every logical state change as handled and every received value as unhandled.
 */
namespace ALVITIA.Forms
{
    public sealed class BluetoothDeviceDefinitionGeneric
    : BluetoothDeviceDefinition
    {
        public override bool IsGeneric => true;

        public override string Title => "#bluetooth generic device".Translate();

        public override long Priority => -1;

        /// <summary>
        /// The file name uses the lower-cased language, e.g. "DE" resolves to
        /// bluetooth/generic/connected.de.wav.
        /// </summary>
        public LocalizedExternalResource SoundConnected { get; } = LocalizedExternalResource.Create(language => ExternalResource.FromRelativePath("bluetooth", "generic", $"connected.{language.ToLower()}.wav"));
        public LocalizedExternalResource SoundDisconnected { get; } = LocalizedExternalResource.Create(language => ExternalResource.FromRelativePath("bluetooth", "generic", $"disconnected.{language.ToLower()}.wav"));
        /// <summary>
        /// Connection failed and connection lost point to the same connection_lost file.
        /// </summary>
        public LocalizedExternalResource SoundConnectionFailed { get; } = LocalizedExternalResource.Create(language => ExternalResource.FromRelativePath("bluetooth", "generic", $"connection_lost.{language.ToLower()}.wav"));
        public LocalizedExternalResource SoundConnectionLost { get; } = LocalizedExternalResource.Create(language => ExternalResource.FromRelativePath("bluetooth", "generic", $"connection_lost.{language.ToLower()}.wav"));

        protected override bool _checkDeviceSupported(BluetoothDevice device)
        => true;

        protected override bool _handleLogicalConnectionStateChanged(BluetoothDevice device, BluetoothLogicalConnectionState state_old, BluetoothLogicalConnectionState state_new)
        {
            if (BluetoothExtensions.HasDebug())
            {
                // Sounds play only in debug mode; states without a case here play nothing.
                switch (state_new)
                {
                    case BluetoothLogicalConnectionState.Connected:
                        if (BluetoothExtensions.HasSounds())
                        {
                            AudioPlayer.Play(_wrapper, SoundConnected, null);
                        }
                        break;

                    case BluetoothLogicalConnectionState.Disconnected:
                        if (BluetoothExtensions.HasSounds())
                        {
                            AudioPlayer.Play(_wrapper, SoundDisconnected, null);
                        }
                        break;

                    case BluetoothLogicalConnectionState.ConnectionFailed:
                        if (BluetoothExtensions.HasSounds())
                        {
                            AudioPlayer.Play(_wrapper, SoundConnectionFailed, null);
                        }
                        break;
                }
            }
            // Returns true whether or not a sound played, including when debug is off.
            return true;
        }

        /// <summary>
        /// Received values are never reported as handled by this definition.
        /// </summary>
        protected override bool _handleValueReceived(BluetoothDevice device, string key, string value)
        => false;
    }
}
