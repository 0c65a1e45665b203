using ALVITIA.Logging;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Records usage events (category, action, label, details) of the app. Each event goes to the
    /// log as a recording line, so the log handlers (log upload, diagnostics) receive it.
    /// </summary>
    public static class TrackingService
    {
        public static void Track(TrackingState state, params object[] values)
        {
            var text = string.Join(" | ", (values ?? Array.Empty<object>()).Select(v => v?.ToString() ?? "null"));
            Log.Recording($"TRACK {state}: {text}");
        }

        private static readonly System.Collections.Generic.Dictionary<string, (object Value, DateTime Registered)> _objects =
            new System.Collections.Generic.Dictionary<string, (object, DateTime)>();

        /// <summary>Keeps obj under id (replacing an earlier one), so another part can find it later.</summary>
        public static void RegisterObject(string id, object obj)
        {
            lock (_objects)
                _objects[id] = (obj, DateTime.Now);
            Log.Recording($"TRACK OBJECT {id}: registered {obj?.GetType().Name ?? "null"}");
        }

        /// <summary>
        /// The object kept under id if it was registered at or before time, else null; the lookup
        /// is logged with the caller.
        /// </summary>
        public static object FindObjectById(string id, DateTime time, string caller)
        {
            object found = null;
            lock (_objects)
                if (_objects.TryGetValue(id, out var entry) && entry.Registered <= time)
                    found = entry.Value;
            Log.Recording($"TRACK OBJECT {id}: {caller}: {(found == null ? "not found" : "found")}");
            return found;
        }
    }
}
