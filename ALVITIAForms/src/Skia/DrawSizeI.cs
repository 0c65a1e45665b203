using System;

namespace ALVITIA.Skia
{
	public struct DrawSizeI : IEquatable<DrawSizeI>
	{
		public int Width;
		public int Height;

		public DrawSizeI(int width, int height)
		{
			Width = width;
			Height = height;
		}

		/// <summary>
		/// A size with no area counts as no value.
		/// </summary>
		public bool HasValue => Width > 0 && Height > 0;

		public static bool operator ==(DrawSizeI a, DrawSizeI b) => a.Width == b.Width && a.Height == b.Height;
		public static bool operator !=(DrawSizeI a, DrawSizeI b) => !(a == b);

		public bool Equals(DrawSizeI other) => this == other;
		public override bool Equals(object obj) => obj is DrawSizeI s && this == s;
		public override int GetHashCode() => HashCode.Combine(Width, Height);
		public override string ToString() => $"{{Width={Width}, Height={Height}}}";
	}
}
