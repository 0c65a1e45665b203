using System.Globalization;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A local time of day to the second, or none (<see cref="Default"/>).
    /// </summary>
    public readonly struct TimeOfDay : IEquatable<TimeOfDay>
    {
        public static readonly TimeOfDay Default = default;

        // Seconds since midnight plus one, so that the default value is "no time".
        private readonly int _seconds_plus_one;

        public TimeOfDay(int hours, int minutes, int seconds)
        {
            if (hours < 0 || hours > 23 || minutes < 0 || minutes > 59 || seconds < 0 || seconds > 59)
                throw new ArgumentOutOfRangeException(nameof(hours), $"No time of day: {hours}:{minutes}:{seconds}");
            _seconds_plus_one = hours * 3600 + minutes * 60 + seconds + 1;
        }

        public static TimeOfDay Now => FromTimeSpan(DateTime.Now.TimeOfDay);

        public bool HasValue => _seconds_plus_one != 0;
        public bool IsNull() => !HasValue;
        public bool IsNotNull() => HasValue;

        public TimeSpan TimeSpan => TimeSpan.FromSeconds(Math.Max(0, _seconds_plus_one - 1));
        public int Hours => TimeSpan.Hours;
        public int Minutes => TimeSpan.Minutes;
        public int Seconds => TimeSpan.Seconds;

        public static TimeOfDay FromTimeSpan(TimeSpan time)
        {
            var seconds = (int)Math.Floor(time.TotalSeconds) % 86400;
            if (seconds < 0)
                seconds += 86400;
            return new TimeOfDay(seconds / 3600, seconds / 60 % 60, seconds % 60);
        }

        /// <summary>
        /// Reads "HH:mm" or "HH:mm:ss" in UTC as the local time of day of today; none for text that
        /// is no time.
        /// </summary>
        public static TimeOfDay ParseUtc(string text)
        {
            if (!TimeSpan.TryParseExact(text?.Trim() ?? string.Empty, new[] { @"h\:mm", @"hh\:mm", @"h\:mm\:ss", @"hh\:mm\:ss" }, CultureInfo.InvariantCulture, out var time))
                return Default;
            var utc = DateTime.SpecifyKind(DateTime.UtcNow.Date + time, DateTimeKind.Utc);
            return FromTimeSpan(utc.ToLocalTime().TimeOfDay);
        }

        /// <summary>
        /// "HH:mm", or "h:mm AM/PM" when not 24 hours; empty for none.
        /// </summary>
        public string FormatLocal(bool is_24_hours = true)
        {
            if (IsNull())
                return string.Empty;
            return is_24_hours
                ? $"{Hours:00}:{Minutes:00}"
                : DateTime.Today.Add(TimeSpan).ToString("h:mm tt", CultureInfo.InvariantCulture);
        }

        public bool Equals(TimeOfDay other) => _seconds_plus_one == other._seconds_plus_one;
        public override bool Equals(object obj) => obj is TimeOfDay other && Equals(other);
        public override int GetHashCode() => _seconds_plus_one;
        public static bool operator ==(TimeOfDay a, TimeOfDay b) => a.Equals(b);
        public static bool operator !=(TimeOfDay a, TimeOfDay b) => !a.Equals(b);

        /// <summary>
        /// Earlier times of day are smaller; no time (null) is before every time.
        /// </summary>
        public static bool operator <(TimeOfDay a, TimeOfDay b) => a._seconds_plus_one < b._seconds_plus_one;
        public static bool operator >(TimeOfDay a, TimeOfDay b) => a._seconds_plus_one > b._seconds_plus_one;
        public static bool operator <=(TimeOfDay a, TimeOfDay b) => a._seconds_plus_one <= b._seconds_plus_one;
        public static bool operator >=(TimeOfDay a, TimeOfDay b) => a._seconds_plus_one >= b._seconds_plus_one;

        public override string ToString() => IsNull() ? string.Empty : TimeSpan.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
    }
}
