namespace ALVITIA.Skia
{
	/// <summary>
	/// Draws one laid-out character at offset (PrimitiveFontRendering.DrawText).
	/// </summary>
	public delegate void DrawCharacterDelegate(DrawPointI offset, char character, DrawTypeface typeface, int font_size, DrawColor font_color);

	/// <summary>
	/// Runs once around the next draw of a text editor (before or after it).
	/// </summary>
	public delegate void TextEditorDrawHook(ICanvas canvas, DrawRect bounds_view, DrawPoint location_text);

	/// <summary>
	/// Where a text editor's selection moves to.
	/// </summary>
	public enum EditorPosition
	{
		Begin,
		End
	}
}
