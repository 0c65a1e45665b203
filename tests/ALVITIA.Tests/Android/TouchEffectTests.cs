using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.PlatformAndroid;
using ALVITIA.Retail;
using ALVITIA.Standard;
using global::Android.Views;
using ServerStandIn;
using Xunit;

namespace ALVITIA.Tests.Android
{
    [Collection(nameof(AndroidHostFixture))]
    public class TouchEffectTests
    {
        private readonly AndroidHostFixture _android;

        public TouchEffectTests(AndroidHostFixture android) => _android = android;

        [Fact]
        public async Task ATapOnTheHomePagesSyncStateOpensTheSyncPageThroughTheTouchEffect()
        {
            var store = Path.Combine(Path.GetTempPath(), "alvitia-tests-android-server-" + Guid.NewGuid().ToString("N"));
            await using var server = ServerApp.Build(new[] { "--port", "0", "--store", store, "--user", "demo:secret" });
            await server.StartAsync();
            var settings = EntryPoint.Wrapper.Settings();
            var server_url = (string)settings.Get(ServerService.ServerUrlOverride);
            settings.Set(ServerService.ServerUrlOverride, server.Urls.First() + "/", new SettingsStorageParameters { Storage = SettingsStorage.UNKNOWN });
            var window = (IWindowContext)_android.Activity.FormsApplication.MainPage;
            try
            {
                Assert.True(await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => new LoginPage(window).LoginAsync("demo", "secret")));
                var sync_state = await AndroidHostFixture.WaitForAsync(() => (window.GetCurrentPage() as HomePage)?.Descendants().OfType<SyncStateControl2>().FirstOrDefault());
                Assert.IsType<TouchEffect_Android>(sync_state.Effects.Single());

                // a finger taps the panel's native view
                var view = Xamarin.Forms.Platform.Android.Platform.GetRenderer(sync_state).View;
                await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
                {
                    view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, 100, 50));
                    view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, 100, 50));
                });

                Assert.NotNull(await AndroidHostFixture.WaitForAsync(() => window.GetCurrentPage() as SyncPage));
            }
            finally
            {
                settings.Set(ServerService.ServerUrlOverride, server_url, new SettingsStorageParameters { Storage = SettingsStorage.UNKNOWN });
            }
        }
    }
}
