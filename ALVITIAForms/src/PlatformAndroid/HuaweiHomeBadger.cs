/*
 * Sets an app icon badge on the launcher listed in GetSupportLaunchers. It calls the change_badge
 * method of that launcher's settings content provider, with a bundle holding the package, class
 * and count.
 */
using System.Collections.Immutable;
using Android.Content;
using Android.Net;
using Android.OS;
using Uri = Android.Net.Uri;

namespace ALVITIA.PlatformAndroid
{
    public class HuaweiHomeBadger : IBadger
    {
        public void ExecuteBadge(Context context, ComponentName component_name, int badge_count)
        {
            Bundle bundle = new Bundle();
            // The package comes from the calling context, not from component_name; only the class
            // name is taken from the component.
            bundle.PutString("package", context.PackageName);
            bundle.PutString("class", component_name.ClassName);
            bundle.PutInt("badgenumber", badge_count);

            context.ContentResolver.Call(Uri.Parse("content://com.huawei.android.launcher.settings/badge/"), "change_badge", null, bundle);
        }

        public ImmutableArray<string> GetSupportLaunchers()
        {
            return ImmutableArray.Create("com.huawei.android.launcher");
        }
    }
}
