using System;

namespace ALVITIA.Skia
{
	/// <summary>
	/// A point in whole pixels.
	/// </summary>
	public struct DrawPointI : IEquatable<DrawPointI>
	{
		public int X;
		public int Y;

		public DrawPointI(int x, int y)
		{
			X = x;
			Y = y;
		}

		public static DrawPointI operator +(DrawPointI p, DrawPointI q) => new DrawPointI(p.X + q.X, p.Y + q.Y);
		public static DrawPointI operator -(DrawPointI p, DrawPointI q) => new DrawPointI(p.X - q.X, p.Y - q.Y);
		public static bool operator ==(DrawPointI a, DrawPointI b) => a.X == b.X && a.Y == b.Y;
		public static bool operator !=(DrawPointI a, DrawPointI b) => !(a == b);

		public bool Equals(DrawPointI other) => this == other;
		public override bool Equals(object obj) => obj is DrawPointI p && this == p;
		public override int GetHashCode() => HashCode.Combine(X, Y);
		public override string ToString() => $"{{X={X}, Y={Y}}}";
	}
}
