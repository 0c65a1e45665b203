using System;
using ALVITIA.PlatformAndroid;
using Xunit;

namespace ALVITIA.Tests.Android
{
    /// <summary>
    /// The launch the Android host did (<see cref="AndroidHostFixture"/>).
    /// </summary>
    [Collection(nameof(AndroidHostFixture))]
    public class AndroidStartTests
    {
        private readonly AndroidHostFixture _android;

        public AndroidStartTests(AndroidHostFixture android) => _android = android;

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

            Assert.Same(_android.Activity, global::Platform.Android.CurrentActivity);
            Assert.IsType<ALVITIA.Retail.FormsApp>(_android.Activity.FormsApplication);
            // the app's start ran the framework's after-start step (config file loaded into the settings)
            Assert.True(ALVITIA.Standard.SettingsWrapperExtensions.Settings(wrapper).Exists(ALVITIA.Framework.FrameworkSettings.ReadyForBackgroundSync));
            // the first page's title is translated by the native library (the device has no .po file: the key without its marker)
            var window = (ALVITIA.Forms.IWindowContext)_android.Activity.FormsApplication.MainPage;
            Assert.Equal("language", Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => new ALVITIA.Framework.UserLanguagePage(window, null).Title).Result);
        }

        [Fact]
        public void AScrollRequestOfAShownScrollViewFinishes()
        {
            // ScrollViewRenderer_Android scrolls only while its view is in the window (a validation's scroll to the first invalid field awaits it)
            var root_page = _android.Activity.FormsApplication.MainPage;
            var scroll = Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => System.Linq.Enumerable.First(System.Linq.Enumerable.OfType<Xamarin.Forms.ScrollView>(root_page.Descendants()))).Result;
            Assert.IsType<ScrollViewRenderer_Android>(Xamarin.Forms.Platform.Android.Platform.GetRenderer(scroll));
            Assert.True(Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => scroll.ScrollToAsync(0, 10, true)).Wait(TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public void AKeyTypedWithNoBluetoothScannerPairedGoesOnToTheNormalDispatch()
        {
            // The activity first offers every key to the Bluetooth service (a scanner in keyboard mode); without one it must not take it.
            var handled = true;
            _android.Host.RunOnMainSync(() => handled = _android.Activity.DispatchKeyEvent(new global::Android.Views.KeyEvent(global::Android.Views.KeyEventActions.Down, global::Android.Views.Keycode.A, 'a')));
            Assert.False(handled);
        }
    }
}
