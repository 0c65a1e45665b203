namespace ALVITIA.Logging
{
    /// <summary>
    /// One log entry as the log handlers receive it.
    /// </summary>
    public sealed class LogEntry
    {
        public LogEntry(LogLevel level, string message, DateTime time, int thread_id)
        {
            Level = level;
            Message = message;
            Time = time;
            ThreadId = thread_id;
        }

        public LogLevel Level { get; }
        public string Message { get; }
        public DateTime Time { get; }
        public int ThreadId { get; }

        public override string ToString() => $"{Time:HH:mm:ss.fff} [{Level}] {Message}";
    }
}
