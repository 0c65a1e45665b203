/*
 * Sets an app icon badge by inserting a row into a content provider, holding a tag of
 * "package/class" and the count. For example, the tag "com.example/com.example.MainActivity" goes
 * with count 3. Insert runs synchronously on the calling thread.
 */
using System.Collections.Immutable;
using Android.Content;
using Android.Net;
using Uri = Android.Net.Uri;


namespace ALVITIA.PlatformAndroid
{
    public class NovaHomeBadger : IBadger
    {

        private static readonly string CONTENT_URI = "content://com.teslacoilsw.notifier/unread_count";
        private static readonly string COUNT = "count";
        private static readonly string TAG = "tag";

        public void ExecuteBadge(Context context, ComponentName component_name, int badge_count)
        {
            ContentValues contentValues = new ContentValues();
            contentValues.Put(TAG, component_name.PackageName + "/" + component_name.ClassName);
            contentValues.Put(COUNT, badge_count);

            context.ContentResolver.Insert(Uri.Parse(CONTENT_URI), contentValues);
        }

        public ImmutableArray<string> GetSupportLaunchers()
        {
            return ImmutableArray.Create("com.teslacoilsw.launcher");
        }
    }
}
