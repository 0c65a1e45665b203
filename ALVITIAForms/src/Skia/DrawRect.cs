using System;

namespace ALVITIA.Skia
{
	/// <summary>
	/// A rectangle given by its four edges (like SKRect): Right and Bottom are edges, not sizes.
	/// </summary>
	public struct DrawRect : IEquatable<DrawRect>
	{
		public static readonly DrawRect Empty = default;

		public float Left;
		public float Top;
		public float Right;
		public float Bottom;

		public DrawRect(float left, float top, float right, float bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public static DrawRect Create(float x, float y, float width, float height) => new DrawRect(x, y, x + width, y + height);
		public static DrawRect Create(DrawPoint location, DrawSize size) => Create(location.X, location.Y, size.Width, size.Height);

		public float Width => Right - Left;
		public float Height => Bottom - Top;
		public float MidX => Left + Width / 2;
		public float MidY => Top + Height / 2;
		public bool IsEmpty => Width <= 0 || Height <= 0;

		public DrawPoint Location
		{
			get => new DrawPoint(Left, Top);
			set => this = Create(value, Size);
		}

		public DrawSize Size
		{
			get => new DrawSize(Width, Height);
			set => this = Create(Location, value);
		}

		public void Offset(float dx, float dy)
		{
			Left += dx;
			Top += dy;
			Right += dx;
			Bottom += dy;
		}

		public void Offset(DrawPoint p) => Offset(p.X, p.Y);

		/// <summary>
		/// Grows the rectangle by dx on the left and right and dy on top and bottom (negative
		/// values shrink it).
		/// </summary>
		public void Inflate(float dx, float dy) => this = Inflated(dx, dy);

		/// <summary>
		/// A copy grown by dx on the left and right and dy on top and bottom (negative values shrink).
		/// </summary>
		public DrawRect Inflated(float dx, float dy) => new DrawRect(Left - dx, Top - dy, Right + dx, Bottom + dy);

		public bool Contains(DrawPoint p) => p.X >= Left && p.X < Right && p.Y >= Top && p.Y < Bottom;
		public bool Contains(float x, float y) => Contains(new DrawPoint(x, y));

		/// <summary>
		/// Shrinks the rectangle to its overlap with r (empty when they do not overlap).
		/// </summary>
		public void Intersect(DrawRect r)
		{
			this = IntersectsWith(r)
				? new DrawRect(Math.Max(Left, r.Left), Math.Max(Top, r.Top), Math.Min(Right, r.Right), Math.Min(Bottom, r.Bottom))
				: Empty;
		}

		public bool IntersectsWith(DrawRect r) => Left < r.Right && r.Left < Right && Top < r.Bottom && r.Top < Bottom;

		public static bool operator ==(DrawRect a, DrawRect b) => a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom;
		public static bool operator !=(DrawRect a, DrawRect b) => !(a == b);
		public static explicit operator DrawRect(DrawRectI r) => new DrawRect(r.Left, r.Top, r.Right, r.Bottom);

		public bool Equals(DrawRect other) => this == other;
		public override bool Equals(object obj) => obj is DrawRect r && this == r;
		public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
		public override string ToString() => $"{{Left={Left}, Top={Top}, Width={Width}, Height={Height}}}";
	}
}
