using Android.App;
using Android.Content;
using Android.Content.PM;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// Starts the app's background work after the device boots: the alarm and both native services.
    /// It is disabled in the manifest until the app first runs (Enable).
    /// </summary>
    [BroadcastReceiver(Enabled = false, Exported = true)]
    [IntentFilter(new[] { Intent.ActionBootCompleted })]
    public class BootReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Lets the system deliver boot broadcasts to this receiver from now on.
        /// </summary>
        public static void Enable(Context context)
        {
            var component = new ComponentName(context, Java.Lang.Class.FromType(typeof(BootReceiver)));
            context.PackageManager.SetComponentEnabledSetting(component, ComponentEnabledState.Enabled, ComponentEnableOption.DontKillApp);
        }

        public override void OnReceive(Context context, Intent intent)
        {
            if (intent?.Action != Intent.ActionBootCompleted)
                return;

            Log.Information("BootReceiver: boot completed");
            AlarmReceiver.SetupAlarm(context);
            MainServices.StartNativeBackgroundService(context);
            MainServices.StartNativeForegroundService(context);
        }
    }
}
