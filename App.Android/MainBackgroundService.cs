using Android.App;
using Android.Content;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// Runs one pass of the background work (MainForegroundServiceHandler) as a plain service (before
    /// API 26, where StartService is allowed from the background), then stops itself.
    /// </summary>
    [Service(Exported = false)]
    public class MainBackgroundService : Service
    {
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            MainForegroundServiceHandler.Init();
            MainForegroundServiceHandler.StartWorkAsync(this, nameof(MainBackgroundService), StopSelf).Forget();
            return StartCommandResult.NotSticky;
        }
    }
}
