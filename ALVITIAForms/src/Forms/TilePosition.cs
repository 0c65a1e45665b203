/*
 * Two mutable value types hold a position in tile coordinates: TilePosition keeps fractional
 * double coordinates and FlooredTilePosition keeps whole long coordinates. TilePosition's Floor
 * property links them by rounding each axis down. Both types shift by (long x, long y) tuples
 * through the operators or Add/Subtract, which return new values, while Offset changes the
 * instance it is called on. Equality compares both coordinates exactly, and the default (0, 0) is
 * what Empty and IsEmpty refer to.
 */
using System;
using System.Globalization;

namespace ALVITIA.Forms
{
    [Serializable]
    public struct TilePosition
    {
        /// <summary>
        /// Never assigned, so it keeps the default (0, 0), for which IsEmpty is true.
        /// </summary>
        public static readonly TilePosition Empty;

        private double x;

        private double y;
	public TilePosition(double x, double y)
	{
	    this.x = x;
	    this.y = y;
	}

        public TilePosition((double x, double y) sz)
        {
            x = sz.x;
            y = sz.y;
        }

        public void Deconstruct(out double _x, out double _y)
        {
            _x = x;
            _y = y;
        }

	/// <summary>
	/// Exact comparison, so a tiny leftover such as 1e-12 makes this false.
	/// </summary>
	public bool IsEmpty => x == 0 && y == 0;

	public double X
	{
	    get => x;
	    set => x = value;
	}

	public double Y
	{
	    get => y;
	    set => y = value;
	}

        /// <summary>
        /// Math.Floor rounds toward negative infinity before the cast, so -1.5 gives -2 rather than
        /// the -1 a plain cast would give, and 3.9 gives 3.
        /// </summary>
        public long FloorX => (long)Math.Floor(x);
        public long FloorY => (long)Math.Floor(y);

        public FlooredTilePosition Floor => new FlooredTilePosition(FloorX, FloorY);

        public static explicit operator (double x, double y)(TilePosition p)
		=> (p.X, p.Y);

	/// <summary>
	/// The tuple's long parts are converted to double before adding, so (1.5, 2.0) + (1, -3) yields
	/// (2.5, -1.0).
	/// </summary>
	public static TilePosition operator +(TilePosition pt, (long x, long y) sz)
		=> Add(pt, sz);

	public static TilePosition operator -(TilePosition pt, (long x, long y) sz)
		=> Subtract(pt, sz);

	/// <summary>
	/// Exact double comparison, so positions reached by different arithmetic may compare unequal:
	/// 0.1 + 0.2 does not equal 0.3.
	/// </summary>
	public static bool operator ==(TilePosition left, TilePosition right)
		=> left.X == right.X && left.Y == right.Y;

	public static bool operator !=(TilePosition left, TilePosition right)
		=> !(left == right);

	public static TilePosition Add(TilePosition pt, (long x, long y) sz)
		=> new TilePosition(pt.X + sz.x, pt.Y + sz.y);

	public static TilePosition Subtract(TilePosition pt, (long x, long y) sz) =>
		new TilePosition(pt.X - sz.x, pt.Y - sz.y);

	public override bool Equals(object obj)
	{
	    if (!(obj is TilePosition))
		return false;

	    TilePosition comp = (TilePosition)obj;
	    return comp.X == this.X &&
		   comp.Y == this.Y;
	}

	/// <summary>
	/// Each coordinate is truncated toward zero to int and the two are XORed. Equal positions hash
	/// equally, and nearby ones such as (2.2, 5) and (2.9, 5) share a hash.
	/// </summary>
	public override int GetHashCode()
	    => (int)this.x ^ (int)this.y;

	/// <summary>
	/// Mutates this instance; calling it on a copy, such as a value returned by a property, leaves
	/// the original unchanged.
	/// </summary>
	public void Offset(double dx, double dy)
	{
	    X += dx;
	    Y += dy;
	}

	public void Offset(TilePosition p) => Offset(p.X, p.Y);

	public void OffsetNegative(TilePosition p) => Offset(-p.X, -p.Y);

	/// <summary>
	/// CurrentCulture picks the decimal separator, so a culture using commas prints {X=1,5,Y=2}.
	/// </summary>
	public override string ToString()
	    => "{X=" + X.ToString(CultureInfo.CurrentCulture) + ",Y=" + Y.ToString(CultureInfo.CurrentCulture) + "}";
    }

    [Serializable]
    public struct FlooredTilePosition
    {
        public static readonly FlooredTilePosition Empty;

        private long x;

        private long y;
        public FlooredTilePosition(long x, long y)
        {
            this.x = x;
            this.y = y;
        }

        public FlooredTilePosition((long x, long y) sz)
        {
            x = sz.x;
            y = sz.y;
        }

        public void Deconstruct(out long _x, out long _y)
        {
            _x = x;
            _y = y;
        }

        public bool IsEmpty => x == 0 && y == 0;

        public long FloorX
        {
            get => x;
            set => x = value;
        }

        public long FloorY
        {
            get => y;
            set => y = value;
        }

        public static explicit operator (long x, long y)(FlooredTilePosition p)
                    => (p.FloorX, p.FloorY);

        /// <summary>
        /// Adds componentwise in long arithmetic: (3, 4) + (-1, 2) gives (2, 6).
        /// </summary>
        public static FlooredTilePosition operator +(FlooredTilePosition pt, (long x, long y) sz)
                    => Add(pt, sz);

        public static FlooredTilePosition operator -(FlooredTilePosition pt, (long x, long y) sz)
                    => Subtract(pt, sz);

        public static bool operator ==(FlooredTilePosition left, FlooredTilePosition right)
                    => left.FloorX == right.FloorX && left.FloorY == right.FloorY;

        public static bool operator !=(FlooredTilePosition left, FlooredTilePosition right)
                    => !(left == right);

        public static FlooredTilePosition Add(FlooredTilePosition pt, (long x, long y) sz)
                    => new FlooredTilePosition(pt.FloorX + sz.x, pt.FloorY + sz.y);

        public static FlooredTilePosition Subtract(FlooredTilePosition pt, (long x, long y) sz) =>
                new FlooredTilePosition(pt.FloorX - sz.x, pt.FloorY - sz.y);

        public override bool Equals(object obj)
        {
            if (!(obj is FlooredTilePosition))
                return false;

            FlooredTilePosition comp = (FlooredTilePosition)obj;
            return comp.FloorX == this.FloorX &&
                   comp.FloorY == this.FloorY;
        }

        /// <summary>
        /// In the default unchecked context the long-to-int cast keeps only the low 32 bits, so
        /// values differing by 2^32 hash alike.
        /// </summary>
        public override int GetHashCode()
            => (int)this.x ^ (int)this.y;

        /// <summary>
        /// Mutates in place through the FloorX and FloorY setters, with the same copy caveat as
        /// TilePosition.Offset.
        /// </summary>
        public void Offset(long dx, long dy)
        {
            FloorX += dx;
            FloorY += dy;
        }

        public void Offset(FlooredTilePosition p) => Offset(p.FloorX, p.FloorY);

        public void OffsetNegative(FlooredTilePosition p) => Offset(-p.FloorX, -p.FloorY);

        public override string ToString()
            => "{X=" + FloorX.ToString(CultureInfo.CurrentCulture) + ",Y=" + FloorY.ToString(CultureInfo.CurrentCulture) + "}";
    }
}
