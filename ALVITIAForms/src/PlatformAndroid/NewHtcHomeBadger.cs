/*
 * Sets an app icon badge by sending two broadcasts through BroadcastHelper. SET_NOTIFICATION names
 * the full component, while UPDATE_SHORTCUT names only the package. Each is tried on its own, and
 * ExecuteBadge fails only when both fail.
 */
using System.Collections.Immutable;
using Android.Content;


namespace ALVITIA.PlatformAndroid
{
    public class NewHtcHomeBadger : IBadger
    {
        public static readonly string INTENT_UPDATE_SHORTCUT = "com.htc.launcher.action.UPDATE_SHORTCUT";
        public static readonly string INTENT_SET_NOTIFICATION = "com.htc.launcher.action.SET_NOTIFICATION";
        public static readonly string PACKAGENAME = "packagename";
        public static readonly string COUNT = "count";
        public static readonly string EXTRA_COMPONENT = "com.htc.launcher.extra.COMPONENT";
        public static readonly string EXTRA_COUNT = "com.htc.launcher.extra.COUNT";

        public void ExecuteBadge(Context context, ComponentName component_name, int badge_count)
        {
            Intent intent1 = new Intent(INTENT_SET_NOTIFICATION);
            // FlattenToShortString shortens a class that sits inside its package, e.g.
            // "com.example/.MainActivity".
            intent1.PutExtra(EXTRA_COMPONENT, component_name.FlattenToShortString());
            intent1.PutExtra(EXTRA_COUNT, badge_count);

            Intent intent2 = new Intent(INTENT_UPDATE_SHORTCUT);
            intent2.PutExtra(PACKAGENAME, component_name.PackageName);
            intent2.PutExtra(COUNT, badge_count);

            bool isSuccess1;
            bool isSuccess2;
            // Each send is wrapped separately so a ShortcutBadgeException from the first still
            // lets the second run. Other exception types pass straight out.
            try
            {
                BroadcastHelper.SendIntentExplicitly(context, intent1);
                isSuccess1 = true;
            }
            catch (ShortcutBadgeException)
            {
                isSuccess1 = false;
            }

            try
            {
                BroadcastHelper.SendIntentExplicitly(context, intent2);
                isSuccess2 = true;
            }
            catch (ShortcutBadgeException)
            {
                isSuccess2 = false;
            }

            // Raised only when both sends threw, and the message names the second intent only.
            if (!isSuccess1 && !isSuccess2)
            {
                throw new ShortcutBadgeException("unable to resolve intent: " + intent2.ToString());
            }
        }

        public ImmutableArray<string> GetSupportLaunchers()
        {
            return ImmutableArray.Create("com.htc.launcher");
        }
    }
}
