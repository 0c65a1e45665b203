// Stand-in for Mono.Android's Android.App: Application, Activity, Service, dialogs, alarms,
// notifications and jobs. The lifecycle methods are plain virtual methods that a host (a test)
// calls in Android's order; nothing is shown, scheduled or notified outside this process: the host
// fires an alarm with its PendingIntent's Send, a scheduled job runs here once its latency is over;
// an alert dialog shown is kept in AlertDialog.Shown until dismissed, and the host presses its
// buttons or items.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public class Application : ContextWrapper
    {
        /// <summary>The running application's context; set when the host creates the application.</summary>
        public static Context Context { get; private set; }

        private readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
        {
            Context = this;
        }

        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
            Handle = handle;
            Context = this;
        }

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory(TrimMemory level) { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (_callbacks) _callbacks.Add(callback); }
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (_callbacks) _callbacks.Remove(callback); }

        /// <summary>The host's side: tells the registered callbacks what an activity did.</summary>
        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] callbacks;
            lock (_callbacks)
                callbacks = _callbacks.ToArray();
            foreach (var callback in callbacks)
                call(callback);
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public enum TrimMemory { Complete = 80, Moderate = 60, Background = 40, UiHidden = 20, RunningCritical = 15, RunningLow = 10, RunningModerate = 5 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool Debuggable { get; set; }
        public bool AllowBackup { get; set; }
        public bool LargeHeap { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool UsesCleartextTraffic { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public bool NoHistory { get; set; }
        public bool ClearTaskOnLaunch { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public string Permission { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
        public string Process { get; set; }
        public Android.Content.PM.ForegroundService ForegroundServiceType { get; set; }
    }

    public class Activity : ContextThemeWrapper
    {
        private Android.Content.PM.ScreenOrientation _requested_orientation = Android.Content.PM.ScreenOrientation.Unspecified;

        public Activity()
        {
            Window = new Window(this);
        }

        public Intent Intent { get; set; } = new Intent(Intent.ActionMain);
        public Window Window { get; }
        public ComponentName CallingActivity { get; set; }
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public virtual Android.Content.PM.ScreenOrientation RequestedOrientation { get => _requested_orientation; set => _requested_orientation = value; }
        public IWindowManager WindowManager { get; } = new WindowManagerImpl();
        public virtual View CurrentFocus => null;
        public Activity Parent => null;
        public new Application Application => Android.App.Application.Context as Application;
        public virtual FragmentManager FragmentManager { get; } = new FragmentManager();
        public Result ResultCode { get; private set; }

        internal void HostAttach(Context base_context)
        {
            if (BaseContext == null && base_context != null)
                AttachBaseContext(base_context);
        }

        protected internal virtual void OnCreate(Bundle savedInstanceState) => Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected internal virtual void OnStart() => Application?.Dispatch(c => c.OnActivityStarted(this));
        protected internal virtual void OnResume() => Application?.Dispatch(c => c.OnActivityResumed(this));
        protected internal virtual void OnPause() => Application?.Dispatch(c => c.OnActivityPaused(this));
        protected internal virtual void OnStop() => Application?.Dispatch(c => c.OnActivityStopped(this));
        protected internal virtual void OnDestroy() { IsDestroyed = true; Application?.Dispatch(c => c.OnActivityDestroyed(this)); }
        protected virtual void OnRestart() { }
        protected virtual void OnSaveInstanceState(Bundle outState) => Application?.Dispatch(c => c.OnActivitySaveInstanceState(this, outState));
        protected internal virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory(TrimMemory level) { }

        public virtual bool DispatchKeyEvent(KeyEvent e) => e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
        public virtual bool DispatchKeyShortcutEvent(KeyEvent e) => OnKeyShortcut(e.KeyCode, e);
        public virtual bool DispatchTouchEvent(MotionEvent ev) => OnTouchEvent(ev);
        public virtual bool DispatchGenericMotionEvent(MotionEvent ev) => OnGenericMotionEvent(ev);
        public virtual bool OnKeyDown([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnKeyUp([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnKeyShortcut([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnKeyLongPress([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnKeyMultiple([Android.Runtime.GeneratedEnum] Keycode keyCode, int repeatCount, KeyEvent e) => false;
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public virtual bool OnGenericMotionEvent(MotionEvent e) => false;

        public virtual void SetContentView(View view) { }
        public virtual void SetContentView(int layout_res_id) { }
        public T FindViewById<T>(int id) where T : View => null;
        /// <summary>The view with the id in the window; android.R.id.content is the window's content frame.</summary>
        public View FindViewById(int id) => id == global::Android.Resource.Id.Content ? Window.DecorView : Window.FindViewById<View>(id);
        public void RunOnUiThread(Action action) => action();
        public virtual void Finish() => IsFinishing = true;
        public void FinishAffinity() => Finish();
        public void SetResult(Result result_code) => ResultCode = result_code;
        public void SetResult(Result result_code, Intent data) => ResultCode = result_code;
        public virtual void StartActivityForResult(Intent intent, int request_code) { }
        public virtual void StartActivityForResult(Type type, int request_code) { }
        public virtual void RequestPermissions(string[] permissions, int request_code) { }
        public virtual bool ShouldShowRequestPermissionRationale(string permission) => false;
        public virtual bool MoveTaskToBack(bool non_root) => true;
        public virtual void OverridePendingTransition(int enter_anim, int exit_anim) { }
        public virtual bool RequestWindowFeature(WindowFeatures feature_id) => true;
        public bool IsTaskRoot => true;
        public void GrantUriPermission(string to_package, Android.Net.Uri uri, ActivityFlags mode_flags) { }
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public virtual void SetTheme(int res_id) { }
    }

    public class FragmentManager : Java.Lang.Object
    {
    }

    public class Fragment : Java.Lang.Object
    {
    }

    public class DialogFragment : Fragment
    {
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => null;
        public virtual void Show(FragmentManager manager, string tag) => OnCreateDialog(null)?.Show();
    }

    public class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual IBinder OnBind(Intent intent) => null;
        public void StartForeground(int id, Notification notification) { }
        public void StopForeground(bool remove_notification) { }
        public void StopSelf() { }
    }

    public abstract class IntentService : Service
    {
        protected abstract void OnHandleIntent(Intent intent);
    }

    public interface IBinder
    {
    }

    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }

    [Flags]
    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    [Flags]
    public enum PendingIntentFlags { None = 0, OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000, Immutable = 0x04000000 }

    public class PendingIntent : Java.Lang.Object
    {
        private readonly Action _send;

        private PendingIntent(Intent intent, int request_code, Action send)
        {
            Intent = intent;
            RequestCode = request_code;
            _send = send;
        }

        public Intent Intent { get; }
        public int RequestCode { get; }

        public static PendingIntent GetActivity(Context context, int request_code, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, request_code, () => context.StartActivity(intent));
        public static PendingIntent GetBroadcast(Context context, int request_code, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, request_code, () => context.SendBroadcast(intent));
        public static PendingIntent GetService(Context context, int request_code, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, request_code, () => context.StartService(intent));

        /// <summary>Does what the intent was made for: starts the activity or service, or sends the broadcast.</summary>
        public void Send() => _send();

        public void Cancel() { }
    }

    public enum AlarmType { RtcWakeup = 0, Rtc = 1, ElapsedRealtimeWakeup = 2, ElapsedRealtime = 3 }

    /// <summary>Keeps the alarms set, by request code; no alarm fires by itself here: the host sends its operation.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        public const long IntervalFifteenMinutes = 900000;
        public const long IntervalHalfHour = 1800000;
        public const long IntervalHour = 3600000;
        public const long IntervalDay = 86400000;

        public Dictionary<int, (AlarmType type, long trigger_at, long interval, PendingIntent operation)> Alarms { get; } = new Dictionary<int, (AlarmType, long, long, PendingIntent)>();

        public void Set(AlarmType type, long trigger_at_millis, PendingIntent operation) => Alarms[operation.RequestCode] = (type, trigger_at_millis, 0, operation);
        public void SetExact(AlarmType type, long trigger_at_millis, PendingIntent operation) => Set(type, trigger_at_millis, operation);
        public void SetAndAllowWhileIdle(AlarmType type, long trigger_at_millis, PendingIntent operation) => Set(type, trigger_at_millis, operation);
        public void SetExactAndAllowWhileIdle(AlarmType type, long trigger_at_millis, PendingIntent operation) => Set(type, trigger_at_millis, operation);
        public void SetRepeating(AlarmType type, long trigger_at_millis, long interval_millis, PendingIntent operation) => Alarms[operation.RequestCode] = (type, trigger_at_millis, interval_millis, operation);
        public void SetInexactRepeating(AlarmType type, long trigger_at_millis, long interval_millis, PendingIntent operation) => SetRepeating(type, trigger_at_millis, interval_millis, operation);
        public void Cancel(PendingIntent operation) => Alarms.Remove(operation.RequestCode);
    }

    public class ActivityManager : Java.Lang.Object
    {
        public class MemoryInfo : Java.Lang.Object
        {
            public long AvailMem { get; set; }
            public long TotalMem { get; set; }
            public long Threshold { get; set; }
            public bool LowMemory { get; set; }
        }

        public void GetMemoryInfo(MemoryInfo info)
        {
            var gc = GC.GetGCMemoryInfo();
            info.TotalMem = gc.TotalAvailableMemoryBytes;
            info.AvailMem = gc.TotalAvailableMemoryBytes - gc.MemoryLoadBytes;
            info.Threshold = gc.HighMemoryLoadThresholdBytes;
            info.LowMemory = gc.MemoryLoadBytes >= gc.HighMemoryLoadThresholdBytes;
        }

        public int MemoryClass => 256;
        public int LargeMemoryClass => 512;
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context) => Context = context;

        public Context Context { get; }
        public Window Window { get; } = new Window(null);
        public bool IsShowing { get; private set; }

        public event EventHandler ShowEvent;
        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        public virtual void Show() { IsShowing = true; ShowEvent?.Invoke(this, EventArgs.Empty); }
        public virtual void Dismiss() { IsShowing = false; DismissEvent?.Invoke(this, EventArgs.Empty); }
        public virtual void Cancel() { CancelEvent?.Invoke(this, EventArgs.Empty); Dismiss(); }
        public virtual void Hide() => IsShowing = false;
        public void SetCancelable(bool flag) { }
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public virtual void SetTitle(string title) { }
        public void SetOnShowListener(IDialogInterfaceOnShowListener listener) => ShowEvent += (s, e) => listener.OnShow(this);
        public bool RequestWindowFeature(int feature_id) => true;
        public bool RequestWindowFeature(WindowFeatures feature_id) => true;
    }

    /// <summary>
    /// A dialog of a title, a message or a list of items, and up to three buttons: it keeps what its
    /// builder set and counts as shown (in <see cref="Shown"/>) until it is dismissed. A button's
    /// PerformClick or the list's PerformItemClick is the user's tap: it runs the handler with the
    /// which-value Android gives (the button's DialogButtonType, the item's position) and dismisses
    /// the dialog.
    /// </summary>
    public class AlertDialog : Dialog
    {
        /// <summary>The dialogs on the screen, the last one in front: for the host (or a test) to read and answer.</summary>
        public static List<AlertDialog> Shown { get; } = new List<AlertDialog>();

        private readonly Dictionary<int, Android.Widget.Button> _buttons = new Dictionary<int, Android.Widget.Button>();

        public AlertDialog(Context context) : base(context)
        {
        }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string[] Items { get; private set; }

        public override void SetTitle(string title) => Title = title;
        public void SetMessage(string message) => Message = message;

        /// <summary>The list of a dialog made with Builder.SetItems.</summary>
        public Android.Widget.ListView ListView { get; internal set; }

        /// <summary>The button of that DialogButtonType (Positive -1, Negative -2, Neutral -3); null when the builder set none.</summary>
        public Android.Widget.Button GetButton(int which_button) => _buttons.TryGetValue(which_button, out var button) ? button : null;

        public override void Show()
        {
            lock (Shown)
            {
                Shown.Remove(this);
                Shown.Add(this);
            }
            base.Show();
        }

        public override void Dismiss()
        {
            lock (Shown)
                Shown.Remove(this);
            base.Dismiss();
        }

        /// <summary>The host's tap on the front dialog's button or item with that text; false when it shows none.</summary>
        public static bool Press(string text)
        {
            AlertDialog dialog;
            lock (Shown)
                dialog = Shown.Count == 0 ? null : Shown[Shown.Count - 1];
            var button = dialog?._buttons.Values.FirstOrDefault(b => b.Text == text);
            if (button != null)
                return button.PerformClick();
            var position = dialog?.Items == null ? -1 : Array.IndexOf(dialog.Items, text);
            return position >= 0 && dialog.ListView.PerformItemClick(null, position, position);
        }

        public override string ToString() => string.Join("\n", new[] { Title, Message }.Concat(Items ?? new string[0]).Where(t => !string.IsNullOrEmpty(t)))
            + string.Concat(_buttons.OrderBy(b => b.Key).Select(b => " [" + b.Value.Text + "]"));

        private void _addButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new Android.Widget.Button(Context) { Text = text };
            button.Click += (sender, e) =>
            {
                handler?.Invoke(this, new DialogClickEventArgs(which));
                Dismiss();
            };
            _buttons[which] = button;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context _context;
            private readonly List<(int which, string text, EventHandler<DialogClickEventArgs> handler)> _buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
            private string _title;
            private string _message;
            private string[] _items;
            private EventHandler<DialogClickEventArgs> _items_handler;

            public Builder(Context context) => _context = context;

            public Builder SetTitle(string title) { _title = title; return this; }
            public Builder SetMessage(string message) { _message = message; return this; }
            public Builder SetCancelable(bool cancelable) => this;
            public Builder SetView(View view) => this;
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add(((int)DialogButtonType.Positive, text, handler)); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add(((int)DialogButtonType.Negative, text, handler)); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add(((int)DialogButtonType.Neutral, text, handler)); return this; }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _items = items;
                _items_handler = handler;
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context) { Title = _title, Message = _message, Items = _items };
                foreach (var (which, text, handler) in _buttons)
                    dialog._addButton(which, text, handler);
                if (_items != null)
                {
                    dialog.ListView = new Android.Widget.ListView(_context);
                    // As Android's list of items: the tap's position goes to the handler, then the dialog closes.
                    dialog.ListView.ItemClickHandler = position =>
                    {
                        _items_handler?.Invoke(dialog, new DialogClickEventArgs(position));
                        dialog.Dismiss();
                    };
                }
                return dialog;
            }

            public AlertDialog Show() { var dialog = Create(); dialog.Show(); return dialog; }
        }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        public bool Indeterminate { get; set; }
        public int Max { get; set; } = 100;
        public int Progress { get; set; }
        public void SetProgressStyle(ProgressDialogStyle style) { }
        public void SetProgress(int value) => Progress = value;
        public void SetMax(int value) => Max = value;
        public void SetIndeterminate(bool value) => Indeterminate = value;
    }

    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callback, int year, int month, int day_of_month) : base(context)
        {
            DatePicker = new Android.Widget.DatePicker(context);
            DatePicker.UpdateDate(year, month, day_of_month);
        }

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int day_of_month)
            : this(context, (EventHandler<DateSetEventArgs>)null, year, month, day_of_month)
        {
        }

        public Android.Widget.DatePicker DatePicker { get; }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) => Date = date;

            public DateTime Date { get; }
        }

        public interface IOnDateSetListener
        {
            void OnDateSet(Android.Widget.DatePicker view, int year, int month, int day_of_month);
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callback, int hour_of_day, int minute, bool is_24_hour_view) : base(context)
        {
        }

        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hour_of_day, int minute, bool is_24_hour_view) : base(context)
        {
        }

        public void UpdateTime(int hour_of_day, int minute) { }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hour_of_day, int minute)
            {
                HourOfDay = hour_of_day;
                Minute = minute;
            }

            public int HourOfDay { get; }
            public int Minute { get; }
        }

        public interface IOnTimeSetListener
        {
            void OnTimeSet(Android.Widget.TimePicker view, int hour_of_day, int minute);
        }
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    public enum NotificationPriority { Min = -2, Low = -1, Default = 0, High = 1, Max = 2 }

    [Flags]
    public enum NotificationFlags { OngoingEvent = 2, OnlyAlertOnce = 8, AutoCancel = 16, NoClear = 32, ForegroundService = 64 }

    [Flags]
    public enum NotificationDefaults { Sound = 1, Vibrate = 2, Lights = 4, All = -1 }

    public class Notification : Java.Lang.Object
    {
        public NotificationFlags Flags { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string ChannelId { get; set; }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channel_id) => _notification.ChannelId = channel_id;

            public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
            public Builder SetContentText(string text) { _notification.Text = text; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetAutoCancel(bool auto_cancel) { if (auto_cancel) _notification.Flags |= NotificationFlags.AutoCancel; return this; }
            public Builder SetOngoing(bool ongoing) { if (ongoing) _notification.Flags |= NotificationFlags.OngoingEvent; return this; }
            public Builder SetPriority(int priority) => this;
            public Builder SetChannelId(string channel_id) { _notification.ChannelId = channel_id; return this; }
            public Builder SetStyle(Style style) => this;
            public Builder SetDefaults(NotificationDefaults defaults) => this;
            public Builder SetProgress(int max, int progress, bool indeterminate) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetColor(int argb) => this;
            public Notification Notification => _notification;
            public Notification Build() => _notification;
        }

        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            public BigTextStyle BigText(string text) => this;
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    /// <summary>Keeps the notifications posted, by id; nothing is shown.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        public Dictionary<int, Notification> Posted { get; } = new Dictionary<int, Notification>();
        public Dictionary<string, NotificationChannel> Channels { get; } = new Dictionary<string, NotificationChannel>();

        public void Notify(int id, Notification notification) => Posted[id] = notification;
        public void Cancel(int id) => Posted.Remove(id);
        public void CancelAll() => Posted.Clear();
        public void CreateNotificationChannel(NotificationChannel channel) => Channels[channel.Id] = channel;
    }
}

