namespace ALVITIA.Skia.Managed
{
	/// <summary>
	/// What ManagedCanvas.Save keeps and Restore brings back: the clip.
	/// </summary>
	public struct ManagedCanvasState
	{
		public bool IsClipped;
		public DrawRect ClipRect;
	}
}
