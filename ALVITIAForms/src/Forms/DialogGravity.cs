namespace ALVITIA.Forms
{
	/// <summary>
	/// Where a progress dialog or toast sits in the window.
	/// </summary>
	public enum DialogGravity
	{
		NONE = 0,
		CenterScreen,
		Top,
		TopCenter,
		Bottom,
		BottomCenter,
		BOTTOM = Bottom
	}
}