namespace Android.App.Job
{
    public class JobInfo : Java.Lang.Object
    {
        private JobInfo(int id, ComponentName service)
        {
            Id = id;
            Service = service;
        }

        public int Id { get; }
        public ComponentName Service { get; }
        public long MinLatencyMillis { get; private set; }
        public long MaxExecutionDelayMillis { get; private set; }
        public bool IsPersisted { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly JobInfo _info;

            public Builder(int job_id, ComponentName service) => _info = new JobInfo(job_id, service);

            public Builder SetMinimumLatency(long millis) { _info.MinLatencyMillis = millis; return this; }
            public Builder SetOverrideDeadline(long millis) { _info.MaxExecutionDelayMillis = millis; return this; }
            public Builder SetPersisted(bool persisted) { _info.IsPersisted = persisted; return this; }
            public JobInfo Build() => _info;
        }
    }

    /// <summary>
    /// Keeps the jobs scheduled, by id (a new job replaces a pending one of the same id), and runs each
    /// on the main looper once its minimum latency is over: its service is created and the job started.
    /// </summary>
    public class JobScheduler : Java.Lang.Object
    {
        public const int ResultSuccess = 1;

        public Dictionary<int, JobInfo> Pending { get; } = new Dictionary<int, JobInfo>();

        public int Schedule(JobInfo job)
        {
            lock (Pending)
                Pending[job.Id] = job;
            new Handler(Looper.MainLooper).PostDelayed(() => _run(job), job.MinLatencyMillis);
            return ResultSuccess;
        }

