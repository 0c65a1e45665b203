using ALVITIA.PlatformAndroid;
using Xunit;

namespace ALVITIA.Tests.Android
{
    /// <summary>
    /// The Android host's part (stubs/Android): it creates the application and calls the lifecycle
    /// methods in Android's order, as a device does when the app is launched.
    /// </summary>
    public class AndroidStartTests
    {
        [Fact]
        public void LaunchRunsEntryPointRegistersThePlatformServicesAndLoadsFormsApp() => WithAndroidPlatform(_launch);

        /// <summary>
        /// The start installs the Android platform process-wide (Xamarin.Forms' Device, the main
        /// thread hooks, the native translation library); the other tests' platform is put back
        /// after <paramref name="test"/>.
        /// </summary>
        internal static void WithAndroidPlatform(System.Action test)
        {
            Xamarin.Forms.Internals.IPlatformServices services = null;
            Xamarin.Forms.Internals.DeviceInfo info = null;
            try { services = Xamarin.Forms.Device.PlatformServices; info = Xamarin.Forms.Device.Info; } catch (System.InvalidOperationException) { }
            var is_main_thread = ALVITIA.Standard.MainThread.PlatformIsMainThread;
            var begin_invoke = ALVITIA.Standard.MainThread.PlatformBeginInvokeOnMainThread;
            var translation_library = ALVITIA.Framework.libsyvonex.Instance;
            try
            {
                test();
            }
            finally
            {
                if (services != null) Xamarin.Forms.Device.PlatformServices = services;
                if (info != null) Xamarin.Forms.Device.Info = info;
                ALVITIA.Standard.MainThread.PlatformIsMainThread = is_main_thread;
                ALVITIA.Standard.MainThread.PlatformBeginInvokeOnMainThread = begin_invoke;
                ALVITIA.Framework.libsyvonex.Instance = translation_library;
            }
        }

        /// <summary>
        /// Launches MainActivity; its resume asks for the start's permissions off the main thread and
        /// then loads FormsApp: this returns once FormsApp shows its first page.
        /// </summary>
        internal static MainActivity LaunchActivity(global::Android.App.Instrumentation host)
        {
            var activity = new MainActivity();
            host.CallActivityOnCreate(activity, null);
            host.CallActivityOnStart(activity);
            host.CallActivityOnResume(activity);
            Assert.True(System.Threading.SpinWait.SpinUntil(() => (activity.FormsApplication?.MainPage as ALVITIA.Forms.RootPageControl)?.GetCurrentPage() != null, System.TimeSpan.FromSeconds(60)));
            return activity;
        }

        private static void _launch()
        {
            var host = new global::Android.App.Instrumentation();

            var application = new MainApplication();
            host.CallApplicationOnCreate(application);

            var wrapper = EntryPoint.Wrapper;
            Assert.NotNull(wrapper);
            Assert.Equal(MainApplication.Edition, global::BuildConfig.Instance.GetType().Namespace);
            Assert.Equal("App.Android", global::Platform.MSBuild.ProjectName);
            Assert.IsType<AndroidCameraService>(wrapper.Get<ALVITIA.Forms.ICameraService>());
            Assert.IsType<AndroidGeotrackingService>(wrapper.Get<ALVITIA.Framework.GeotrackingService>());
            Assert.IsType<AndroidHttpService>(wrapper.Get<ALVITIA.Network.Http.StandardHttpService>());
            Assert.IsType<AndroidStorageFileService>(wrapper.Get<ALVITIA.Standard.StorageFileService>());
            Assert.IsType<ALVITIA.SQLite.Android.SQLiteService_Android_Cipher>(wrapper.Get<ALVITIA.SQLite.ISQLiteService>());
            Assert.IsType<AndroidNativeNotificationService>(wrapper.Get<ALVITIA.Forms.INativeNotificationService>());
            // The crash handler takes the exceptions the host raises from Java callbacks.
            Assert.True(global::Android.Runtime.AndroidEnvironment.Raise(new System.Exception("test")));

            var activity = LaunchActivity(host);

            Assert.Same(activity, global::Platform.Android.CurrentActivity);
            Assert.IsType<ALVITIA.Retail.FormsApp>(activity.FormsApplication);
            // the app's start ran the framework's after-start step (config file loaded into the settings)
            Assert.True(ALVITIA.Standard.SettingsWrapperExtensions.Settings(wrapper).Exists(ALVITIA.Framework.FrameworkSettings.ReadyForBackgroundSync));
        }
    }
}
