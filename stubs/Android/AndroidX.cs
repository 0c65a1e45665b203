// Stand-in for AndroidX (AppCompat activity and dialogs, ViewCompat, NotificationCompat,
// ContextCompat/ActivityCompat) and Android.Media: the members the project's Android files call.
using System;
using Android.Content;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
        public virtual AppCompatDelegate Delegate { get; } = new AppCompatDelegate();
        public virtual void SetSupportActionBar(Android.Views.View toolbar) { }
        public AndroidX.Fragment.App.FragmentManager SupportFragmentManager => _fragments ??= new AndroidX.Fragment.App.FragmentManager(this);

        private AndroidX.Fragment.App.FragmentManager _fragments;
    }

    public class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;

        public static bool CompatVectorFromResourcesEnabled { get; set; }
        public static int DefaultNightMode { get; set; } = ModeNightNo;
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        public AlertDialog(Context context) : base(context)
        {
        }

        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context)
            {
            }
        }
    }
}

namespace AndroidX.Fragment.App
{
    public class FragmentManager : Java.Lang.Object
    {
        public FragmentManager(Android.App.Activity activity) => Activity = activity;

        public Android.App.Activity Activity { get; }
    }

    public class Fragment : Java.Lang.Object
    {
        public Android.App.Activity Activity { get; internal set; }
        public string Tag { get; internal set; }
    }

    /// <summary>A fragment shown as a dialog: Show makes its dialog on the manager's activity and shows it.</summary>
    public class DialogFragment : Fragment
    {
        public Android.App.Dialog Dialog { get; private set; }

        public virtual Android.App.Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState) => new Android.App.Dialog(Activity);

        public virtual void Show(FragmentManager manager, string tag)
        {
            Activity = manager.Activity;
            Tag = tag;
            Dialog = OnCreateDialog(null);
            Dialog?.Show();
        }

        public virtual void Dismiss() => Dialog?.Dismiss();
    }
}

namespace AndroidX.Core.View
{
    public static class ViewCompat
    {
        public static void SetElevation(Android.Views.View view, float elevation) => view.Elevation = elevation;
        public static float GetElevation(Android.Views.View view) => view.Elevation;
        public static void SetTranslationZ(Android.Views.View view, float z) => view.TranslationZ = z;
        public static bool IsAttachedToWindow(Android.Views.View view) => view.IsAttachedToWindow;
        public static void SetImportantForAccessibility(Android.Views.View view, int mode) => view.ImportantForAccessibility = (ImportantForAccessibility)mode;
        public static void PostInvalidateOnAnimation(Android.Views.View view) => view.Invalidate();
        public static bool IsInLayout(Android.Views.View view) => false;
        public static Android.Views.Display GetDisplay(Android.Views.View view) => view.IsAttachedToWindow ? new Android.Views.Display() : null;
    }
}

namespace AndroidX.Core.App
{
    public class NotificationCompat
    {
        public const int PriorityDefault = 0;
        public const int PriorityHigh = 1;
        public const int PriorityLow = -1;

        public class Builder : Android.App.Notification.Builder
        {
            public Builder(Context context) : base(context)
            {
            }

            public Builder(Context context, string channel_id) : base(context, channel_id)
            {
            }
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        private readonly Android.App.NotificationManager _manager = new Android.App.NotificationManager();

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public bool AreNotificationsEnabled() => true;
        public void Notify(int id, Android.App.Notification notification) => _manager.Notify(id, notification);
        public void Cancel(int id) => _manager.Cancel(id);
    }

    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int request_code) => activity.RequestPermissions(permissions, request_code);
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale(permission);
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) => (Android.Content.PM.Permission)context.CheckSelfPermission(permission);
        public static Android.Graphics.Color GetColor(Context context, int id) => new Android.Graphics.Color(context.Resources.GetColor(id));
    }

    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.FromFile(file);
    }
}

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(bool handled, MediaError what, int extra)
            {
                Handled = handled;
                What = what;
                Extra = extra;
            }

            public bool Handled { get; set; }
            public MediaError What { get; }
            public int Extra { get; }
        }
    }

    public enum MediaError { Unknown = 1, ServerDied = 100 }

    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        public const int OrientationNormal = 1;
        public const int OrientationRotate90 = 6;
        public const int OrientationRotate180 = 3;
        public const int OrientationRotate270 = 8;

        private readonly System.Collections.Generic.Dictionary<string, string> _attributes = new System.Collections.Generic.Dictionary<string, string>();

        public ExifInterface(string file_name) => FileName = file_name;

        public string FileName { get; }
        public string GetAttribute(string tag) => _attributes.TryGetValue(tag, out var v) ? v : null;
        public int GetAttributeInt(string tag, int default_value) => int.TryParse(GetAttribute(tag), out var v) ? v : default_value;
        public void SetAttribute(string tag, string value) => _attributes[tag] = value;
        public void SaveAttributes() { }
    }

    public class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
    }

    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4 }

    public class AudioManager : Java.Lang.Object
    {
    }
}