        public void Cancel(int job_id)
        {
            lock (Pending)
                Pending.Remove(job_id);
        }

        private void _run(JobInfo job)
        {
            lock (Pending)
            {
                if (!Pending.TryGetValue(job.Id, out var pending) || pending != job)
                    return;
                Pending.Remove(job.Id);
            }
            var service = (JobService)Activator.CreateInstance(job.Service.Type);
            service.OnCreate();
            service.OnStartJob(new JobParameters { JobId = job.Id });
        }
    }

    public class JobParameters : Java.Lang.Object
    {
        public int JobId { get; set; }
    }

    public abstract class JobService : Service
    {
        public abstract bool OnStartJob(JobParameters args);
        public abstract bool OnStopJob(JobParameters args);
        public void JobFinished(JobParameters args, bool wants_reschedule) { }
    }
}

namespace Android.App
{
    /// <summary>
    /// The host's own calls into an application and its activities (as Android's Instrumentation
    /// makes them): lifecycle methods are protected, and only the host calls them.
    /// </summary>
    /// <summary>
    /// The host's part in tests and examples: like Android's Instrumentation, each lifecycle call runs
    /// on the main thread (the main looper), and the call returns once the main looper has run
    /// everything queued meanwhile (runOnMainSync + waitForIdleSync).
    /// </summary>
    public class Instrumentation : Java.Lang.Object
    {
        public void CallApplicationOnCreate(Application app) => RunOnMainSync(app.OnCreate);

