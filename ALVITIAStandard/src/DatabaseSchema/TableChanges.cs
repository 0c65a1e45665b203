using System.Threading;

namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// Counts the writes to the local database, so caches of table rows know when to load again.
    /// </summary>
    public static class TableChanges
    {
        private static long _version;

        public static long Version => Interlocked.Read(ref _version);

        public static void Changed() => Interlocked.Increment(ref _version);
    }
}
