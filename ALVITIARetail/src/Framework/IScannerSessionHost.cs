/*
 * Exposes the barcode scanning options that a session host provides.
 */
namespace ALVITIA.Framework {
	public interface IScannerSessionHost {
		MobileBarcodeScanningOptions ScanningOptions { get; }
	}
}
