namespace ALVITIA.Standard
{
    /// <summary>
    /// A distance on the earth's surface in whole meters.
    /// </summary>
    public readonly struct Distance : IEquatable<Distance>, IComparable<Distance>
    {
        public static readonly Distance ZERO = new Distance(0);
        public static readonly Distance ONE_KILOMETER = new Distance(1_000);
        public static readonly Distance HUNDRED_KILOMETERS = new Distance(100_000);

        private Distance(long meters)
        {
            Meters = meters;
        }

        public long Meters { get; }

        public static Distance FromMeters(long meters) => new Distance(meters);

        public double ToKilometers() => Meters / 1000d;

        public bool IsNull() => Meters == 0;

        public int CompareTo(Distance other) => Meters.CompareTo(other.Meters);

        public bool Equals(Distance other) => Meters == other.Meters;

        public override bool Equals(object obj) => obj is Distance other && Equals(other);

        public override int GetHashCode() => Meters.GetHashCode();

        public static bool operator ==(Distance a, Distance b) => a.Meters == b.Meters;
        public static bool operator !=(Distance a, Distance b) => a.Meters != b.Meters;
        public static bool operator <(Distance a, Distance b) => a.Meters < b.Meters;
        public static bool operator >(Distance a, Distance b) => a.Meters > b.Meters;
        public static bool operator <=(Distance a, Distance b) => a.Meters <= b.Meters;
        public static bool operator >=(Distance a, Distance b) => a.Meters >= b.Meters;
        public static Distance operator +(Distance a, Distance b) => new Distance(a.Meters + b.Meters);
        public static Distance operator -(Distance a, Distance b) => new Distance(a.Meters - b.Meters);

        /// <summary>
        /// The ratio of two distances; 0 when the divisor is zero.
        /// </summary>
        public static Fraction<Distance, Distance> operator /(Distance a, Distance b)
        {
            return new Fraction<Distance, Distance>(a, b, b.Meters == 0 ? 0 : (double)a.Meters / b.Meters);
        }

        /// <summary>
        /// The distance scaled by the factor, rounded to whole meters.
        /// </summary>
        public static Distance operator *(IFactor factor, Distance d) => new Distance((long)Math.Round(factor.FactorValue * d.Meters));

        public static Distance operator *(Distance d, double factor) => new Distance((long)Math.Round(d.Meters * factor));

        public override string ToString() => $"{Meters} m";
    }
}
