using System;
using System.Collections.Concurrent;

namespace ALVITIA.Logging
{
    /// <summary>
    /// When each named part of the app (e.g. "FOREGROUND") was last seen running: its
    /// <see cref="SleepWakeStatusThread"/> records it while it runs.
    /// </summary>
    public static class SleepWakeStatus
    {
        private static readonly ConcurrentDictionary<string, DateTime> _last_seen = new ConcurrentDictionary<string, DateTime>();

        public static void Record(string name) => _last_seen[name] = DateTime.UtcNow;

        /// <summary>
        /// Whether the part was seen running within the last <paramref name="within"/>.
        /// </summary>
        public static bool IsRunning(string name, TimeSpan within)
            => _last_seen.TryGetValue(name, out var seen) && DateTime.UtcNow - seen <= within;
    }
}
