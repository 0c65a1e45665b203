using System;
using System.Threading.Tasks;
using ALVITIA.Logging;
using ALVITIA.Standard;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>Helpers of the Android background work (MainForegroundServiceHandler).</summary>
    public static class Helper
    {
        /// <summary>
        /// Runs action only if its key's last run (kept in the settings, "restrict_frequency.&lt;key&gt;")
        /// lies at least min_interval back, and records the run first so a failing step is not
        /// retried at once. Returns the action's result, or null when skipped.
        /// </summary>
        public static async Task<string> RestrictFrequencyAsync(Wrapper wrapper, string caller, string key, TimeSpan min_interval, Func<Task<string>> action)
        {
            var settings_key = (SettingsKey)("restrict_frequency." + key);
            var last_ticks = (long)wrapper.Settings().Get(settings_key);
            var now = DateTime.UtcNow;
            if (last_ticks > 0 && last_ticks <= now.Ticks && now - new DateTime(last_ticks, DateTimeKind.Utc) < min_interval)
            {
                Log.Debug($"{caller}: {key}: skipped, last run {new DateTime(last_ticks, DateTimeKind.Utc):u}");
                return null;
            }
            wrapper.Settings().Set(settings_key, (SettingsValue)now.Ticks);
            var task = action();
            return task == null ? null : await task;
        }
    }
}
