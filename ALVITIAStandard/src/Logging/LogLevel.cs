namespace ALVITIA.Logging
{
    /// <summary>
    /// The kind of a log entry, from least to most severe; each is written by the
    /// <see cref="Log"/> method of the same name.
    /// </summary>
    public enum LogLevel
    {
        RemoveLater,
        Native,
        Debug,
        Benchmark,
        Recording,
        TestMessage,
        TestInfo,
        TestWarning,
        Information,
        Setup,
        State,
        Important,
        Mail,
        Warning,
        Error,
        ReportToUser,
        Fatal,

        // The expression language's names of the same levels.
        DEBUG = Debug,
        WARNING = Warning,
        ERROR = Error,
    }
}
