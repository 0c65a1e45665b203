namespace ALVITIA.Skia
{
	/// <summary>
	/// Which kind of font a text paint asks for.
	/// </summary>
	public enum PreferredFontStyle
	{
		DEFAULT,
		MONO
	}
}
