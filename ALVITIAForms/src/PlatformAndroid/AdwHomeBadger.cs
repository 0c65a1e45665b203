/*
 * Tells launchers that read the ADW counter broadcast to show a badge count on an app icon. It
 * packs the component's package name, class name and the count into one intent, then hands it to
 * BroadcastHelper.
 */
using System.Collections.Immutable;
using Android.Content;

namespace ALVITIA.PlatformAndroid
{
    public class AdwHomeBadger : IBadger
    {
        public static readonly string INTENT_UPDATE_COUNTER = "org.adw.launcher.counter.SEND";
        public static readonly string PACKAGENAME = "PNAME";
        public static readonly string CLASSNAME = "CNAME";
        public static readonly string COUNT = "COUNT";

        public void ExecuteBadge(Context context, ComponentName component_name, int badge_count)
        {
            Intent intent = new Intent(INTENT_UPDATE_COUNTER);
            intent.PutExtra(PACKAGENAME, component_name.PackageName);
            intent.PutExtra(CLASSNAME, component_name.ClassName);
            intent.PutExtra(COUNT, badge_count);

            // Delivery is left to BroadcastHelper; this class only builds the action and the three
            // extras the receiver reads.
            BroadcastHelper.SendIntentExplicitly(context, intent);
        }

        public ImmutableArray<string> GetSupportLaunchers()
        {
            return ImmutableArray.Create("org.adw.launcher", "org.adwfreak.launcher");
        }
    }
}
