namespace ALVITIA.Expressions
{
    /// <summary>
    /// Importance of log entries by how often they occur: ALWAYS is logged at every debug level,
    /// FREQUENT only when the debug level is raised.
    /// </summary>
    public static class SpamControl
    {
        public const uint ALWAYS = 0;
        public const uint FREQUENT = 4;
    }
}
