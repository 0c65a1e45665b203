namespace ALVITIA.Standard
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Whether the time was set (is not default(DateTime)).
        /// </summary>
        public static bool IsNotNull(this DateTime date_time) => date_time != default;

        /// <summary>
        /// "yyyy-MM-dd HH:mm:ss", in local time or as given (as <see cref="UnixTimestamp.FormatInternational(bool, string)"/>).
        /// </summary>
        public static string FormatInternational(this DateTime date_time, bool localtime = true) =>
            (localtime ? date_time.ToLocalTime() : date_time).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// A date in the date part of the user's pattern (<see cref="UnixTimestamp.FormatLocal_Current"/>).
        /// </summary>
        public static string FormatLocal(this DateTime date) => date.ToString(UnixTimestamp.FormatLocal_Current.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture);

        public static long ToUnixTimeMilliseconds(this DateTime date_time) => new DateTimeOffset(date_time.ToUniversalTime()).ToUnixTimeMilliseconds();

        public static long ToUnixTimeSeconds(this DateTime date_time) => new DateTimeOffset(date_time.ToUniversalTime()).ToUnixTimeSeconds();
    }
}
