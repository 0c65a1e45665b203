using System;

namespace ALVITIA.Skia
{
	public struct DrawSize : IEquatable<DrawSize>
	{
		public static readonly DrawSize Empty = default;

		public float Width;
		public float Height;

		public DrawSize(float width, float height)
		{
			Width = width;
			Height = height;
		}

		/// <summary>
		/// The distance a point stands for, e.g. the difference of two points.
		/// </summary>
		public DrawSize(DrawPoint p)
		{
			Width = p.X;
			Height = p.Y;
		}

		public bool IsEmpty => Width == 0 && Height == 0;

		public static DrawSize operator +(DrawSize a, DrawSize b) => new DrawSize(a.Width + b.Width, a.Height + b.Height);
		public static DrawSize operator -(DrawSize a, DrawSize b) => new DrawSize(a.Width - b.Width, a.Height - b.Height);
		public static bool operator ==(DrawSize a, DrawSize b) => a.Width == b.Width && a.Height == b.Height;
		public static bool operator !=(DrawSize a, DrawSize b) => !(a == b);
		public static implicit operator DrawSize(DrawSizeI s) => new DrawSize(s.Width, s.Height);

		public bool Equals(DrawSize other) => this == other;
		public override bool Equals(object obj) => obj is DrawSize s && this == s;
		public override int GetHashCode() => HashCode.Combine(Width, Height);
		public override string ToString() => $"{{Width={Width}, Height={Height}}}";
	}
}
