namespace ALVITIA.Standard
{
    /// <summary>
    /// A span of whole minutes (working, visiting and travel time of a tour day).
    /// </summary>
    public readonly struct MinutesInterval : IEquatable<MinutesInterval>, IComparable<MinutesInterval>
    {
        public static readonly MinutesInterval ZERO = new MinutesInterval(0);
        public static readonly MinutesInterval ONE_HOUR = new MinutesInterval(60);

        /// <summary>
        /// The speed travel times are reckoned with (a mix of town and country roads).
        /// </summary>
        public const double AverageTravelSpeedKilometersPerHour = 50;

        public MinutesInterval(long minutes)
        {
            Minutes = minutes;
        }

        public long Minutes { get; }

        public static MinutesInterval FromMinutes(long minutes) => new MinutesInterval(minutes);

        public bool IsNull() => Minutes == 0;

        /// <summary>
        /// The time to travel the distance at <see cref="AverageTravelSpeedKilometersPerHour"/>,
        /// rounded up to whole minutes.
        /// </summary>
        public static MinutesInterval FromTravelDistance(Distance distance)
        {
            return new MinutesInterval((long)Math.Ceiling(distance.ToKilometers() / AverageTravelSpeedKilometersPerHour * 60));
        }

        public static MinutesInterval operator +(MinutesInterval a, MinutesInterval b) => new MinutesInterval(a.Minutes + b.Minutes);
        public static MinutesInterval operator -(MinutesInterval a, MinutesInterval b) => new MinutesInterval(a.Minutes - b.Minutes);
        public static MinutesInterval operator *(MinutesInterval a, long factor) => new MinutesInterval(a.Minutes * factor);
        public static MinutesInterval operator *(MinutesInterval a, double factor) => new MinutesInterval((long)Math.Round(a.Minutes * factor));

        public static Fraction<MinutesInterval, MinutesInterval> operator /(MinutesInterval a, MinutesInterval b)
        {
            return new Fraction<MinutesInterval, MinutesInterval>(a, b, b.Minutes == 0 ? 0 : (double)a.Minutes / b.Minutes);
        }

        public static bool operator ==(MinutesInterval a, MinutesInterval b) => a.Minutes == b.Minutes;
        public static bool operator !=(MinutesInterval a, MinutesInterval b) => a.Minutes != b.Minutes;
        public static bool operator <(MinutesInterval a, MinutesInterval b) => a.Minutes < b.Minutes;
        public static bool operator >(MinutesInterval a, MinutesInterval b) => a.Minutes > b.Minutes;
        public static bool operator <=(MinutesInterval a, MinutesInterval b) => a.Minutes <= b.Minutes;
        public static bool operator >=(MinutesInterval a, MinutesInterval b) => a.Minutes >= b.Minutes;

        public bool Equals(MinutesInterval other) => Minutes == other.Minutes;
        public override bool Equals(object obj) => obj is MinutesInterval other && Equals(other);
        public override int GetHashCode() => Minutes.GetHashCode();
        public int CompareTo(MinutesInterval other) => Minutes.CompareTo(other.Minutes);

        public override string ToString() => Minutes.ToString();
    }
}
