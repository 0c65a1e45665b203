/*
 * In-memory Bluetooth event log. Each entry gets a process-wide increasing id and a timestamp when
 * it is created, and it is formatted for users through a translation key. Entries are stored in a
 * static list guarded by a lock and trimmed when it grows past its limit.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Threading;

namespace ALVITIA.Forms
{
    public sealed class BluetoothLogEntry
    {
        private static long _id_max = 1;

        public readonly Wrapper Wrapper;
        public readonly UnixTimestamp Timestamp;
        public readonly long Id;
        public BluetoothLogType Type { get; set; }
        public BluetoothDevice? Device { get; set; }
        public string Payload { get; set; }

        public BluetoothLogEntry(Wrapper wrapper)
        {
            Wrapper = wrapper;
            // Interlocked gives unique ids across threads; since the counter starts at 1 and is
            // incremented before use, the first id is 2.
            Id = Interlocked.Increment(ref _id_max);
            Timestamp = UnixTimestamp.Now;
        }

        public string FormatUserFriendly()
        {
            // The key is built from Type and Payload, lower-cased and trimmed, so an empty Payload
            // leaves no trailing space.
            var text = $"#bluetooth log {Type} {Payload}".ToLower().Trim().Translate();
            if (Device != null)
            {
                var formatted_device = Device.GetTitleForUser();
                // The quoted device title replaces the placeholder where the translation has one;
                // otherwise it is appended after a colon.
                if (text.Contains("{DEVICE_TITLE}"))
                {
                    text = text.Replace("{DEVICE_TITLE}", "'" + formatted_device + "'");
                }
                else
                {
                    text += ": '" + formatted_device + "'";
                }
            }
            return text;
        }
    }

    public static class BluetoothLog
    {
        static readonly object _lock = new object();
        static System.Collections.Generic.List<BluetoothLogEntry> _entries = new System.Collections.Generic.List<BluetoothLogEntry>();

        public static void Log(BluetoothLogEntry entry)
        {
            lock (_lock)
            {
                _entries.Add(entry);
                // Past 250 entries the list keeps only the newest 200; for example, adding the
                // 251st entry keeps entries 52 to 251.
                if (_entries.Count > 250)
                {
                    _entries = _entries.Skip(_entries.Count - 200).ToList();                    
                }
            }
        }

        public static ImmutableArray<BluetoothLogEntry> GetEntries()
        {
            lock (_lock)
            {
                // Returns a copy, so callers can iterate it without holding the lock while new
                // entries are logged.
                return _entries.ToImmutableArray();
            }
        }
    }
}
