using Newtonsoft.Json.Linq;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Compares the device clock with the server's ("ping" answers with the server's time in
    /// Unix milliseconds).
    /// </summary>
    public static class TimeHelper
    {
        /// <summary>
        /// The largest difference between device and server clock that still counts as right.
        /// </summary>
        public static readonly TimeSpan MaxDifference = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Asks the default server for its time; when the device clock is off by more than
        /// <see cref="MaxDifference"/>, calls action_error with a message, both times and the
        /// difference in milliseconds. A server that cannot be reached is only logged.
        /// </summary>
        public static void FetchServerTime(Wrapper wrapper, Action<string, DateTimeOffset, DateTimeOffset, long> action_error)
        {
            var server = wrapper.Get<ServerService>().GetDefaultServerForPing();
            if (server == null)
                return;
            try
            {
                var request = ZendHelper.BuildRequest(wrapper, server, "app", "api", "ping");
                request.TotalTimeoutMilliseconds = 10000;
                string text;
                using (var response = request.Post())
                {
                    text = response.ReadAsString();
                }
                var local_time = DateTimeOffset.UtcNow;
                var server_ms = (long?)JObject.Parse(text)["server_time"];
                if (server_ms == null)
                    return;
                var server_time = DateTimeOffset.FromUnixTimeMilliseconds(server_ms.Value);
                var diff_ms = (long)(local_time - server_time).TotalMilliseconds;
                if (Math.Abs(diff_ms) > MaxDifference.TotalMilliseconds)
                {
                    action_error?.Invoke($"The device time {local_time.ToLocalTime():dd.MM.yyyy HH:mm} differs from the server time {server_time.ToLocalTime():dd.MM.yyyy HH:mm} by {diff_ms / 1000} seconds.", server_time, local_time, diff_ms);
                }
            }
            catch (Exception ex)
            {
                Log.Warning($"Server time from {server.DisplayName} failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Tells the user that the device clock is wrong.
        /// </summary>
        public static void ReportError(IWindowContext window_context, (string message, DateTimeOffset server_time, DateTimeOffset local_time, long diff_ms) error)
        {
            Log.Error($"time check: {error.message} ({error.diff_ms} ms)");
            Dialogs.OpenMessageBox(window_context, "#wrong device time".Translate() + "\n\n" + error.message);
        }
    }
}
