namespace ALVITIA.Forms
{
	/// <summary>
	/// What a barcode handler did with a scanned code; Handled (and its app-side names) ends the
	/// search for a handler.
	/// </summary>
	public enum BarcodeHandleResult
	{
		Unhandled = 0,
		Handled = 1,
		PassThrough = 2,
		BarcodeHandled = Handled,
		SetStopWatch = Handled,
		Processed_PreventAnyDefaultHandling = Handled,
	}
}
