/*
 * Describes a hardware barcode scanner to the UI. It gives a title and product image, localized
 * sounds for connection and Bluetooth pairing events, and a factory that builds the scanner's
 * setup page inside a given window context.
 */
namespace ALVITIA.Framework {
	public interface IHardwareBarcodeScanner {
		string Title { get; }
		ALVITIA.Forms.ImageResource ProductImage { get; }

		ALVITIA.Forms.LocalizedExternalResource SoundConnected { get; }
		ALVITIA.Forms.LocalizedExternalResource SoundDisconnected { get; }
		ALVITIA.Forms.LocalizedExternalResource SoundConnectionFailed { get; }
		ALVITIA.Forms.LocalizedExternalResource SoundConnectionLost { get; }

		// bluetooth pairing

		ALVITIA.Forms.LocalizedExternalResource SoundPairingStart { get; }
		ALVITIA.Forms.LocalizedExternalResource SoundPairingSuccess { get; }

		// Page

		ALVITIA.Forms.BasePageControl CreateSetupPage(ALVITIA.Forms.IWindowContext window_context);
	}
}
