/*
 * Prepares an Android activity to host the Xamarin.Forms application and then forwards its runtime
 * events to platform services. Initialize runs one long startup sequence: it extracts and loads
 * translations, starts Xamarin.Essentials and Xamarin.Forms, sets up image loading, styling and
 * view accessibility hooks, schedules delayed background work, and finally calls LoadApplication
 * on the activity. The progress of that sequence is recorded in an initialization state that
 * callers can read. After startup, key events, new intents and resume/pause calls go through the
 * wrapper's Bluetooth, NFC and serialized-state services in a fixed order. Two static flags make
 * sure process-wide hooks and loops are set up once, even when the activity is created again.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Nfc;
using Android.Runtime;
using Android.OS;
using Android.Views;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Standard;
using ALVITIA.Standard.Services;
using FFImageLoading;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ActivityFlags = Android.Content.ActivityFlags;
using AlarmManager = Android.App.AlarmManager;
using Application = Android.App.Application;
using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;
using Console = System.Console;
using Debug = System.Diagnostics.Debug;
using Environment = System.Environment;
using Task = System.Threading.Tasks.Task;
using Ticker = Xamarin.Forms.Internals.Ticker;

namespace ALVITIA.PlatformAndroid
{
    internal class FormsActivityHandlerMain
    {
        /// <summary>
        /// Activity whose window, resources and package manager the startup steps act on, and which
        /// is passed to the NFC and Bluetooth handlers.
        /// </summary>
        readonly FormsActivity _activity;
        /// <summary>
        /// Service container taken from Wrappers.LatestInstance when the handler is built; all
        /// event handlers below look up their services through it.
        /// </summary>
        readonly Wrapper _wrapper;
        /// <summary>
        /// Starts at the enum's default value, is set to Initializing while startup runs, and ends
        /// as Initialized or Failure.
        /// </summary>
        InitializationState _is_initialized;

        internal InitializationState IsInitialized => _is_initialized;

        public FormsActivityHandlerMain(FormsActivity activity)
        {
            _wrapper = Wrappers.LatestInstance;
            _activity = activity;
        }

        /// <summary>
        /// Wraps the startup sequence so its outcome is recorded. Any exception is logged as fatal,
        /// marks the state as Failure and is rethrown, so the caller still sees the error.
        /// </summary>
        internal void Initialize(Bundle bundle)
        {
            try
            {
                _is_initialized = InitializationState.Initializing;
                _internalInitialize(bundle);
                _is_initialized = InitializationState.Initialized;
            }
            catch (Exception e)
            {
                Log.Fatal(e);
                _is_initialized = InitializationState.Failure;
                throw;
            }
        }

        /// <summary>
        /// Xamarin.Forms.ViewInitialized is a static event, so this static flag stops a recreated
        /// activity from adding a second handler.
        /// </summary>
        static bool _initialized_view_initialized;
        /// <summary>
        /// Static flag so that only one alive.lock writer loop runs per process, however many times
        /// startup runs.
        /// </summary>
        static bool _initialized_alive_lock;
        void _internalInitialize(Bundle bundle)
        {
            Wrapper wr = Wrappers.LatestInstance;

            // Translation assets are extracted when none exist yet or when newer ones are
            // available. The step is timed between Watcher.Start and Watcher.Stop.
            if (!wr.Get<ITranslationAssetService>().CheckTranslationAssetsExist() || wr.Get<ITranslationAssetService>().CheckNewerTranslationAssetsAvailable())
            {
                Watcher.Start(typeof(FormsActivityHandlerMain), "ExtractTranslationAssets");
                wr.Get<ITranslationAssetService>().ExtractTranslationAssets();
                Watcher.Stop();
            }
            try
            {
                // The .po files are loaded only when the registered translation service is a
                // NativeTranslationService. Any failure here is swallowed, and startup goes on.
                Watcher.Start(typeof(FormsActivityHandlerMain), "LoadPoFilesNative2");
                (wr.Get<ITranslationService>() as NativeTranslationService)?.LoadPoFilesNative();
                Watcher.Stop();
            }
            catch
            {

            }

            try
            {
                Xamarin.Essentials.Platform.Init(_activity, bundle);
            }
            catch (Exception e)
            {
                Log.Fatal("Xamarin Essentials init failed: " + e);
            }
            try
            {
                // Sets the private static s_isLollipopOrNewer to false through reflection for the
                // duration of Forms.Init. The same value is reset to null after Init. If the
                // member cannot be found, the error is only written to the console.
                typeof(Xamarin.Forms.Forms)
                    .GetProperty("s_isLollipopOrNewer", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, false);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            // Feature flags must be set before Forms.Init, so they are set only while Forms is not
            // yet initialized.
            if (!Xamarin.Forms.Forms.IsInitialized)
            {
                // CollectionView_Experimental
                Xamarin.Forms.Forms.SetFlags(new string[]
                {
                    "CollectionView_Experimental"
                });
            }
            // Replaces the default Forms ticker before Init runs.
            Ticker.SetDefault(new MockAndroidTicker());
            StartupPerformance.Add(GetType().Name + ": Initialize: Forms.Init before");
            try
            {
                if (_activity.ApplicationContext == null)
                {
                    Log.Important("_activity.ApplicationContext is null for some reason, before Forms.Init");
                }
                // Initializes Forms with the assembly that holds
                // ALVITIA.StandardCollectionExtensions. If it throws, the private
                // ApplicationContext is checked and logged, and then the platform exits.
                Xamarin.Forms.Forms.Init(_activity, bundle, typeof(ALVITIA.StandardCollectionExtensions).Assembly);
            }
            catch (Exception e)
            {
                Log.Fatal("Catched and exit: " + e);
                try
                {
                    if (typeof(Xamarin.Forms.Forms).GetProperty("ApplicationContext", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) == null)
                    {
                        Log.Important("Application context in Forms was null after Forms.Init failed");
                    }
                    else
                    {
                        Log.Information("Application context in Forms was not null after Forms.Init failed");
                    }
                }
                catch (Exception e2)
                {
                    Log.Fatal("Failed to check if application context in Forms is null after Forms.Init failed: " + e2);
                }
                global::Platform.Exit();
            }
            StartupPerformance.Add(GetType().Name + ": Initialize: Forms.Init after");
            try
            {
                // Reads the private static ApplicationContext through reflection only to log
                // whether Forms kept a context after a successful Init.
                if (typeof(Xamarin.Forms.Forms).GetProperty("ApplicationContext", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) == null)
                {
                    Log.Important("Application context in Forms was null after Forms.Init");
                }
                else
                {
                    Log.Information("Application context in Forms was not null after Forms.Init");
                }
            }
            catch (Exception e)
            {
                Log.Fatal("Failed to check if application context in Forms is null after Forms.Init: " + e);
            }
            try
            {
                typeof(Xamarin.Forms.Forms)
                    .GetProperty("s_isLollipopOrNewer", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, null);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            BenchmarkMainThread.RegisterIfEnabled();
            
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(false);
            StartupPerformance.Add(GetType().Name + ": Initialize: CachedImageRenderer.Init after");

            // Sends the current orientation to the first RootPageControl, if one exists.
            // Orientations other than portrait and landscape leave it unchanged.
            if (_activity.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait)
            {
                RootPageControl.FirstInstance?.SetDeviceOrientation(DeviceOrientation.Portrait);
            }
            else if (_activity.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                RootPageControl.FirstInstance?.SetDeviceOrientation(DeviceOrientation.Landscape);
            }
            StartupPerformance.Add(GetType().Name + ": Initialize: SetDeviceOrientation after");

            try
            {
                // Sets the public static TitleBarVisibility through reflection so that Forms never
                // shows the Android title bar.
                typeof(Xamarin.Forms.Forms)
                    .GetProperty("TitleBarVisibility")
                    .SetValue(null, AndroidTitleBarVisibility.Never);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            if (!_initialized_view_initialized)
            {
                _initialized_view_initialized = true;
                // For each initialized Forms view, copies its StyleId into the native
                // ContentDescription and keeps it updated when StyleId changes. It also forwards
                // native attach and detach events to LifecycleProperties.
                Xamarin.Forms.Forms.ViewInitialized += (sender, e) =>
                {
                    if (e == null)
                    {
                        return;
                    }
                    VisualElement view = e.View;
                    if (view == null)
                    {
                        return;
                    }
                    if (!string.IsNullOrWhiteSpace(view.StyleId) && e.NativeView != null)
                    {
                        e.NativeView.ContentDescription = view.StyleId;
                    }
                    view.PropertyChanged += (_s, _e) =>
                    {
                        if (_e.PropertyName == nameof(view.StyleId))
                        {
                            Android.Views.View v = view.GetNativeView();
                            if (v != null)
                            {
                                v.ContentDescription = view.StyleId;
                            }
                        }
                        return;
                    };
                    e.NativeView.ViewAttachedToWindow += (_s, _e) =>
                    {
                        LifecycleProperties.SendAttached(view, _e.AttachedView);
                        return;
                    };
                    e.NativeView.ViewDetachedFromWindow += (_s, _e) =>
                    {
                        LifecycleProperties.SendDetached(view, _e.DetachedView);
                        return;
                    };
                    return;
                };
            }

            Watcher.Start(typeof(FormsActivityHandlerMain), "OtherInit");
            // Runs on a worker thread. It first limits benchmarking to users who have the root,
            // app-admin or app-debug role. After a 3-second delay, it initializes media and PDF
            // support on the main thread, so they stay off the startup path.
            Task.Run(async () =>
            {
                // The &= can only switch benchmarking off: if it was disabled, it stays disabled
                // whatever the user's roles are.
                DK_Benchmark.IsEnabled &= wr.AuthenticationDetails.CurrentUser.HasRole("root", "app-admin", "app-debug");
                await Task.Delay(3 * 1000);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Plugin.Media.CrossMedia.Current.Initialize();
                    AndroidPdfHelper.Initialize();
                });
            }).Forget();

            if (global::Platform.TestMode)
            {
                // In test mode, registers TestDialogService in place of BaseDialogService.
                wr.Services.Add<TestDialogService, BaseDialogService>(2000, () => { return new TestDialogService(); });
            }

            // From API 21 on, colors the status bar and sets layout flags so that content is laid
            // out stable and full screen behind it.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                _activity.Window.SetStatusBarColor(AppStyle.AndroidStatusBarColor.ToAndroid());
                _activity.Window.DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
            }
            StartupPerformance.Add(GetType().Name + ": Initialize: AppStyle before");
            AppStyle.Initialize(wr);
            StartupPerformance.Add(GetType().Name + ": Initialize: AppStyle after");

            ImageService.Instance.Initialize(new FFImageLoading.Config.Configuration
            {
                Logger = new FFImageLoadingLogger(),
            });
            // After 5 seconds, on the main thread, enables the boot receiver, sets up the alarm
            // and fetches the NFC system service; its result is discarded.
            Task.Run(async () =>
            {
                await Task.Delay(5 * 1000);
                Device.BeginInvokeOnMainThread(() =>
                {
                    BootReceiver.Enable(_activity);

                    AlarmReceiver.SetupAlarm(_activity);

                    var _ = (NfcManager)Application.Context.GetSystemService(Context.NfcService);
                });
            }).Forget();

            // A refresh timeout of 0 makes cached DNS results count as already expired.
            ServicePointManager.DnsRefreshTimeout = 0;

            // Request bodies are sent at once, without waiting for a 100-Continue reply from the
            // server.
            ServicePointManager.Expect100Continue = false;

            try
            {
                // Disables the Forms PowerSaveModeBroadcastReceiver at package level. DontKillApp
                // keeps the running process alive while the component state changes.
                global::Android.Content.ComponentName component =
                    new global::Android.Content.ComponentName(_activity,
                        Java.Lang.Class.FromType(typeof(Xamarin.Forms.Platform.Android.PowerSaveModeBroadcastReceiver)).Name);
                _activity.PackageManager.SetComponentEnabledSetting(component,
                    global::Android.Content.PM.ComponentEnabledState.Disabled,
                    global::Android.Content.PM.ComponentEnableOption.DontKillApp);
            }
            catch (Exception e)
            {
                Log.Fatal("PowerSaveModeBroadcastReceiver (java class name: " +
                                Java.Lang.Class.FromType(typeof(Xamarin.Forms.Platform.Android.PowerSaveModeBroadcastReceiver)).Name +
                                ") could not be disabled: \n\n" + e);
            }

            Watcher.Stop();

            // Logs the launch parameters only when at least one value is non-empty and not "0", or
            // when a link URL is set.
            if (FormsApplication.Parameters.Values.Any(p => !string.IsNullOrEmpty(p) && p != "0") ||
                !string.IsNullOrEmpty(FormsApplication.LinkUrl))
            {
                Log.Setup("Parameters: " + FormsApplication.Parameters.ToJson(false) + ", LinkUrl = " + FormsApplication.LinkUrl);
            }
            if (!_initialized_alive_lock)
            {
                _initialized_alive_lock = true;
                string pn = _activity.PackageName;
                // Loops endlessly, once per second. The external directory is looked up again on
                // each pass until the storage service returns a path. After that, .packagename is
                // written once if it is missing, and alive.lock is overwritten with the current
                // Unix timestamp. Errors are logged, and the loop keeps running.
                Task.Run(async () =>
                {
                    string path = null;
                    while (true)
                    {
                        try
                        {
                            if (path == null)
                            {
                                path = wr.TryGet<IStoragePathService>()?.GetExternalAppDirectory();
                            }
                            if (path != null)
                            {
                                string packagenameFile = Path.Combine(path, ".packagename");
                                if (!File.Exists(packagenameFile))
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(packagenameFile));
                                    File.WriteAllText(packagenameFile, pn);
                                }
                                string file = Path.Combine(path, @"alive.lock");
                                Directory.CreateDirectory(Path.GetDirectoryName(file));
                                UnixTimestamp ut = UnixTimestamp.Now;
                                File.WriteAllText(file, ut.ToString());
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Fatal(e);
                        }
                        await Task.Delay(1 * 1000);
                    }
                }).Forget();
            }

            ViewTreePrinter.CheckIfShouldEnable(_activity);

            // Excludes the whole window from autofill on devices whose model code starts with one
            // of the listed prefixes, and on API 27 (OMr1).
            if (global::Platform.HardwareDetails.ModelCode.StartsWithAny(new[]
                  {
                                "SM-N960",
                                "SM-T595",
                                "SM-T585",
                                "MI A2 LITE",
                                "SNE-LX1"
                  }) ||
                  Build.VERSION.SdkInt == BuildVersionCodes.OMr1)
            {
                _activity.Window.DecorView.ImportantForAutofill = ImportantForAutofill.NoExcludeDescendants;
            }

            StartupPerformance.Add(GetType().Name + ": Initialize: LoadApplication before");
            // Runs last, so that translations, Forms, styles and services are all ready before the
            // application is loaded.
            _activity.LoadApplication();
            StartupPerformance.Add(GetType().Name + ": Initialize: LoadApplication after");

            new Bundle().PutBoolean("", false);
            new MonoOptionSet();
            EntryPoint.SaveImei();
        }

        /// <summary>
        /// Back, Del and ForwardDel return false at once, without logging. Events with an unknown
        /// source also return false. Otherwise, the result is whatever the Bluetooth service
        /// reports: true means it handled the event.
        /// </summary>
        internal bool TryHandleKeyEvent(KeyEvent e)
        {
            if (e.KeyCode == Keycode.Back)
            {
                return false;
            }
            if (e.KeyCode == Keycode.Del)
            {
                return false;
            }
            if (e.KeyCode == Keycode.ForwardDel)
            {
                return false;
            }
            Log.Debug("DispatchKeyEvent: " + e.Action + " " + e.KeyCode + " " + e.Source);
            if (e.Source == InputSourceType.Unknown)
            {
                return false;
            }
            if (_wrapper.Get<AndroidBluetoothService>().TryHandleKeyEvent(e))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Offers each new intent to the NFC service first and then to the Bluetooth service.
        /// </summary>
        internal void HandleNewIntent(Intent intent)
        {
            _wrapper.Get<AndroidNfcService>().HandleNewIntent(_activity, intent);
            _wrapper.Get<AndroidBluetoothService>().HandleNewIntent(_activity, intent);
        }

        /// <summary>
        /// The hardware-keyboard check is handed to the Bluetooth service before any resume handler
        /// runs. The services then resume in this order: serialized state, NFC, Bluetooth.
        /// </summary>
        internal void HandleResume()
        {
            _wrapper.Get<AndroidBluetoothService>().SetHasHardwareKeyboardAttachedFunc(() => FormsActivity.InternalHasHardwareKeyboardAttached());
            _wrapper.Get<SerializedStateService>().HandleResume();
            _wrapper.Get<AndroidNfcService>().HandleResume(_activity);
            _wrapper.Get<AndroidBluetoothService>().HandleResume(_activity);
        }

        /// <summary>
        /// Pauses the services in the same order they are resumed: serialized state first, then
        /// NFC, then Bluetooth.
        /// </summary>
        internal void HandlePause()
        {
            _wrapper.Get<SerializedStateService>().HandlePause();
            _wrapper.Get<AndroidNfcService>().HandlePause(_activity);
            _wrapper.Get<AndroidBluetoothService>().HandlePause(_activity);
        }
    }
}
