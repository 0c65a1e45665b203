using System.Collections.Immutable;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Uri = Android.Net.Uri;
             
namespace ALVITIA.PlatformAndroid
{
    public class AsusHomeBadger : IBadger
    {
        /// <summary>
        /// Static field initialisers run before instance ones, so PROVIDER_CONTENT_URI is already
        /// set when each instance parses it here.
        /// </summary>
        private readonly Uri BADGE_CONTENT_URI = Uri.Parse(PROVIDER_CONTENT_URI);
        /// <summary>
        /// Created lazily, and only on the main thread, then reused for every later insert from
        /// that thread.
        /// </summary>
        private AsyncQueryHandler mQueryHandler;

        private static readonly string INTENT_ACTION = IntentConstants.DEFAULT_INTENT_ACTION;
        private static readonly string INTENT_EXTRA_BADGE_COUNT = "badge_count";
        private static readonly string INTENT_EXTRA_PACKAGENAME = "badge_count_package_name";
        private static readonly string INTENT_EXTRA_ACTIVITY_NAME = "badge_count_class_name";

        private static readonly string PROVIDER_CONTENT_URI = "content://com.android.badge/";
        private static readonly string PROVIDER_COLUMNS_BADGE_COUNT = "badge_count";
        private static readonly string PROVIDER_COLUMNS_PACKAGE_NAME = "package_name";
        private static readonly string PROVIDER_COLUMNS_ACTIVITY_NAME = "activity_name";

        private static readonly string ASUS_LAUNCHER_PROVIDER_NAME = "com.android.badge";

        private static readonly string SONY_INTENT_ACTION = "com.sonyericsson.home.action.UPDATE_BADGE";
        private static readonly string SONY_INTENT_EXTRA_PACKAGE_NAME =
            "com.sonyericsson.home.intent.extra.badge.PACKAGE_NAME";
        private static readonly string SONY_INTENT_EXTRA_ACTIVITY_NAME =
            "com.sonyericsson.home.intent.extra.badge.ACTIVITY_NAME";
        private static readonly string SONY_INTENT_EXTRA_MESSAGE = "com.sonyericsson.home.intent.extra.badge.MESSAGE";
        private static readonly string SONY_INTENT_EXTRA_SHOW_MESSAGE =
            "com.sonyericsson.home.intent.extra.badge.SHOW_MESSAGE";

        public void ExecuteBadge(Context context, ComponentName component_name, int badge_count)
        {
            // Level 11 and above take the broadcast path and return at once, so the extras below
            // are only built on older versions.
            if ((int) Build.VERSION.SdkInt >= 11)
            {
                _executeBadgeByBroadcast(context, component_name, badge_count);
                return;
            }
            Intent intent = new Intent(INTENT_ACTION);
            intent.PutExtra(INTENT_EXTRA_BADGE_COUNT, badge_count);
            intent.PutExtra(INTENT_EXTRA_PACKAGENAME, component_name.PackageName);
            intent.PutExtra(INTENT_EXTRA_ACTIVITY_NAME, component_name.ClassName);
            // A second count is always sent as zero alongside the badge count.
            intent.PutExtra("badge_vip_count", 0);
            BroadcastHelper.SendDefaultIntentExplicitly(context, intent);
        }

        private void _executeBadgeByBroadcast(Context context, ComponentName component_name, int badge_count)
        {
            Intent intent = new Intent(SONY_INTENT_ACTION);
            intent.PutExtra(SONY_INTENT_EXTRA_PACKAGE_NAME, component_name.PackageName);
            intent.PutExtra(SONY_INTENT_EXTRA_ACTIVITY_NAME, component_name.ClassName);
            // The count travels as text, e.g. 5 becomes "5". The show flag below is true only for
            // counts above zero, so 0 or -1 send false.
            intent.PutExtra(SONY_INTENT_EXTRA_MESSAGE, badge_count.ToString());
            intent.PutExtra(SONY_INTENT_EXTRA_SHOW_MESSAGE, badge_count > 0);

            // Sent with the context's own SendBroadcast, not through BroadcastHelper as on the
            // older-version path.
            context.SendBroadcast(intent);
        }

        public ImmutableArray<string> GetSupportLaunchers()
        {
            return ImmutableArray.Create("com.asus.launcher");
        }


        private void executeBadgeByContentProvider(Context context, ComponentName component_name, int badge_count)
        {

            // Negative counts write nothing, while zero is still inserted.
            if (badge_count < 0)
            {
                return;
            }

            ContentValues contentValues = _createContentValues(
                badge_count,
                component_name
            );

            // On the main thread the insert goes to the AsyncQueryHandler so the UI thread does
            // not wait on the provider. On any other thread Insert is called directly and blocks
            // that thread until the provider returns.
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                // Built on the application context's resolver, so the handler does not hold on to
                // the context passed in.
                if (mQueryHandler == null)
                    mQueryHandler = new _AsyncQueryHandler(context.ApplicationContext.ContentResolver);
                _insertBadgeAsync(contentValues);
            }
            else
            {
                _insertBadgeAsync(context, contentValues);
            }
        }

        private void _insertBadgeAsync(ContentValues contentValues)
        {
            // Token 0 and a null cookie are passed because _AsyncQueryHandler overrides no
            // completion callback, so the result of the insert is never read.
            mQueryHandler.StartInsert(0, null, BADGE_CONTENT_URI, contentValues);
        }

        private void _insertBadgeAsync(Context context, ContentValues contentValues)
        {
            // This overload runs Insert synchronously on the calling thread and returns after the
            // provider has handled the row.
            context.ApplicationContext.ContentResolver.Insert(BADGE_CONTENT_URI, contentValues);
        }

        private ContentValues _createContentValues(int badge_count, ComponentName component_name)
        {
            ContentValues contentValues = new ContentValues();
            // The three column names must match what the com.android.badge provider stores: the
            // count, the package and the activity class.
            contentValues.Put(PROVIDER_COLUMNS_BADGE_COUNT, badge_count);
            contentValues.Put(PROVIDER_COLUMNS_PACKAGE_NAME, component_name.PackageName);
            contentValues.Put(PROVIDER_COLUMNS_ACTIVITY_NAME, component_name.ClassName);
            return contentValues;
        }

        /// <summary>
        /// Reports whether any provider with authority com.android.badge is installed;
        /// ResolveContentProvider returns null when none matches.
        /// </summary>
        private static bool _asusBadgeContentProviderExists(Context context)
        {
            bool exists = false;
            if (context.PackageManager.ResolveContentProvider(
                    ASUS_LAUNCHER_PROVIDER_NAME,
                    0
                ) != null)
            {
                exists = true;
            }

            return exists;
        }

        /// <summary>
        /// Adds no overrides, so it behaves exactly like the base handler bound to the given
        /// resolver.
        /// </summary>
        internal sealed class _AsyncQueryHandler : AsyncQueryHandler
        {
            public _AsyncQueryHandler(ContentResolver cr) : base(cr)
            {
            }
        }
    }
}
