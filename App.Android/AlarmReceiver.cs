using System;
using Android.App;
using Android.Content;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// The app's repeating alarm: each time it fires, the native foreground service runs one pass of
    /// the background work (log upload, syncs; MainForegroundServiceHandler).
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class AlarmReceiver : BroadcastReceiver
    {
        public const int RequestCode = 4711;
        public const int DefaultIntervalMinutes = 15;

        /// <summary>
        /// (Re)schedules the alarm to fire in <paramref name="interval_minutes"/> and then every
        /// <paramref name="interval_minutes"/>; an earlier alarm of this receiver is replaced.
        /// </summary>
        public static void SetupAlarm(Context context, int interval_minutes = DefaultIntervalMinutes)
        {
            if (context == null)
                return;

            var intent = new Intent(context, typeof(AlarmReceiver));
            var pending = PendingIntent.GetBroadcast(context, RequestCode, intent, PendingIntentFlags.UpdateCurrent);
            var manager = context.GetSystemService(Context.AlarmService) as AlarmManager;
            if (manager == null)
            {
                Log.Warning("AlarmReceiver: no alarm service");
                return;
            }

            long interval = (long)TimeSpan.FromMinutes(interval_minutes).TotalMilliseconds;
            manager.SetInexactRepeating(AlarmType.RtcWakeup, Java.Lang.JavaSystem.CurrentTimeMillis() + interval, interval, pending);
        }

        public override void OnReceive(Context context, Intent intent)
        {
            Log.Debug("AlarmReceiver: alarm");
            MainServices.StartNativeForegroundService(context);
        }
    }
}
