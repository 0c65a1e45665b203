using System;

namespace ALVITIA.Logging
{
    /// <summary>
    /// Log lines written from the text itself at the other levels: <c>"... {0}".Fatal(value)</c>,
    /// <c>"...".Debug()</c>; and <c>exception.Log()</c> in a catch, at error level.
    /// </summary>
    public static class StringLogExtensions
    {
        public static void Debug(this string format, params object[] args) => ALVITIA.Logging.Log.Debug(format, args);

        public static void Warning(this string format, params object[] args) => ALVITIA.Logging.Log.Warning(format, args);

        public static void Error(this string format, params object[] args) => ALVITIA.Logging.Log.Error(format, args);

        public static void Fatal(this string format, params object[] args) => ALVITIA.Logging.Log.Fatal(format, args);

        public static void Log(this Exception exception) => ALVITIA.Logging.Log.Error((object)exception);
    }
}
