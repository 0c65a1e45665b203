// Stand-in for Mono.Android's Android.Content (Context, Intent, receivers, preferences),
// Android.Content.Res (resources, configuration) and Android.Content.PM (permissions, package facts).
// Plain objects: there is no Android system behind them. The system services the stand-in has are
// handed out one of each per process (others are absent: null); a service started or a broadcast sent
// to a class of this process is created and given the intent on the main looper, as Android does; an
// implicit broadcast or a started activity reaches nobody, and preferences live in memory.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string ActivityService = "activity";
        public const string BluetoothService = "bluetooth";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string JobSchedulerService = "jobscheduler";
        public const string LocationService = "location";
        public const string NfcService = "nfc";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string TelephonyService = "phone";
        public const string VibratorService = "vibrator";
        public const string WifiService = "wifi";
        public const string WindowService = "window";
        public const string CameraService = "camera";
        public const string BatteryService = "batterymanager";
        public const string PrintService = "print";

        private static readonly Dictionary<string, Dictionary<string, object>> _preferences = new Dictionary<string, Dictionary<string, object>>();

        public virtual Res.Resources Resources => Res.Resources.System;
        public virtual Context ApplicationContext => this;
        public virtual string PackageName => "app.android";
        public virtual PM.PackageManager PackageManager { get; } = new PM.PackageManager();
        public virtual PM.ApplicationInfo ApplicationInfo { get; } = new PM.ApplicationInfo();
        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
        public virtual Res.AssetManager Assets { get; } = new Res.AssetManager();
        public virtual Java.IO.File FilesDir => new Java.IO.File(System.IO.Path.Combine(System.IO.Path.GetTempPath(), PackageName, "files"));
        public virtual Java.IO.File CacheDir => new Java.IO.File(System.IO.Path.Combine(System.IO.Path.GetTempPath(), PackageName, "cache"));
        public virtual Res.Resources.Theme Theme => new Res.Resources.Theme();

        /// <summary>
        /// The host's system services, one of each per process: alarms, jobs and notifications kept in
        /// memory, the window manager with the phone-sized display, a camera manager that lists no
        /// camera and a Bluetooth manager without an adapter (a device without Bluetooth).
        /// </summary>
        private static readonly Dictionary<string, Java.Lang.Object> _system_services = new Dictionary<string, Java.Lang.Object>
        {
            [AlarmService] = new Android.App.AlarmManager(),
            [JobSchedulerService] = new Android.App.Job.JobScheduler(),
            [NotificationService] = new Android.App.NotificationManager(),
            [WindowService] = new Android.Views.WindowManagerImpl(),
            [CameraService] = new Android.Hardware.Camera2.CameraManager(),
            [BluetoothService] = new Android.Bluetooth.BluetoothManager(),
        };

        public virtual Java.Lang.Object GetSystemService(string name) => _system_services.TryGetValue(name, out var service) ? service : null;

        public virtual Java.IO.File[] GetExternalFilesDirs(string type) => new[] { new Java.IO.File(System.IO.Path.Combine(System.IO.Path.GetTempPath(), PackageName, "external")) };
        public virtual Java.IO.File GetExternalFilesDir(string type) => GetExternalFilesDirs(type)[0];
        public virtual string GetString(int res_id) => res_id.ToString();
        public virtual void StartActivity(Intent intent) { }
        public virtual void StartActivity(Type type) { }
        public virtual ComponentName StartService(Intent intent)
        {
            if (intent.Component?.Type == null)
                return null;
            _postToMainLooper(() =>
            {
                var service = (Android.App.Service)Activator.CreateInstance(intent.Component.Type);
                service.OnCreate();
                service.OnStartCommand(intent, 0, 1);
            });
            return intent.Component;
        }

        public virtual ComponentName StartForegroundService(Intent intent) => StartService(intent);
        public virtual bool StopService(Intent intent) => true;

        public virtual void SendBroadcast(Intent intent)
        {
            if (intent.Component?.Type != null)
                _postToMainLooper(() => ((BroadcastReceiver)Activator.CreateInstance(intent.Component.Type)).OnReceive(Android.App.Application.Context ?? this, intent));
        }

        private static void _postToMainLooper(Action action) => new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action);
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => null;
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) { }
        public virtual Context CreateConfigurationContext(Res.Configuration configuration) => this;
        public virtual int CheckSelfPermission(string permission) => (int)PM.Permission.Granted;

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (_preferences)
            {
                if (!_preferences.TryGetValue(name, out var values))
                    _preferences[name] = values = new Dictionary<string, object>();
                return new SharedPreferences(values);
            }
        }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper()
        {
        }

        public ContextWrapper(Context base_context) => BaseContext = base_context;

        public Context BaseContext { get; private set; }

        protected virtual void AttachBaseContext(Context base_context) => BaseContext = base_context;
    }

    public enum FileCreationMode { Private = 0, Append = 32768 }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
        ClearTask = 0x00008000,
        ReorderToFront = 0x00020000,
        ResetTaskIfNeeded = 0x00200000,
        GrantReadUriPermission = 1,
        GrantWriteUriPermission = 2,
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Java.Lang.Class cls)
        {
            PackageName = context?.PackageName;
            ClassName = cls?.Name;
            Type = cls?.Type;
        }

        public ComponentName(Context context, string class_name) : this(context?.PackageName, class_name)
        {
        }

        public ComponentName(string package_name, string class_name)
        {
            PackageName = package_name;
            ClassName = class_name;
        }

        public string PackageName { get; }
        public string ClassName { get; }
        /// <summary>The class of this process that the host creates for the component (none for another app's).</summary>
        internal Type Type { get; }

        public string FlattenToShortString() => PackageName + "/" + (ClassName != null && PackageName != null && ClassName.StartsWith(PackageName + ".") ? ClassName.Substring(PackageName.Length) : ClassName);
    }

    public class Intent : Java.Lang.Object, Android.OS.IParcelable
    {
        public int DescribeContents() => 0;
        public void WriteToParcel(Android.OS.Parcel dest, Android.OS.ParcelableWriteFlags flags) => dest.WriteString(Action);

        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string ExtraShortcutIntent = "android.intent.extra.shortcut.INTENT";
        public const string ExtraShortcutName = "android.intent.extra.shortcut.NAME";
        public const string ExtraShortcutIconResource = "android.intent.extra.shortcut.ICON_RESOURCE";

        public class ShortcutIconResource : Java.Lang.Object, Android.OS.IParcelable
        {
            public string PackageName { get; set; }
            public string ResourceName { get; set; }

            public static ShortcutIconResource FromContext(Context context, int resource_id)
                => new ShortcutIconResource { PackageName = context.PackageName, ResourceName = resource_id.ToString() };

            public int DescribeContents() => 0;
            public void WriteToParcel(Android.OS.Parcel dest, Android.OS.ParcelableWriteFlags flags) { dest.WriteString(PackageName); dest.WriteString(ResourceName); }
        }
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";

        private readonly Android.OS.Bundle _extras = new Android.OS.Bundle();
        private readonly List<string> _categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action) => Action = action;

        public Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Type = other.Type;
            Component = other.Component;
            Flags = other.Flags;
            Package = other.Package;
            _extras.PutAll(other._extras);
            _categories.AddRange(other._categories);
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context context, Type type) : this(context, Java.Lang.Class.FromType(type))
        {
        }

        public Intent(Context context, Java.Lang.Class cls) => Component = new ComponentName(context, cls);

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ComponentName Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public Android.OS.Bundle Extras => _extras;
        public ICollection<string> Categories => _categories;

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri uri) { Data = uri; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri uri, string type) { Data = uri; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { _categories.Add(category); return this; }
        public Intent SetPackage(string package_name) { Package = package_name; return this; }
        public Intent SetComponent(ComponentName component) { Component = component; return this; }
        public Intent SetClassName(string package_name, string class_name) { Component = new ComponentName(package_name, class_name); return this; }
        public string Package { get; set; }

        public Intent PutExtra(string name, string value) { _extras.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { _extras.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { _extras.PutLong(name, value); return this; }
        public Intent PutExtra(string name, bool value) { _extras.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { _extras.Put(name, value); return this; }
        public Intent PutExtra(string name, Android.OS.IParcelable value) { _extras.Put(name, value); return this; }
        public Intent PutExtras(Android.OS.Bundle extras) { _extras.PutAll(extras); return this; }

        public bool HasExtra(string name) => _extras.ContainsKey(name);
        public string GetStringExtra(string name) => _extras.GetString(name);
        public int GetIntExtra(string name, int default_value) => _extras.GetInt(name, default_value);
        public long GetLongExtra(string name, long default_value) => _extras.GetLong(name, default_value);
        public bool GetBooleanExtra(string name, bool default_value) => _extras.GetBoolean(name, default_value);
        public T GetParcelableExtra<T>(string name) where T : class => _extras.Get(name) as T;
        public Java.Lang.Object GetParcelableExtra(string name) => _extras.Get(name) as Java.Lang.Object;

        public static Intent CreateChooser(Intent target, string title) => target;
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action) => AddAction(action);

        public int Priority { get; set; }

        public void AddAction(string action) => _actions.Add(action);

        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
        public string Label { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataMimeType { get; set; }
        public int Priority { get; set; }
    }

    public class ContentValues : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Put(string key, string value) => _values[key] = value;
        public void Put(string key, int value) => _values[key] = value;
        public void Put(string key, long value) => _values[key] = value;
        public void Put(string key, bool value) => _values[key] = value;

        public string GetAsString(string key) => _values.TryGetValue(key, out var v) ? v?.ToString() : null;
    }

    public class ContentResolver : Java.Lang.Object
    {
        public virtual Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values) => null;
        public virtual System.IO.Stream OpenInputStream(Android.Net.Uri uri) => System.IO.File.OpenRead(uri.Path);
        public virtual System.IO.Stream OpenOutputStream(Android.Net.Uri uri) => System.IO.File.OpenWrite(uri.Path);
        public virtual Android.OS.Bundle Call(Android.Net.Uri uri, string method, string arg, Android.OS.Bundle extras) => null;
        public virtual Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selection_args, string sort_order) => null;
    }

    /// <summary>Runs content-provider calls off the caller's thread; their results come back to the On...Complete methods.</summary>
    public abstract class AsyncQueryHandler : Android.OS.Handler
    {
        private readonly ContentResolver _resolver;

        protected AsyncQueryHandler(ContentResolver resolver) => _resolver = resolver;

        public void StartInsert(int token, Java.Lang.Object cookie, Android.Net.Uri uri, ContentValues initial_values)
            => Post(() => OnInsertComplete(token, cookie, _resolver.Insert(uri, initial_values)));

        protected virtual void OnInsertComplete(int token, Java.Lang.Object cookie, Android.Net.Uri uri) { }
    }

    public interface IDialogInterface
    {
        void Dismiss();
        void Cancel();
    }

    public interface IDialogInterfaceOnShowListener
    {
        void OnShow(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnClickListener
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    /// <summary>The which-value of a dialog's button (an item's is its position).</summary>
    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string default_value);
        int GetInt(string key, int default_value);
        long GetLong(string key, long default_value);
        bool GetBoolean(string key, bool default_value);
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
        void Apply();
    }

    internal sealed class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        private readonly Dictionary<string, object> _values;

        public SharedPreferences(Dictionary<string, object> values) => _values = values;

        private T _get<T>(string key, T default_value)
        {
            lock (_values)
                return _values.TryGetValue(key, out var v) && v is T t ? t : default_value;
        }

        private ISharedPreferencesEditor _put(string key, object value)
        {
            lock (_values)
                _values[key] = value;
            return this;
        }

        public string GetString(string key, string default_value) => _get(key, default_value);
        public int GetInt(string key, int default_value) => _get(key, default_value);
        public long GetLong(string key, long default_value) => _get(key, default_value);
        public bool GetBoolean(string key, bool default_value) => _get(key, default_value);
        public bool Contains(string key) { lock (_values) return _values.ContainsKey(key); }
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutString(string key, string value) => _put(key, value);
        public ISharedPreferencesEditor PutInt(string key, int value) => _put(key, value);
        public ISharedPreferencesEditor PutLong(string key, long value) => _put(key, value);
        public ISharedPreferencesEditor PutBoolean(string key, bool value) => _put(key, value);
        public ISharedPreferencesEditor Remove(string key) { lock (_values) _values.Remove(key); return this; }
        public bool Commit() => true;
        public void Apply() { }
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
    }
}

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }
    public enum KeyboardType { Undefined = 0, Nokeys = 1, Qwerty = 2, Twelvekey = 3 }
    public enum KeyboardHidden { Undefined = 0, No = 1, Yes = 2 }
    public enum HardKeyboardHidden { Undefined = 0, No = 1, Yes = 2 }

    public class Configuration : Java.Lang.Object
    {
        public Configuration()
        {
        }

        public Configuration(Configuration other)
        {
            Orientation = other.Orientation;
            Keyboard = other.Keyboard;
            KeyboardHidden = other.KeyboardHidden;
            HardKeyboardHidden = other.HardKeyboardHidden;
            FontScale = other.FontScale;
            ScreenWidthDp = other.ScreenWidthDp;
            ScreenHeightDp = other.ScreenHeightDp;
            SmallestScreenWidthDp = other.SmallestScreenWidthDp;
        }

        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public KeyboardType Keyboard { get; set; } = KeyboardType.Nokeys;
        public KeyboardHidden KeyboardHidden { get; set; } = KeyboardHidden.Yes;
        public HardKeyboardHidden HardKeyboardHidden { get; set; } = HardKeyboardHidden.Yes;
        public float FontScale { get; set; } = 1.0f;
        public int ScreenWidthDp { get; set; } = 392;
        public int ScreenHeightDp { get; set; } = 785;
        public int SmallestScreenWidthDp { get; set; } = 392;
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
    }

    public class Resources : Java.Lang.Object
    {
        /// <summary>A phone-sized display: 1080 x 2160 px at density 2.75.</summary>
        public static Resources System { get; } = new Resources();

        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public int GetIdentifier(string name, string def_type, string def_package) => 0;
        /// <summary>There are no named resources here: an id is not found.</summary>
        public string GetResourceName(int id) => throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));
        public int GetColor(int id, Theme theme) => GetColor(id);
        public string GetString(int id) => id.ToString();
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent);
        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);
        public int GetColor(int id) => 0;
        public float GetDimension(int id) => 0;
        public int GetDimensionPixelSize(int id) => 0;

        public sealed class Theme : Java.Lang.Object
        {
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    public class AssetManager : Java.Lang.Object
    {
        public System.IO.Stream Open(string file_name) => global::System.IO.File.OpenRead(file_name);
        public string[] List(string path) => global::System.Array.Empty<string>();
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum PackageInfoFlags { MatchDefaultOnly = 65536, Activities = 1, Receivers = 2, Services = 4, MetaData = 128, Signatures = 64 }

    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5,
        SensorLandscape = 6, SensorPortrait = 7, ReverseLandscape = 8, ReversePortrait = 9, FullSensor = 10, Locked = 14,
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 16, KeyboardHidden = 32, Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024,
        SmallestScreenSize = 2048, Locale = 4, FontScale = 0x40000000,
    }

    [Flags]
    public enum ForegroundService { TypeDataSync = 1, TypeMediaPlayback = 2, TypePhoneCall = 4, TypeLocation = 8 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public enum ComponentEnabledState { Default = 0, Enabled = 1, Disabled = 2 }

    [Flags]
    public enum ComponentEnableOption { DontKillApp = 1 }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; } = new ActivityInfo();
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public ApplicationInfo ApplicationInfo { get; set; } = new ApplicationInfo();
        public string PackageName { get; set; }
        public string Name { get; set; }
    }

    public class ProviderInfo : Java.Lang.Object
    {
        public string Authority { get; set; }
        public string PackageName { get; set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; } = "app.android";
        public string DataDir { get; set; }
        public string SourceDir { get; set; }
        public int TargetSdkVersion { get; set; } = 29;
        public ApplicationInfoFlags Flags { get; set; }
    }

    [Flags]
    public enum ApplicationInfoFlags { Debuggable = 2, System = 1 }

    public class Signature : Java.Lang.Object
    {
        private readonly byte[] _bytes;

        public Signature(byte[] bytes) => _bytes = bytes;

        public byte[] ToByteArray() => (byte[])_bytes.Clone();
        public string ToCharsString() => BitConverter.ToString(_bytes).Replace("-", "").ToLowerInvariant();
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; } = "app.android";
        public string VersionName { get; set; } = "1.0";
        public int VersionCode { get; set; } = 1;
        public long LongVersionCode { get; set; } = 1;
        public long FirstInstallTime { get; set; }
        public long LastUpdateTime { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; } = new ApplicationInfo();
        /// <summary>The app's signing certificates: the stand-in's apps are unsigned.</summary>
        public IList<Signature> Signatures { get; set; } = new List<Signature>();
    }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";
        public const string FeatureNfc = "android.hardware.nfc";
        public const string FeatureTelephony = "android.hardware.telephony";

        private readonly Dictionary<string, ComponentEnabledState> _component_states = new Dictionary<string, ComponentEnabledState>();

        public virtual PackageInfo GetPackageInfo(string package_name, PackageInfoFlags flags) => new PackageInfo { PackageName = package_name };
        public virtual bool HasSystemFeature(string name) => false;
        public virtual Intent GetLaunchIntentForPackage(string package_name) => null;
        /// <summary>The receivers installed for an intent: no other apps are installed here.</summary>
        public virtual IList<ResolveInfo> QueryBroadcastReceivers(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();
        public virtual IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();
        public virtual ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) => null;
        public virtual ProviderInfo ResolveContentProvider(string name, PackageInfoFlags flags) => null;
        public virtual string GetInstallerPackageName(string package_name) => null;

        public virtual void SetComponentEnabledSetting(ComponentName component, ComponentEnabledState state, ComponentEnableOption options)
        {
            lock (_component_states)
                _component_states[component.ClassName ?? ""] = state;
        }

        public virtual ComponentEnabledState GetComponentEnabledSetting(ComponentName component)
        {
            lock (_component_states)
                return _component_states.TryGetValue(component.ClassName ?? "", out var state) ? state : ComponentEnabledState.Default;
        }
    }
}
