using System;

namespace ALVITIA.Logging
{
    /// <summary>
    /// Log lines written from the text itself: <c>"...".Information()</c>, <c>"... {0}".Fatal(value)</c>,
    /// <c>"...".Debug()</c>, <c>"... {0}".Mail(value)</c> (a line for the developers, sent with the
    /// log upload); and <c>exception.Log()</c> in a catch, at error level.
    /// </summary>
    public static class StringLogExtensions
    {
        public static void Debug(this string format, params object[] args) => ALVITIA.Logging.Log.Debug(format, args);

        public static void Information(this string message) => ALVITIA.Logging.Log.Information((object)message);

        public static void Information(this string format, object arg, params object[] args)
            => ALVITIA.Logging.Log.Information(format, Prepend(arg, args));

        public static void Warning(this string format, params object[] args) => ALVITIA.Logging.Log.Warning(format, args);

        public static void Error(this string format, params object[] args) => ALVITIA.Logging.Log.Error(format, args);

        public static void Fatal(this string format, params object[] args) => ALVITIA.Logging.Log.Fatal(format, args);

        public static void Mail(this string format, params object[] args) => ALVITIA.Logging.Log.Mail(format, args);

        private static object[] Prepend(object first, object[] rest)
        {
            var all = new object[(rest?.Length ?? 0) + 1];
            all[0] = first;
            rest?.CopyTo(all, 1);
            return all;
        }

        public static void Log(this Exception exception) => ALVITIA.Logging.Log.Error(exception);
    }
}
