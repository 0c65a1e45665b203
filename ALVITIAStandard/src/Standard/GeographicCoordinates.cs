using System.Globalization;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A point on the earth by latitude and longitude in degrees; (0, 0) stands for no location.
    /// </summary>
    public readonly struct GeographicCoordinates : IEquatable<GeographicCoordinates>
    {
        private const double EARTH_RADIUS_METERS = 6_371_000d;
        private const double METERS_PER_DEGREE = Math.PI / 180d * EARTH_RADIUS_METERS;
        private static readonly Random _random = new Random();

        public GeographicCoordinates(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        /// <summary>
        /// From the packed form: latitude and longitude in millionths of a degree in the high and
        /// low 32 bits; 0 is no location.
        /// </summary>
        public GeographicCoordinates(long packed) : this((int)(packed >> 32) / 1e6, (int)(packed & 0xFFFFFFFF) / 1e6)
        {
        }

        public double Lat { get; }

        public double Lng { get; }

        public static GeographicCoordinates FromDoubles(double lat, double lng) => new GeographicCoordinates(lat, lng);

        public static GeographicCoordinates FromDoubles((double Lat, double Lng) value) => new GeographicCoordinates(value.Lat, value.Lng);

        public (double Lat, double Lng) ToDoubles() => (Lat, Lng);

        public string ToDoublesString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", Lat, Lng);

        public bool IsNull() => Lat == 0d && Lng == 0d;

        public bool IsNotNull() => !IsNull();

        /// <summary>
        /// The great-circle distance (haversine).
        /// </summary>
        public Distance Distance(GeographicCoordinates other)
        {
            var d_lat = _radians(other.Lat - Lat);
            var d_lng = _radians(other.Lng - Lng);
            var a = Math.Sin(d_lat / 2) * Math.Sin(d_lat / 2)
                + Math.Cos(_radians(Lat)) * Math.Cos(_radians(other.Lat)) * Math.Sin(d_lng / 2) * Math.Sin(d_lng / 2);
            return Standard.Distance.FromMeters((long)Math.Round(2 * EARTH_RADIUS_METERS * Math.Asin(Math.Min(1d, Math.Sqrt(a)))));
        }

        /// <summary>
        /// The squared distance in square meters on a flat projection around the two points: cheap,
        /// and close enough to compare nearby points.
        /// </summary>
        public double SquareDistance(GeographicCoordinates other)
        {
            var dy = (other.Lat - Lat) * METERS_PER_DEGREE;
            var dx = (other.Lng - Lng) * METERS_PER_DEGREE * Math.Cos(_radians((Lat + other.Lat) / 2));
            return dx * dx + dy * dy;
        }

        public GeographicCoordinates GoNorth(Distance distance) => new GeographicCoordinates(Lat + distance.Meters / METERS_PER_DEGREE, Lng);

        /// <summary>
        /// The point the distance away in a random direction.
        /// </summary>
        public GeographicCoordinates GoRandomDirection(Distance distance)
        {
            double angle;
            lock (_random)
            {
                angle = _random.NextDouble() * 2 * Math.PI;
            }
            var d_lat = Math.Cos(angle) * distance.Meters / METERS_PER_DEGREE;
            var d_lng = Math.Sin(angle) * distance.Meters / (METERS_PER_DEGREE * Math.Max(1e-9, Math.Cos(_radians(Lat))));
            return new GeographicCoordinates(Lat + d_lat, Lng + d_lng);
        }

        private static double _radians(double degrees) => degrees * Math.PI / 180d;

        public bool Equals(GeographicCoordinates other) => Lat == other.Lat && Lng == other.Lng;

        public override bool Equals(object obj) => obj is GeographicCoordinates other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Lat, Lng);

        public static bool operator ==(GeographicCoordinates a, GeographicCoordinates b) => a.Equals(b);
        public static bool operator !=(GeographicCoordinates a, GeographicCoordinates b) => !a.Equals(b);

        /// <summary>
        /// The offset between two points in degrees (latitude, longitude), and a point moved by such
        /// an offset.
        /// </summary>
        public static GeographicCoordinates operator -(GeographicCoordinates a, GeographicCoordinates b) => new GeographicCoordinates(a.Lat - b.Lat, a.Lng - b.Lng);
        public static GeographicCoordinates operator +(GeographicCoordinates a, GeographicCoordinates b) => new GeographicCoordinates(a.Lat + b.Lat, a.Lng + b.Lng);

        public override string ToString() => ToDoublesString();
    }
}
