using System;

namespace ALVITIA.Retail.Tourplanner.Algorithm
{
    /// <summary>
    /// A length in metres (travel distances, radii). Ordered and summable; a factor scales it.
    /// </summary>
    public readonly struct Distance : IEquatable<Distance>, IComparable<Distance>, IComparable
    {
        public readonly double Meters;

        public static readonly Distance ZERO = default;
        public static readonly Distance ONE_KILOMETER = FromMeters(1_000);
        public static readonly Distance HUNDRED_KILOMETERS = FromMeters(100_000);

        private Distance(double meters)
        {
            Meters = meters;
        }

        public static Distance FromMeters(double meters) => new Distance(meters);

        public double ToKilometers() => Meters / 1000d;

        public static Distance operator +(Distance a, Distance b) => new Distance(a.Meters + b.Meters);
        public static Distance operator -(Distance a, Distance b) => new Distance(a.Meters - b.Meters);
        public static Distance operator *(IFactor factor, Distance d) => new Distance(factor.FactorValue * d.Meters);
        public static bool operator ==(Distance a, Distance b) => a.Meters == b.Meters;
        public static bool operator !=(Distance a, Distance b) => a.Meters != b.Meters;
        public static bool operator <(Distance a, Distance b) => a.Meters < b.Meters;
        public static bool operator >(Distance a, Distance b) => a.Meters > b.Meters;
        public static bool operator <=(Distance a, Distance b) => a.Meters <= b.Meters;
        public static bool operator >=(Distance a, Distance b) => a.Meters >= b.Meters;

        public bool Equals(Distance other) => Meters == other.Meters;
        public override bool Equals(object obj) => obj is Distance d && Equals(d);
        public override int GetHashCode() => Meters.GetHashCode();
        public int CompareTo(Distance other) => Meters.CompareTo(other.Meters);
        public int CompareTo(object obj) => obj is Distance d ? CompareTo(d) : 1;

        /// <summary>
        /// Below one kilometre in metres ("750 m"), above in kilometres with one decimal ("12.5 km").
        /// </summary>
        public override string ToString() => Meters < 1000 ? $"{Meters:0} m" : $"{ToKilometers():0.#} km";
    }
}
