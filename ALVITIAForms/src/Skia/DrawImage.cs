using System;

namespace ALVITIA.Skia
{
	/// <summary>
	/// An image ready to be drawn on a canvas of the same kind as its factory.
	/// </summary>
	public abstract class DrawImage : IDisposable
	{
		public abstract int Width { get; }
		public abstract int Height { get; }

		public abstract void Dispose();

		public static DrawImage FromBitmap(DrawBitmap bitmap) => bitmap.ToImage();
	}
}
