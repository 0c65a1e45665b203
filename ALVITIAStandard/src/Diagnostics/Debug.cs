namespace ALVITIA.Diagnostics
{
    /// <summary>
    /// Imported with <c>using static Debug;</c> next to ALVITIA.Logging; no caller uses a member
    /// yet, so it holds none.
    /// </summary>
    public static class Debug
    {
    }
}

namespace ALVITIA.Diagnostics
{
    /// <summary>
    /// The stopwatch under the name code inside ALVITIA namespaces writes
    /// (<c>Diagnostics.Stopwatch.StartNew()</c>).
    /// </summary>
    public sealed class Stopwatch : System.Diagnostics.Stopwatch
    {
    }
}
