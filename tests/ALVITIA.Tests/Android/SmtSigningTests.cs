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
using Microsoft.Extensions.DependencyInjection;
using ServerStandIn;
using SkiaSharp;
using Xunit;

namespace ALVITIA.Tests.Android
{
    /// <summary>
    /// SMT signing on the Android head (an SMT edition's job), against the server stand-in: the
    /// request's number, its delivery note's pages, a signature drawn with a finger, OK.
    /// </summary>
    [Collection(nameof(AndroidHostFixture))]
    public class SmtSigningTests
    {
        private readonly AndroidHostFixture _host;

        public SmtSigningTests(AndroidHostFixture host)
        {
            _host = host;
        }

        private static Task<T> _onMainThreadAsync<T>(Func<T> action) => Xamarin.Forms.Device.InvokeOnMainThreadAsync(action);

        private static void _tap(Xamarin.Forms.Element page, string text) => page.Descendants().OfType<TextButton>().First(b => b.Text == text).ClickedCommand.Execute(null);

        [Fact]
        public async Task TheSignedDeliveryNoteIsQueuedForUpload()
        {
            var store = Path.Combine(Path.GetTempPath(), "alvitia-tests-smt-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(store);
            var note_guid = Guid.NewGuid().ToString();
            File.WriteAllText(Path.Combine(store, "seed.json"), "{\"users\": [{\"user_name\": \"driver\", \"password\": \"secret\"}],"
                + " \"rows\": {\"smt_request\": [{\"id\": 4711, \"server_id\": 1, \"in_app\": 1, \"smt_request_delivery_note_file_guid\": \"" + note_guid + "\"}]}}");
            await using var server = ServerApp.Build(new[] { "--port", "0", "--store", store, "--seed", Path.Combine(store, "seed.json") });
            await server.StartAsync();
            // a delivery note of two pages
            server.Services.GetRequiredService<Store>().PutFile("file", 1, "1.pdf", 0, note_guid,
                System.Text.Encoding.Latin1.GetBytes("%PDF-1.4\n1 0 obj << /Type /Page /MediaBox [0 0 595 842] >> endobj\n2 0 obj << /Type /Page /MediaBox [0 0 595 842] >> endobj\n%%EOF\n"));

            var wrapper = EntryPoint.Wrapper;
            var window = (IWindowContext)_host.Activity.FormsApplication.MainPage;
            // This process's head was started for another edition (EntryPoint starts once a process):
            // the SMT edition is put in place as its own build would have it.
            var edition = global::BuildConfig.Instance.GetType().Namespace;
            global::BuildConfig.DetermineInstance("pelnodex");
            global::Platform.SetApplication(global::BuildConfig.Instance);
            wrapper.Settings().Set(ServerService.ServerUrlOverride, server.Urls.First() + "/", new SettingsStorageParameters { Storage = SettingsStorage.UNKNOWN });
            try
            {
                Assert.True(await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => new LoginPage(window).LoginAsync("driver", "secret")));

                var start = await AndroidHostFixture.WaitForAsync(() => window.GetCurrentPage() as SmtStartPage);
                await _onMainThreadAsync(() =>
                {
                    start.Descendants().OfType<TextEditControl>().First().Text = "4711";
                    _tap(start, "Weiter");
                    return true;
                });

                // the note's pages are shown above the signature pad
                var sign = await AndroidHostFixture.WaitForAsync(() => window.GetCurrentPage() is BasePageControl page && page.GetType().Name == "SmtSignScrollPage" && page.Descendants().OfType<CachedImageControl>().Count() == 2 ? page : null);
                Assert.NotNull(sign);
                var pad = Xamarin.Forms.Platform.Android.Platform.GetRenderer(sign.Descendants().OfType<SmtImageWithTouch>().Single()).View;
                await _onMainThreadAsync(() =>
                {
                    // a finger's stroke on the pad, as Android delivers it to the pad's view
                    pad.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, 40, 40));
                    pad.DispatchTouchEvent(new MotionEvent(MotionEventActions.Move, 160, 120));
                    pad.DispatchTouchEvent(new MotionEvent(MotionEventActions.Move, 300, 60));
                    pad.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, 300, 60));
                    _tap(sign, "OK");
                    return true;
                });

                Assert.NotNull(await AndroidHostFixture.WaitForAsync(() => window.GetCurrentPage() as SmtStartPage));
                var connection = Database.Of(wrapper).GetPersistentConnection();
                var id = await connection.ExecuteScalarAsync<long>("SELECT id FROM file WHERE file_base = 'SMT' AND file_group = 'SIGNATURE' AND file_param_1 = 'DELIVERY-NOTE' AND file_param_3 = 4711");
                var queued = QueueFileHandler.Get(window, (ServerIdentifier)1).ListFilesQueued().Single(f => Path.GetFileNameWithoutExtension(f.FullPathAsset) == id.ToString());
                // the signature has its lines
                using var signature = SKBitmap.Decode(queued.FullPathAsset);
                Assert.Contains(signature.Pixels, p => p.Alpha > 0);
            }
            finally
            {
                global::BuildConfig.DetermineInstance(edition);
                global::Platform.SetApplication(global::BuildConfig.Instance);
                // the head's own settings are read anew: its start's after-start step puts their start values in again
                wrapper.Get<FrameworkSettings>().ScheduleReload();
                wrapper.SendAfterAppStart();
            }
        }
    }
}