        public void CallActivityOnCreate(Activity activity, Bundle icicle) => RunOnMainSync(() =>
        {
            activity.HostAttach(Application.Context);
            activity.OnCreate(icicle);
        });

        public void CallActivityOnStart(Activity activity) => RunOnMainSync(activity.OnStart);
        public void CallActivityOnResume(Activity activity) => RunOnMainSync(activity.OnResume);
        public void CallActivityOnPause(Activity activity) => RunOnMainSync(activity.OnPause);
        public void CallActivityOnStop(Activity activity) => RunOnMainSync(activity.OnStop);
        public void CallActivityOnDestroy(Activity activity) => RunOnMainSync(activity.OnDestroy);
        /// <summary>An intent for the running activity (a tag read, a notification tapped), as Android delivers it.</summary>
        public void CallActivityOnNewIntent(Activity activity, Intent intent) => RunOnMainSync(() => activity.OnNewIntent(intent));

        /// <summary>Runs action on the main thread and waits for it; its exception is rethrown here.</summary>
        public void RunOnMainSync(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                action();
                return;
            }
            System.Runtime.ExceptionServices.ExceptionDispatchInfo error = null;
            using (var done = new System.Threading.ManualResetEventSlim())
            {
                new Handler(Looper.MainLooper).Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
            WaitForIdleSync();
        }

        /// <summary>Waits until the main looper has nothing queued (at most 30 s).</summary>
        public void WaitForIdleSync()
        {
            if (Looper.MainLooper.IsCurrentThread)
                return;
            var until = DateTime.UtcNow.AddSeconds(30);
            do
            {
                using (var done = new System.Threading.ManualResetEventSlim())
                {
                    new Handler(Looper.MainLooper).Post(done.Set);
                    done.Wait(TimeSpan.FromSeconds(30));
                }
            }
            while (!Looper.MainLooper.IsIdle && DateTime.UtcNow < until);
        }
    }
}
