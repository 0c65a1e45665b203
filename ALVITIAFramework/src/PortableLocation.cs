using System;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A position fix as the app keeps it, whatever the platform's location source.
    /// </summary>
    public class PortableLocation
    {
        public const double ACCURATE_METERS = 100;
        public const double VERY_ACCURATE_METERS = 20;

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }

        /// <summary>
        /// Radius of uncertainty in metres; null when the source gave none.
        /// </summary>
        public double? Accuracy { get; set; }

        public UnixTimestamp TimestampSensor { get; set; }
        public UnixTimestamp TimestampSaved { get; set; }
        public string Provider { get; set; }
        /// <summary>Why the location was taken (the geotracking mode and state as JSON), saved with it.</summary>
        public string ReferenceNote { get; set; }

        /// <summary>
        /// A real position: inside the coordinate ranges and not the 0,0 of "no fix".
        /// </summary>
        /// <summary>
        /// "latitude,longitude" with up to 5 decimals (about a metre), invariant culture: the text a
        /// nearby search uses as its search term.
        /// </summary>
        public string ToShortString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#####},{1:0.#####}", Latitude, Longitude);

        /// <summary>
        /// The fix as coordinates; no fix gives (0, 0), the coordinates of "no location".
        /// </summary>
        public static explicit operator GeographicCoordinates(PortableLocation location) => location == null ? default : new GeographicCoordinates(location.Latitude, location.Longitude);

        public bool IsPlausible => Math.Abs(Latitude) <= 90 && Math.Abs(Longitude) <= 180 && !(Latitude == 0 && Longitude == 0);

        /// <summary>
        /// Plausible and known to within ACCURATE_METERS.
        /// </summary>
        public bool IsAccurate() => IsPlausible && Accuracy.HasValue && Accuracy.Value <= ACCURATE_METERS;

        public bool IsVeryAccurate() => IsPlausible && Accuracy.HasValue && Accuracy.Value <= VERY_ACCURATE_METERS;

        public override string ToString() => $"{Latitude}, {Longitude} ({Provider})";
    }
}
