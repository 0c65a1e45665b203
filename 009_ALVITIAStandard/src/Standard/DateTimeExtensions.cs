namespace ALVITIA.Standard
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Whether the time was set (is not default(DateTime)).
        /// </summary>
        public static bool IsNotNull(this DateTime date_time) => date_time != default;

        public static long ToUnixTimeMilliseconds(this DateTime date_time) => new DateTimeOffset(date_time.ToUniversalTime()).ToUnixTimeMilliseconds();

        public static long ToUnixTimeSeconds(this DateTime date_time) => new DateTimeOffset(date_time.ToUniversalTime()).ToUnixTimeSeconds();
    }
}
