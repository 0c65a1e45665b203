using System;
using ALVITIA.PlatformAndroid;
using Xunit;

namespace ALVITIA.Tests.Android
{
    /// <summary>
    /// The Android host's part (stubs/Android): it creates the application and calls the lifecycle
    /// methods in Android's order, as a device does when the app is launched; the Android tests share
    /// the one launch (EntryPoint.Start runs once a process). The start installs the Android platform
    /// process-wide (Xamarin.Forms' Device, the main thread hooks, the native translation library);
    /// the other tests' platform is put back afterwards.
    /// </summary>
    public sealed class AndroidHostFixture : IDisposable
    {
        private readonly Xamarin.Forms.Internals.IPlatformServices _services;
        private readonly Xamarin.Forms.Internals.DeviceInfo _info;
        private readonly Func<Wrapper, bool> _is_main_thread = ALVITIA.Standard.MainThread.PlatformIsMainThread;
        private readonly Action<Wrapper, Action> _begin_invoke = ALVITIA.Standard.MainThread.PlatformBeginInvokeOnMainThread;
        private readonly ALVITIA.Framework.libsyvonex_native _translation_library = ALVITIA.Framework.libsyvonex.Instance;
        private static readonly string[] _device_folders = { "HOME", "XDG_DATA_HOME", "TMPDIR" };
        private readonly string[] _folders = Array.ConvertAll(_device_folders, Environment.GetEnvironmentVariable);

        public MainActivity Activity { get; }

        public AndroidHostFixture()
        {
            try { _services = Xamarin.Forms.Device.PlatformServices; _info = Xamarin.Forms.Device.Info; } catch (InvalidOperationException) { }
            // a new device: the app keeps its database and key in the home folder, the host stand-in its files in the temp folder
            var device = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "alvitia-tests-android-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(device);
            foreach (var name in _device_folders)
                Environment.SetEnvironmentVariable(name, name == "XDG_DATA_HOME" ? System.IO.Path.Combine(device, ".local", "share") : device);
            var host = new global::Android.App.Instrumentation();
            var application = new MainApplication();
            host.CallApplicationOnCreate(application);
            Activity = new MainActivity();
            host.CallActivityOnCreate(Activity, null);
            host.CallActivityOnStart(Activity);
            host.CallActivityOnResume(Activity);
        }

        public void Dispose()
        {
            for (int i = 0; i < _device_folders.Length; i++)
                Environment.SetEnvironmentVariable(_device_folders[i], _folders[i]);
            if (_services != null) Xamarin.Forms.Device.PlatformServices = _services;
            if (_info != null) Xamarin.Forms.Device.Info = _info;
            ALVITIA.Standard.MainThread.PlatformIsMainThread = _is_main_thread;
            ALVITIA.Standard.MainThread.PlatformBeginInvokeOnMainThread = _begin_invoke;
            ALVITIA.Framework.libsyvonex.Instance = _translation_library;
        }
    }

    [CollectionDefinition(nameof(AndroidHostFixture))]
    public sealed class AndroidHostCollection : ICollectionFixture<AndroidHostFixture>
    {
    }

    [Collection(nameof(AndroidHostFixture))]
    public class AndroidStartTests
    {
        private readonly AndroidHostFixture _host;

        public AndroidStartTests(AndroidHostFixture host)
        {
            _host = host;
        }

        [Fact]
        public void LaunchRunsEntryPointRegistersThePlatformServicesAndLoadsFormsApp()
        {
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

            Assert.Same(_host.Activity, global::Platform.Android.CurrentActivity);
            Assert.IsType<ALVITIA.Retail.FormsApp>(_host.Activity.FormsApplication);
            // the app's start ran the framework's after-start step (config file loaded into the settings)
            Assert.True(ALVITIA.Standard.SettingsWrapperExtensions.Settings(wrapper).Exists(ALVITIA.Framework.FrameworkSettings.ReadyForBackgroundSync));
        }
    }
}
