namespace ALVITIA.Skia.Text
{
	/// <summary>
	/// Switches for debug output of the text drawing and the text editor.
	/// </summary>
	public static class TextRenderingConfig
	{
		public static bool DEBUG_RENDER = false;
		public static bool DEBUG_EDITOR = false;
	}
}
