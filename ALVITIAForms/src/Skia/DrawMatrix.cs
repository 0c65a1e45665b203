using SkiaSharp;

namespace ALVITIA.Skia
{
	public readonly struct DrawMatrix
	{
		public SKMatrix Matrix { get; }

		private DrawMatrix(SKMatrix matrix)
		{
			Matrix = matrix;
		}

		public static DrawMatrix MakeScale(float sx, float sy) => new DrawMatrix(SKMatrix.CreateScale(sx, sy));
		public static DrawMatrix MakeTranslation(float dx, float dy) => new DrawMatrix(SKMatrix.CreateTranslation(dx, dy));
	}
}
