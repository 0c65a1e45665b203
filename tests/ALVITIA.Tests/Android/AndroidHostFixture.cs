using System;
using System.Threading;
using ALVITIA.Forms;
using ALVITIA.PlatformAndroid;
using global::Android.App;
using Xunit;

namespace ALVITIA.Tests.Android
{
    /// <summary>
    /// The Android host's part (stubs/Android), done once in this process as a device launches the
    /// app: it creates the application and calls the lifecycle methods in Android's order. The start
    /// installs the Android platform process-wide (Xamarin.Forms' Device, the main thread hooks, the
    /// native translation library); the other tests' platform is put back after the Android tests.
    /// </summary>
    public sealed class AndroidHostFixture : IDisposable
    {
        private readonly Xamarin.Forms.Internals.IPlatformServices _services;
        private readonly Xamarin.Forms.Internals.DeviceInfo _info;
        private readonly Func<Wrapper, bool> _is_main_thread = ALVITIA.Standard.MainThread.PlatformIsMainThread;
        private readonly Action<Wrapper, Action> _begin_invoke = ALVITIA.Standard.MainThread.PlatformBeginInvokeOnMainThread;
        private readonly ALVITIA.Framework.libsyvonex_native _translation_library = ALVITIA.Framework.libsyvonex.Instance;
        private readonly ALVITIA.Framework.PdfHelper.IPdfHelper _pdf_helper = ALVITIA.Framework.PdfHelper.Instance;
        private static readonly string[] _device_folders = { "HOME", "XDG_DATA_HOME", "TMPDIR" };
        private readonly string[] _folders = Array.ConvertAll(_device_folders, Environment.GetEnvironmentVariable);

        public Instrumentation Host { get; } = new Instrumentation();

        public MainApplication Application { get; }

        public MainActivity Activity { get; }

        public AndroidHostFixture()
        {
            try { _services = Xamarin.Forms.Device.PlatformServices; _info = Xamarin.Forms.Device.Info; } catch (InvalidOperationException) { }
            // a new device: the app keeps its database and key in the home folder, the host stand-in its files in the temp folder
            var device = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "alvitia-tests-android-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(device);
            foreach (var name in _device_folders)
                Environment.SetEnvironmentVariable(name, name == "XDG_DATA_HOME" ? System.IO.Path.Combine(device, ".local", "share") : device);
            Application = new MainApplication();
            Host.CallApplicationOnCreate(Application);
            Activity = new MainActivity();
            Host.CallActivityOnCreate(Activity, null);
            Host.CallActivityOnStart(Activity);
            Host.CallActivityOnResume(Activity);
            // The resume asks for the start's permissions off the main thread, then loads FormsApp.
            SpinWait.SpinUntil(() => (Activity.FormsApplication?.MainPage as RootPageControl)?.GetCurrentPage() != null, TimeSpan.FromSeconds(60));
            // As a user waits for the app: the head's media and PDF setup runs on the main thread 3 s after its start.
            SpinWait.SpinUntil(() => ALVITIA.Framework.PdfHelper.Instance != _pdf_helper, TimeSpan.FromSeconds(60));
        }

        /// <summary>What find gives on the main thread, as soon as it gives something (null after 60 s).</summary>
        public static async System.Threading.Tasks.Task<T> WaitForAsync<T>(Func<T> find) where T : class
        {
            T found = null;
            for (var i = 0; i < 600 && found == null; i++, await System.Threading.Tasks.Task.Delay(100))
                found = await Xamarin.Forms.Device.InvokeOnMainThreadAsync(find);
            return found;
        }

        /// <summary>The front-most alert dialog on the screen that matches, as soon as one is shown (null after 30 s).</summary>
        public static AlertDialog ShownDialog(Func<AlertDialog, bool> match)
        {
            AlertDialog dialog = null;
            SpinWait.SpinUntil(() => { lock (AlertDialog.Shown) dialog = System.Linq.Enumerable.LastOrDefault(AlertDialog.Shown, match); return dialog != null; }, TimeSpan.FromSeconds(30));
            return dialog;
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
            ALVITIA.Framework.PdfHelper.Instance = _pdf_helper;
        }
    }

    [CollectionDefinition(nameof(AndroidHostFixture))]
    public sealed class AndroidHostCollection : ICollectionFixture<AndroidHostFixture>
    {
    }
}
