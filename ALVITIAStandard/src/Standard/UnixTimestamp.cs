using System.Globalization;
using Newtonsoft.Json;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A point in time as whole seconds since 1970-01-01 UTC; 0 (<see cref="Epoch"/>) stands for
    /// "no time". Written to JSON as its number of seconds.
    /// </summary>
    [JsonConverter(typeof(JsonConverters.UnixTimestampConverter))]
    public readonly struct UnixTimestamp : IEquatable<UnixTimestamp>, IComparable<UnixTimestamp>
    {
        private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static readonly UnixTimestamp Epoch = default;

        /// <summary>
        /// The local date and time pattern FormatLocal writes, set with the user's language.
        /// </summary>
        public static string FormatLocal_Current { get; set; } = "dd.MM.yyyy HH:mm";

        private readonly long _seconds;

        private UnixTimestamp(long seconds)
        {
            _seconds = seconds;
        }

        public static UnixTimestamp Now => FromDateTime(DateTime.UtcNow);

        public long UnixTimeSeconds => _seconds;

        /// <summary>
        /// The time in UTC.
        /// </summary>
        public DateTime DateTime => _epoch.AddSeconds(_seconds);

        /// <summary>
        /// The calendar day of the time (UTC).
        /// </summary>
        public DateTime Date => DateTime.Date;

        /// <summary>
        /// The local calendar day of the time.
        /// </summary>
        public DateTime LocalDate => DateTime.ToLocalTime().Date;

        /// <summary>
        /// The local time of day of the moment.
        /// </summary>
        public TimeOfDay TimeOfDay => TimeOfDay.FromTimeSpan(DateTime.ToLocalTime().TimeOfDay);

        public static UnixTimestamp FromUnixTimeSeconds(long unixTimeSeconds) => new UnixTimestamp(unixTimeSeconds);

        public static UnixTimestamp FromDateTime(DateTime date_time)
        {
            var utc = date_time.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(date_time, DateTimeKind.Local).ToUniversalTime() : date_time.ToUniversalTime();
            return new UnixTimestamp((long)Math.Floor((utc - _epoch).TotalSeconds));
        }

        public bool IsNull() => _seconds == 0;
        public bool IsNotNull() => _seconds != 0;

        public UnixTimestamp AddSeconds(long seconds) => new UnixTimestamp(_seconds + seconds);

        /// <summary>
        /// Local time in the user's pattern (<see cref="FormatLocal_Current"/>); the null time
        /// gives <paramref name="null_text"/>.
        /// </summary>
        public string FormatLocal(string null_text = "")
        {
            return IsNull() ? null_text : DateTime.ToLocalTime().ToString(FormatLocal_Current, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Local time in the given pattern (null: the user's pattern), followed by the time zone
        /// code if one is given; the null time gives <paramref name="null_text"/>.
        /// </summary>
        public string FormatLocal(string null_text, string timezone_code, string format = null)
        {
            if (IsNull())
            {
                return null_text;
            }
            var text = DateTime.ToLocalTime().ToString(format ?? FormatLocal_Current, CultureInfo.InvariantCulture);
            return string.IsNullOrEmpty(timezone_code) ? text : text + " " + timezone_code;
        }

        /// <summary>
        /// "yyyy-MM-dd HH:mm:ss" in local time or UTC, followed by the time zone code if one is
        /// given.
        /// </summary>
        public string FormatInternational(bool localtime = true, string timezone_code = null)
        {
            var date_time = localtime ? DateTime.ToLocalTime() : DateTime;
            var text = date_time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            return string.IsNullOrEmpty(timezone_code) ? text : text + " " + timezone_code;
        }

        public string FormatInternational(bool gmt) => FormatInternational(localtime: !gmt);

        /// <summary>
        /// Reads "yyyy-MM-dd HH:mm:ss" (UTC) or a number of seconds.
        /// </summary>
        public static bool TryParse(string text, out UnixTimestamp result)
        {
            result = Epoch;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var seconds))
            {
                result = new UnixTimestamp(seconds);
                return true;
            }
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var date_time))
            {
                result = FromDateTime(date_time);
                return true;
            }
            return false;
        }

        public static explicit operator long(UnixTimestamp timestamp) => timestamp._seconds;
        public static explicit operator UnixTimestamp(long seconds) => new UnixTimestamp(seconds);

        public static TimeSpan operator -(UnixTimestamp a, UnixTimestamp b) => TimeSpan.FromSeconds(a._seconds - b._seconds);
        public static UnixTimestamp operator +(UnixTimestamp a, TimeSpan b) => new UnixTimestamp(a._seconds + (long)b.TotalSeconds);
        public static UnixTimestamp operator -(UnixTimestamp a, TimeSpan b) => new UnixTimestamp(a._seconds - (long)b.TotalSeconds);
        public static bool operator ==(UnixTimestamp a, UnixTimestamp b) => a._seconds == b._seconds;
        public static bool operator !=(UnixTimestamp a, UnixTimestamp b) => a._seconds != b._seconds;
        public static bool operator <(UnixTimestamp a, UnixTimestamp b) => a._seconds < b._seconds;
        public static bool operator >(UnixTimestamp a, UnixTimestamp b) => a._seconds > b._seconds;
        public static bool operator <=(UnixTimestamp a, UnixTimestamp b) => a._seconds <= b._seconds;
        public static bool operator >=(UnixTimestamp a, UnixTimestamp b) => a._seconds >= b._seconds;

        public bool Equals(UnixTimestamp other) => _seconds == other._seconds;
        public override bool Equals(object obj) => obj is UnixTimestamp other && Equals(other);
        public override int GetHashCode() => _seconds.GetHashCode();
        public int CompareTo(UnixTimestamp other) => _seconds.CompareTo(other._seconds);

        public override string ToString() => _seconds.ToString(CultureInfo.InvariantCulture);
    }
}
