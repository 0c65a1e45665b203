namespace ALVITIA.Standard
{
    public static class DateTimeExtensions
    {
        public static long ToUnixTimeMilliseconds(this DateTime date_time) => new DateTimeOffset(date_time.ToUniversalTime()).ToUnixTimeMilliseconds();

        public static long ToUnixTimeSeconds(this DateTime date_time) => new DateTimeOffset(date_time.ToUniversalTime()).ToUnixTimeSeconds();
    }
}
