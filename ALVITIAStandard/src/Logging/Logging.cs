using System;

namespace ALVITIA.Logging
{
    /// <summary>
    /// The log under the name some callers import it by (<c>using Log = ALVITIA.Logging.Logging;</c>);
    /// it writes through <see cref="Log"/>.
    /// </summary>
    public static class Logging
    {
        public static void Fatal(Exception exception) => Log.Fatal(exception);
    }

    /// <summary>
    /// Imported with <c>using static</c> by pages that log without naming the class; no caller
    /// uses a member yet, so it holds none.
    /// </summary>
    public static class StaticLog
    {
    }
}
