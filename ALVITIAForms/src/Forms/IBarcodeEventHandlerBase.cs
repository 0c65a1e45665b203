namespace ALVITIA.Forms
{
	/// <summary>
	/// Something scanned barcodes are offered to: a handler (IBarcodeEventHandler) or a relay
	/// that passes them on (IBarcodeEventRelay).
	/// </summary>
	public interface IBarcodeEventHandlerBase
	{
	}
}
