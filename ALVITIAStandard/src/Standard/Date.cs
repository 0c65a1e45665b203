using System;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A calendar day (no time, no zone) as date controls hold it; default is "no date".
    /// </summary>
    public readonly struct Date : IEquatable<Date>, IComparable<Date>
    {
        public static readonly Date Default = default;

        private readonly DateTime _date;

        private Date(DateTime date)
        {
            _date = DateTime.SpecifyKind(date.Date, DateTimeKind.Unspecified);
        }

        public static Date FromDateTime(DateTime date_time) => new Date(date_time);

        public static Date Today => new Date(DateTime.Now);

        /// <summary>
        /// Reads the stored form "yyyy-MM-dd" (a time after the day is ignored); empty or
        /// unreadable text gives no date.
        /// </summary>
        public static Date ParseInternational(string text)
        {
            var day = (text ?? string.Empty).Trim();
            if (day.Length > 10)
            {
                day = day.Substring(0, 10);
            }
            return DateTime.TryParseExact(day, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date)
                ? new Date(date)
                : Default;
        }

        /// <summary>
        /// The stored form, e.g. "2026-12-13"; empty for no date.
        /// </summary>
        public string FormatInternational() => ToString();

        /// <summary>
        /// The form shown to the user, e.g. "13.12.2026"; empty for no date.
        /// </summary>
        public string FormatLocal() => IsNull() ? string.Empty : _date.ToString("dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture);

        public bool IsNull() => _date == default;
        public bool IsNotNull() => _date != default;

        /// <summary>
        /// Midnight at the start of the day.
        /// </summary>
        public DateTime DateTime => _date;
        public int Year => _date.Year;
        public int Month => _date.Month;
        public int Day => _date.Day;

        /// <summary>
        /// The start of the day in local time; the null date gives the epoch (0).
        /// </summary>
        public UnixTimestamp UnixTimestamp => IsNull() ? UnixTimestamp.Epoch : UnixTimestamp.FromDateTime(DateTime.SpecifyKind(_date, DateTimeKind.Local).ToUniversalTime());

        public bool Equals(Date other) => _date == other._date;
        public override bool Equals(object obj) => obj is Date other && Equals(other);
        public override int GetHashCode() => _date.GetHashCode();
        public int CompareTo(Date other) => _date.CompareTo(other._date);
        public override string ToString() => IsNull() ? string.Empty : _date.ToString("yyyy-MM-dd");

        public static bool operator ==(Date a, Date b) => a.Equals(b);
        public static bool operator !=(Date a, Date b) => !a.Equals(b);
        public static bool operator <(Date a, Date b) => a.CompareTo(b) < 0;
        public static bool operator <=(Date a, Date b) => a.CompareTo(b) <= 0;
        public static bool operator >(Date a, Date b) => a.CompareTo(b) > 0;
        public static bool operator >=(Date a, Date b) => a.CompareTo(b) >= 0;

        /// <summary>
        /// The day of a date and time (its time of day is dropped).
        /// </summary>
        public static implicit operator Date(DateTime date_time) => new Date(date_time);
    }
}
