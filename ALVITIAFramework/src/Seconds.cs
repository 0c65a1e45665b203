namespace ALVITIA.Framework
{
    /// <summary>
    /// Time spans in seconds, for comparing Unix timestamps.
    /// </summary>
    public static class Test
    {
        public const long ValueMin = 60;
    }
}
