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
    }
}
