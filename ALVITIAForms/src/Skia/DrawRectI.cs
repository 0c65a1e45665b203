using System;

namespace ALVITIA.Skia
{
	/// <summary>
	/// A rectangle in whole pixels given by its four edges.
	/// </summary>
	public struct DrawRectI : IEquatable<DrawRectI>
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public DrawRectI(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public static DrawRectI Create(int x, int y, int width, int height) => new DrawRectI(x, y, x + width, y + height);

		public int Width => Right - Left;
		public int Height => Bottom - Top;
		public DrawPointI Location => new DrawPointI(Left, Top);
		public DrawSizeI Size => new DrawSizeI(Width, Height);

		public void Offset(int dx, int dy)
		{
			Left += dx;
			Top += dy;
			Right += dx;
			Bottom += dy;
		}

		public static bool operator ==(DrawRectI a, DrawRectI b) => a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom;
		public static bool operator !=(DrawRectI a, DrawRectI b) => !(a == b);

		public bool Equals(DrawRectI other) => this == other;
		public override bool Equals(object obj) => obj is DrawRectI r && this == r;
		public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
		public override string ToString() => $"{{Left={Left}, Top={Top}, Width={Width}, Height={Height}}}";
	}
}
