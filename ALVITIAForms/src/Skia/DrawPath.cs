using SkiaSharp;

namespace ALVITIA.Skia
{
	/// <summary>
	/// A vector path, kept as a SkiaSharp path.
	/// </summary>
	public sealed class DrawPath
	{
		private readonly SKPath _path;

		public DrawPath() : this(new SKPath())
		{
		}

		private DrawPath(SKPath path)
		{
			_path = path;
		}

		public SKPath Path => _path;
		public bool IsEmpty => _path.IsEmpty;

		public static DrawPath ParseSvgPathData(string svg) => new DrawPath(SKPath.ParseSvgPathData(svg) ?? new SKPath());

		public void MoveTo(float x, float y) => _path.MoveTo(x, y);
		public void MoveTo(DrawPoint p) => _path.MoveTo(p.X, p.Y);
		public void LineTo(float x, float y) => _path.LineTo(x, y);
		public void LineTo(DrawPoint p) => _path.LineTo(p.X, p.Y);
		public void Close() => _path.Close();
		public void Reset() => _path.Reset();
		public void Transform(DrawMatrix matrix) => _path.Transform(matrix.Matrix);
	}
}
