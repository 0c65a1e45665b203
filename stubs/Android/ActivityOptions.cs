// Stand-in for Android.App.ActivityOptions (Mono.Android): how an activity is started (animations,
// launch bounds). AndroidSystemSettingsHelper imports it; nothing here starts an activity.
namespace Android.App
{
    public class ActivityOptions
    {
    }
}
