using System;

namespace ALVITIA.Forms
{
    /// <summary>
    /// Width to height ratio of a camera size, kept in lowest terms (1920 x 1080 is 16:9), so
    /// equal ratios compare equal; ratios sort by their value. Used by the Android head's camera
    /// view and built with it (ALVITIA/AndroidHead.props): in the library, ALVITIA.Forms files
    /// mean ALVITIA.Skia.AspectRatio.
    /// </summary>
    public sealed class AspectRatio : IComparable<AspectRatio>, IEquatable<AspectRatio>
    {
        public AspectRatio(int x, int y)
        {
            var gcd = _gcd(Math.Abs(x), Math.Abs(y));
            X = gcd == 0 ? x : x / gcd;
            Y = gcd == 0 ? y : y / gcd;
        }

        public int X { get; }
        public int Y { get; }

        public float ToFloat()
        {
            return (float)X / Y;
        }

        public AspectRatio Inverse()
        {
            return new AspectRatio(Y, X);
        }

        public int CompareTo(AspectRatio other)
        {
            return other is null ? 1 : ToFloat().CompareTo(other.ToFloat());
        }

        public bool Equals(AspectRatio other)
        {
            return other is not null && X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AspectRatio);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y);
        }

        public static bool operator ==(AspectRatio a, AspectRatio b)
        {
            return a is null ? b is null : a.Equals(b);
        }

        public static bool operator !=(AspectRatio a, AspectRatio b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return X + ":" + Y;
        }

        private static int _gcd(int a, int b)
        {
            while (b != 0)
            {
                (a, b) = (b, a % b);
            }
            return a;
        }
    }
}
