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
