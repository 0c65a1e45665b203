using System;
using System.IO;
using System.Net.Sockets;

#if __IOS__

using System.Text.RegularExpressions;
using ALVITIA.Core;
using ALVITIA.Standard;
using Foundation;
using Security;
using Xamarin.Essentials;


#elif __ANDROID__

using System.Text.RegularExpressions;
using ALVITIA.Standard;
using Android.Net;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Android.Content.PM;



#elif NETCOREAPP3_1

using System.Text.RegularExpressions;
using ALVITIA.Standard;



#elif WINDOWS_UWP

using ALVITIA.Standard;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Windows.Graphics.Display;
using Microsoft.Win32;
using Windows.UI.Popups;
using Windows.Storage.Pickers;
using Windows.ApplicationModel;


#endif

using ALVITIA.Exceptions;

namespace ALVITIA.DeviceInformation
{
#if __ANDROID__

    public class AppleDeviceService : BaseDeviceService
    {
        int _cache_NativeHeapHardLimitInMB;
        int _cache_NativeHeapSoftLimitInMB;

        public override int NativeHeapHardLimitInMB
        {
            get
            {
                if (_cache_NativeHeapHardLimitInMB != default)
                {
                    return _cache_NativeHeapHardLimitInMB;
                }
                int result = (int)(Java.Lang.Runtime.GetRuntime().MaxMemory() / 1024 / 1024);
                _cache_NativeHeapHardLimitInMB = result;
                return result;
            }
        }

        public override int NativeHeapSoftLimitInMB
        {
            get
            {
                if (_cache_NativeHeapSoftLimitInMB != default)
                {
                    return _cache_NativeHeapSoftLimitInMB;
                }
                int result = (Platform.Android.CurrentActivity.GetSystemService(Context.ActivityService) as ActivityManager).MemoryClass;
                _cache_NativeHeapSoftLimitInMB = result;
                return result;
            }
        }

        public override int NativeHeapCurrentTotalSizeInMB
        {
            get
            {
                return (int)(Java.Lang.Runtime.GetRuntime().TotalMemory() / 1024 / 1024);
            }
        }

        public override int NativeHeapCurrentFreeSizeInMB
        {
            get
            {
                return (int)(Java.Lang.Runtime.GetRuntime().FreeMemory() / 1024 / 1024);
            }
        }

        public override int MonoHeapCurrentTotalSizeInMB
        {
            get
            {
                return (int)(System.GC.GetTotalMemory(false) / 1024 / 1024);
            }
        }

        public override void RunGarbageCollector(GarbageCollectorGeneration generation)
        {
            if (generation == GarbageCollectorGeneration.Gen0)
            {
                System.GC.Collect(0);
            }
            else
            {
                System.GC.Collect(System.GC.MaxGeneration, System.GCCollectionMode.Forced);
                Java.Lang.JavaSystem.Gc();

            }
        }


        public override int ScreenHeight
        {
            get
            {
                var dm = Android.Content.Res.Resources.System.DisplayMetrics;
                return (int)(dm.HeightPixels / dm.Density);
            }
        }

        public override int ScreenWidth
        {
            get
            {
                var dm = Android.Content.Res.Resources.System.DisplayMetrics;
                return (int)(dm.WidthPixels / dm.Density);
            }
        }

        public override void PhoneCall(string number)
        {
            if (Regex.IsMatch(number, "^(\\(?\\+?[0-9]*\\)?)?[0-9_\\- \\(\\)]*$"))
            {
                var uri = Android.Net.Uri.Parse("tel:" + number);
                var dialIntent = new Intent(Intent.ActionView, uri);
                Platform.Android.CurrentActivity.StartActivity(dialIntent);
            }
            else
            {
                new AndroidX.AppCompat.App.AlertDialog.Builder(Platform.Android.CurrentActivity).SetPositiveButton("OK", (sender, args) => { })
                    .SetMessage("#the phone number {0} is not valid".Translate().Replace("{0}", number)).SetTitle("Error").Show();
            }
        }

        public override void OpenEmail(string email)
        {
            if (Regex.IsMatch(email, "^(.*?)[@](.*?)$"))
            {
                var uri = Android.Net.Uri.Parse("mailto:" + email);
                var dialIntent = new Intent(Intent.ActionView, uri);
                Platform.Android.CurrentActivity.StartActivity(dialIntent);
            }
            else
            {
                new AndroidX.AppCompat.App.AlertDialog.Builder(Platform.Android.CurrentActivity).SetPositiveButton("OK", (sender, args) => { })
                    .SetMessage("#the email address {0} is not valid".Translate().Replace("{0}", email)).SetTitle("Error").Show();
            }
        }

        public override void OpenFile(string filepath, string mime)
        {

            if (File.Exists(filepath))
            {
                var Application = Platform.Android.CurrentActivity;
                string androidPath = Path.Combine(Application.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).AbsolutePath, Path.GetFileName(filepath));
                try
                {
                    if (!_wrapper.Get<IStorageFileService>().TryCopy(filepath, androidPath))
                    {
                        Log.Fatal("File copy failed: android device service open file: " + filepath + " => " + androidPath);
                    }
                }
                catch(Exception ex)
                {
                    Log.Warning(ex);
                }
                
                var intent = new Intent(Intent.ActionView);
                var uri = AndroidX.Core.Content.FileProvider.GetUriForFile(Application,
                    Android.App.Application.Context.PackageName + ".fileprovider", new Java.IO.File(androidPath));
                foreach (var resolveInfo in Application.PackageManager.QueryIntentActivities(intent,
                    PackageInfoFlags.MatchDefaultOnly))
                {
                    var packageName = resolveInfo.ActivityInfo.PackageName;
                    Application.GrantUriPermission(packageName, uri, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                }
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                intent.AddFlags(ActivityFlags.GrantWriteUriPermission);
                intent.AddFlags(ActivityFlags.NoHistory);

                intent.SetDataAndType(uri, mime);
                var chooser = Intent.CreateChooser(intent, "#dialog title open file".Translate());
                try
                {
                    Application.StartActivity(chooser);
                }
                catch (ActivityNotFoundException)
                {
                }
            }
        }
    }

#endif
}
