namespace ALVITIA.Logging
{
    /// <summary>
    /// Facts for the database statistics in the log: the managed id of the UI thread, set by the
    /// app at start, so database calls made on it can be told apart.
    /// </summary>
    public static class DatabaseStats
    {
        public static int MainThreadId { get; set; }
    }
}
