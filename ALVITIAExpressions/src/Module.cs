namespace ALVITIA.Expressions
{
    /// <summary>
    /// Importance of log entries by the part that writes them: an entry reaches the log when the
    /// context's debug level is at least this value.
    /// </summary>
    public static class Module
    {
        public const uint Any = 0;
        public const uint OperatorExecution = 3;
    }
}
