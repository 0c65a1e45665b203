/*
 * Runs one log upload through the sync service after a connectivity check, and returns a short
 * status string instead of throwing. Checks run in order: the offline estimate, then the captive
 * portal, then the full connectivity result. The upload starts only when that result is Ok,
 * NotAuthenticated or NotSecure. An empty return string means the process finished without
 * reporting a failure.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using ALVITIA;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Standard;

namespace ALVITIA.PlatformAndroid
{
    public sealed class BackgroundLogUploadHandler : BaseBackgroundHandler
    {
        const int notificationId = 1;
        const int pendingIntentId = 0;

        public BackgroundLogUploadHandler(Context context)
            : base(context)
        {

        }

        public async Task<string> RunAsync()
        {
            return await _runAsync();
        }
        async Task<string> _runAsync()
        {
			var wrapper = Wrappers.LatestInstance;
			IWindowContext _window_context = new NullWindowContext(wrapper);

            if (!wrapper.Get<PingService>().IsOnlineProbably())
            {
                Log.Debug("cannot start log upload because the device is offline.");
                return "no internet";
            }
            Log.Debug("start log upload because the device is online: wifi = " + (wrapper.Get<PingService>().HasWifiProbably() ? "true" : "false"));
            var result = await wrapper.Get<PingService>().CheckConnectivityAsync();
            if (result.CaptivePortal)
            {
                return "in captive portal";
            }
            // The upload also proceeds when the result is not authenticated or not secure. Every
            // other non-Ok result ends the call here, and the result's text is put into the
            // returned string.
            if (!result.Ok && !result.NotAuthenticated && !result.NotSecure)
            {
                Log.Information(string.Format("skip sync because connectivity is {0}", result));
                return $"connectivity: {result}";
            }
            string ret = "";
            try
            {
                var actor = (SyncService)wrapper.Get<SyncService>();
                // The target's callback ignores every log line.
                var target = new SyncLoggerTarget(l => 
                {
                });
                var logger = new SyncLoggerCollection(_window_context, target);
                var process = actor.GetBackgroundUploadLogProcess(logger);
                // A reported failure only sets the return value. It does not throw, so the code
                // after RunAsync still returns normally.
                process.SetHandleFailure(m => {
                    ret = "sync failed: " + m;
                });
                await process.RunAsync(false);
            }
            catch (Exception e)
            {
                ret = "exception: " + e.Message;
                Log.Error(e);
            }
            // Still "" if neither the failure handler nor the catch block set a message.
            return ret;
        }
    }
}
