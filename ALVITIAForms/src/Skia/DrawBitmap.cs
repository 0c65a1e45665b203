namespace ALVITIA.Skia
{
	/// <summary>
	/// A decoded image, made by the image factory of the canvas it is drawn on.
	/// </summary>
	public abstract class DrawBitmap
	{
		public abstract IDrawImageFactory GetImageFactory();
		public abstract DrawImage ToImage();

		public static DrawBitmap Decode(IDrawImageFactory factory, string full_path) => factory.Decode(full_path);
	}
}
