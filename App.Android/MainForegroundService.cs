using Android.App;
using Android.Content;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// Runs one pass of the background work (MainForegroundServiceHandler) as a foreground service,
    /// showing an ongoing notification while it works, then stops itself.
    /// </summary>
    [Service(Exported = false)]
    public class MainForegroundService : Service
    {
        public const int NotificationId = 4712;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            var notification = new Notification.Builder(this)
                .SetContentTitle(BuildConfig.Instance.AppTitleShort)
                .SetSmallIcon(FrameworkMainApplication.IconResource)
                .SetOngoing(true)
                .Build();
            StartForeground(NotificationId, notification);

            MainForegroundServiceHandler.Init();
            MainForegroundServiceHandler.StartWorkAsync(this, nameof(MainForegroundService), () =>
            {
                StopForeground(true);
                StopSelf();
            }).Forget();

            return StartCommandResult.NotSticky;
        }
    }
}
