namespace ALVITIA.Framework
{
    /// <summary>
    /// Time spans in seconds, for comparing Unix timestamps.
    /// </summary>
    public static class Seconds
    {
        public const long PerMinute = 60;
    }
}
