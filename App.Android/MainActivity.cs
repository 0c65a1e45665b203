using Android.App;
using Android.Content.PM;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// The launcher activity: FormsActivity runs the splash checks, then loads FormsApp.
    /// </summary>
    [Activity(Label = "ALVITIA", MainLauncher = true, Exported = true, LaunchMode = LaunchMode.SingleTask,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
    public class MainActivity : FormsActivity
    {
    }
}
