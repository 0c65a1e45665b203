using System;

namespace ALVITIA.Skia
{
	/// <summary>
	/// A point in canvas coordinates (float pixels).
	/// </summary>
	public struct DrawPoint : IEquatable<DrawPoint>
	{
		public static readonly DrawPoint Empty = default;

		public float X;
		public float Y;

		public DrawPoint(float x, float y)
		{
			X = x;
			Y = y;
		}

		public bool IsEmpty => X == 0 && Y == 0;

		public void Offset(float dx, float dy)
		{
			X += dx;
			Y += dy;
		}

		public void Offset(DrawPoint p) => Offset(p.X, p.Y);

		public static DrawPoint operator +(DrawPoint p, DrawSize s) => new DrawPoint(p.X + s.Width, p.Y + s.Height);
		public static DrawPoint operator -(DrawPoint p, DrawSize s) => new DrawPoint(p.X - s.Width, p.Y - s.Height);
		public static DrawPoint operator +(DrawPoint p, DrawPoint q) => new DrawPoint(p.X + q.X, p.Y + q.Y);
		public static DrawPoint operator -(DrawPoint p, DrawPoint q) => new DrawPoint(p.X - q.X, p.Y - q.Y);
		public static bool operator ==(DrawPoint a, DrawPoint b) => a.X == b.X && a.Y == b.Y;
		public static bool operator !=(DrawPoint a, DrawPoint b) => !(a == b);
		public static implicit operator DrawPoint(DrawPointI p) => new DrawPoint(p.X, p.Y);

		public bool Equals(DrawPoint other) => this == other;
		public override bool Equals(object obj) => obj is DrawPoint p && this == p;
		public override int GetHashCode() => HashCode.Combine(X, Y);
		public override string ToString() => $"{{X={X}, Y={Y}}}";
	}
}
