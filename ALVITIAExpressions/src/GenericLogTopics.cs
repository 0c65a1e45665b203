namespace ALVITIA.Expressions
{
    /// <summary>
    /// Importance of log entries by topic (see Module).
    /// </summary>
    public static class GenericLogTopics
    {
        public const uint None = 2;
        public const uint ScriptDebugger = 4;
    }
}
