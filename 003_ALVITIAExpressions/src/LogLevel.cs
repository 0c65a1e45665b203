namespace ALVITIA.Expressions
{
    /// <summary>
    /// Severity of a context's log entry; the log handlers receive its name.
    /// </summary>
    public enum LogLevel
    {
        ERROR,
        WARNING,
        DEBUG,
    }
}
