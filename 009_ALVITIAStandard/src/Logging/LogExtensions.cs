namespace ALVITIA.Logging
{
    /// <summary>
    /// Log lines written from the text itself: <c>"...".Information()</c>,
    /// <c>"... {0}".Mail(value)</c> (a line for the developers, sent with the log upload).
    /// </summary>
    public static class LogExtensions
    {
        public static void Information(this string message) => Log.Information((object)message);

        public static void Mail(this string format, params object[] args) => Log.Mail(format, args);
    }
}
