using Android.Content;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// Sends a badge broadcast to each installed receiver of its action by package (explicitly), as
    /// later Android versions no longer deliver implicit broadcasts to manifest receivers.
    /// </summary>
    public static class BroadcastHelper
    {
        /// <summary>
        /// Throws ShortcutBadgeException when no receiver takes the intent's action.
        /// </summary>
        public static void SendIntentExplicitly(Context context, Intent intent)
        {
            var receivers = context.PackageManager.QueryBroadcastReceivers(intent, 0);
            if (receivers == null || receivers.Count == 0)
                throw new ShortcutBadgeException("unable to resolve intent: " + intent.Action);

            foreach (var receiver in receivers)
            {
                var explicit_intent = new Intent(intent);
                explicit_intent.SetPackage(receiver.ActivityInfo.PackageName);
                context.SendBroadcast(explicit_intent);
            }
        }

        /// <summary>
        /// The intent with the default badge action, sent explicitly.
        /// </summary>
        public static void SendDefaultIntentExplicitly(Context context, Intent intent)
        {
            intent.SetAction(IntentConstants.DEFAULT_INTENT_ACTION);
            SendIntentExplicitly(context, intent);
        }
    }
}
