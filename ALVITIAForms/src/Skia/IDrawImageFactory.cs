namespace ALVITIA.Skia
{
	public interface IDrawImageFactory
	{
		/// <summary>
		/// Null when the file cannot be decoded.
		/// </summary>
		DrawBitmap Decode(string full_path);
	}
}
