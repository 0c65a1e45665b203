using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.PlatformConsole;
using ALVITIA.Retail;
using ALVITIA.Retail.Adapters;
using ALVITIA.Retail.Tourplanner.Services.Adapters;
using ALVITIA.Standard;
using SkiaSharp;
using Microsoft.Extensions.DependencyInjection;
using ServerStandIn;
using Xunit;

namespace ALVITIA.Tests.App
{
    /// <summary>
    /// The app started as App.Console starts it, against the server stand-in: login, sync, logout
    /// through the app's own pages on its main thread.
    /// </summary>
    [Collection(nameof(ConsoleAppFixture))]
    public class AppServerTests
    {
        private readonly ConsoleAppFixture _fixture;

        public AppServerTests(ConsoleAppFixture fixture)
        {
            _fixture = fixture;
        }

        private Store _serverStore => _fixture.Server.Services.GetRequiredService<Store>();

        private static Task<bool> _syncAsync() => _onMainThreadAsync(() => new SyncPage(_window).SyncAsync());

        private static IWindowContext _window => RootPageControl.FirstInstance;

        private static Task<T> _onMainThreadAsync<T>(Func<Task<T>> action)
        {
            var done = new TaskCompletionSource<T>();
            ConsoleMainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    done.SetResult(await action());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task;
        }

        private static Task<bool> _loginAsync(string password) => _onMainThreadAsync(() => new LoginPage(_window).LoginAsync("demo", password));

        [Fact]
        public async Task LoginTakesTheRightPasswordAndRefusesAWrongOne()
        {
            Assert.False(await _loginAsync("guess"));
            Assert.True(await _loginAsync("secret"));
            Assert.Equal("demo", ConsoleStart.Wrapper.AuthenticationDetails.CurrentUser.user_name_default);
        }

        [Fact]
        public async Task TheNextStartOnTheSameStorageHasTheDeviceUserAndItsPassword()
        {
            Assert.True(await _loginAsync("secret"));
            Assert.True(await _syncAsync());

            // a new start as ConsoleStart makes it, on the same storage
            var again = new Wrapper();
            Assembly_Module_Retail.LoadAssemblies(again);
            again.Get<IStoragePathService>().SetHasCustomDirectories(true);
            again.Get<IStoragePathService>().SetInternalBaseDirectory(_fixture.Options.Storage);

            Assert.Equal("demo", again.AuthenticationDetails.DeviceUser.user_name_default);
            Assert.Equal("secret", again.AuthenticationDetails.DevicePassword);
            Assert.DoesNotContain("secret", File.ReadAllText(Path.Combine(_fixture.Options.Storage, "settings.json")));
        }

        [Fact]
        public async Task LoginShowsTheMainMenusTabs()
        {
            Assert.True(await _loginAsync("secret"));

            var tab = await _onMainThreadAsync(() =>
            {
                ControlTrees.ScheduleInvalidation();
                return Task.FromResult(ControlTrees.Get(_window).FindElement(new Dictionary<string, string> { { "type", nameof(TabControl) } }));
            });

            Assert.NotNull(tab);
        }

        [Fact]
        public async Task ASyncDropsARowWhoseExpiryTimeHasPassed()
        {
            Assert.True(await _loginAsync("secret"));
            _serverStore.Save("shop", 1, 52, new System.Text.Json.Nodes.JsonObject { ["shop_name"] = "Expired", ["etime"] = 1000 }, _serverStore.NextStime());

            Assert.True(await _syncAsync());

            Assert.Equal(0L, await Database.Of(ConsoleStart.Wrapper).GetPersistentConnection().ExecuteScalarAsync<long>("SELECT COUNT(*) FROM shop WHERE id = 52"));
        }

        [Fact]
        public async Task FullSyncFillsTheAppsTables()
        {
            Assert.True(await _loginAsync("secret"));

            Assert.True(await _onMainThreadAsync(() => new SyncPage(_window).SyncAsync()));

            var name = await Database.Of(ConsoleStart.Wrapper).GetPersistentConnection().ExecuteScalarAsync<string>("SELECT account_user_name FROM account_user WHERE id = 7");
            Assert.Equal("anna", name);
            var shop_name = await Database.Of(ConsoleStart.Wrapper).GetPersistentConnection().ExecuteScalarAsync<string>("SELECT shop_name FROM shop WHERE id = 1");
            Assert.Equal("Corner shop", shop_name);
        }

        [Fact]
        public async Task ASyncBringsARowNewOnTheServerAndRemovesARowDeletedThere()
        {
            Assert.True(await _loginAsync("secret"));
            _serverStore.Save("shop", 1, 51, new System.Text.Json.Nodes.JsonObject { ["shop_name"] = "Closing soon" }, _serverStore.NextStime());
            Assert.True(await _syncAsync());
            var connection = Database.Of(ConsoleStart.Wrapper).GetPersistentConnection();
            Assert.Equal(1L, await connection.ExecuteScalarAsync<long>("SELECT COUNT(*) FROM shop WHERE id = 51"));

            _serverStore.Save("shop", 1, 50, new System.Text.Json.Nodes.JsonObject { ["shop_name"] = "Just opened" }, _serverStore.NextStime());
            _serverStore.Save("shop", 1, 51, new System.Text.Json.Nodes.JsonObject { ["is_deleted"] = 1 }, _serverStore.NextStime());
            Assert.True(await _syncAsync());

            Assert.Equal("Just opened", await connection.ExecuteScalarAsync<string>("SELECT shop_name FROM shop WHERE id = 50"));
            Assert.Equal(0L, await connection.ExecuteScalarAsync<long>("SELECT COUNT(*) FROM shop WHERE id = 51"));
        }

        [Fact]
        public async Task ARowEditedInTheAppAndSyncedShowsOnTheServer()
        {
            Assert.True(await _loginAsync("secret"));
            Assert.True(await _syncAsync());

            var shop = ConsoleStart.Wrapper.Get<ShopService>().GetById((ServerIdentifier)1, (RowIdentifier)1);
            shop.shop_name = "Corner shop, renamed";
            await shop.SaveAsync();
            Assert.True(await _syncAsync());

            Assert.Equal("Corner shop, renamed", _serverStore.Get("shop", 1, 1).Content["shop_name"]?.ToString());
        }

        [Fact]
        public async Task APhotoQueuedInTheAppIsUploadedToTheServer()
        {
            Assert.True(await _loginAsync("secret"));
            var photo = Path.Combine(Path.GetTempPath(), "alvitia-tests-photo-" + Guid.NewGuid().ToString("N") + ".png");
            using (var bitmap = new SKBitmap(8, 8))
            {
                bitmap.Erase(SKColors.Orange);
                using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
                File.WriteAllBytes(photo, data.ToArray());
            }
            var bytes = File.ReadAllBytes(photo);

            string guid = null;
            await QueueFileHandler.Get(_window, (ServerIdentifier)1).InsertAssetAsync(new PhotoFile { FullPath = photo, Comment = "shelf" }, null, row =>
            {
                guid = row.guid;
                return Task.CompletedTask;
            });
            Assert.NotNull(guid);
            Assert.True(await _syncAsync());

            Assert.Equal(bytes, _serverStore.FileByGuid("file", guid));
        }

        [Fact]
        public async Task AConfirmDialogWaitsForTheUsersAnswer()
        {
            var answer = new TaskCompletionSource<bool>();
            await _onMainThreadAsync(() =>
            {
                Dialogs.OpenConfirmDialog(new ConfirmDialogParameters(_window) { Title = "Visit", Message = "Delete the visit?", ButtonConfirm = "Delete", ButtonCancel = "Keep", HandleResult = r => answer.TrySetResult(r) });
                return Task.FromResult(true);
            });

            TextButton keep = null;
            for (var i = 0; i < 100 && keep == null && !answer.Task.IsCompleted; i++, await Task.Delay(50))
                keep = await _onMainThreadAsync(() => Task.FromResult(RootPageControl.FirstInstance.Descendants().OfType<TextButton>().FirstOrDefault(b => b.Text == "Keep")));
            if (keep != null)
                await _onMainThreadAsync(() => { keep.ClickedCommand.Execute(null); return Task.FromResult(true); });

            Assert.False(await answer.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public async Task AShopsPictureOnTheServerIsDownloadedToTheDevice()
        {
            var guid = Guid.NewGuid().ToString();
            var picture = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            _serverStore.PutFile("shop_asset", 1, guid + ".jpg", 0, guid, picture);
            _serverStore.Save("shop", 1, 60, new System.Text.Json.Nodes.JsonObject { ["shop_name"] = "With picture", ["shop_asset_guid"] = guid, ["in_app"] = 1 }, _serverStore.NextStime());
            Assert.True(await _loginAsync("secret"));

            Assert.True(await _syncAsync());

            Assert.Equal(picture, File.ReadAllBytes(ConsoleStart.Wrapper.Get<FilePathHelper>().FullPath_Guid<ShopAssetModel>(guid)));
        }

        [Fact]
        public async Task AServerConfigValueReachesTheSettingsAsTheServerSentIt()
        {
            _serverStore.PutConfig("legal.valid_from", "2026-12-13T10:00:00");
            Assert.True(await _loginAsync("secret"));

            Assert.True(await _syncAsync());

            Assert.Equal("2026-12-13T10:00:00", (string)ConsoleStart.Wrapper.Settings().Get("legal.valid_from"));
        }

        [Fact]
        public async Task AQueuedFileIsSentInChunksOfTheChunkSizeSetting()
        {
            Assert.True(await _loginAsync("secret"));
            var server = ConsoleStart.Wrapper.Get<ServerService>().GetById((ServerIdentifier)1);
            var queued = Path.Combine(QueueFileHandler.Get(_window, server.ServerId).GetDirectoryQueued(), "9001.jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(queued));
            File.WriteAllBytes(queued, new byte[20000]);
            ConsoleStart.Wrapper.SetSyncChunkUploadChunkSize(8192);

            var diag = new SyncProcessGroupDiagnostics();
            var logger = new SyncLoggerCollection(_window, null).CreateChild(1);
            await new SyncService_UploadFile(_window, server, new SyncProcessCancellation(), logger, SyncUploadQueueFileTable.File).ExecuteAsync(diag);

            var file = diag.Children.OfType<SyncUploadFileDiagnostics>().Single(d => d.Path == queued);
            Assert.Equal(3, file.Children.Count());
        }

        [Fact]
        public async Task AnOnlineDatabaseReadIsAnsweredFromTheServersRows()
        {
            Assert.True(await _loginAsync("secret"));
            _serverStore.Save("shop", 1, 40, new System.Text.Json.Nodes.JsonObject { ["shop_name"] = "Only online", ["shop_addr_city"] = "Graz" }, _serverStore.NextStime());

            var shops = new WebSource(ConsoleStart.Wrapper).GetService<ShopAdapter>();
            var by_id = await Task.Run(() => shops.GetById((ServerIdentifier)1, (RowIdentifier)40));
            var by_city = await Task.Run(() => shops.GetBy((ServerIdentifier)1, filter => filter["shop_addr_city"] = "Graz"));

            Assert.Equal("Only online", by_id?.shop_name);
            Assert.Equal(40L, (long)Assert.Single(by_city).id);
        }

        private static Task<bool> _changePasswordAsync(string old_password, string new_password) => _onMainThreadAsync(() =>
        {
            var page = new UserChangePasswordPage(_window, ConsoleStart.Wrapper.AuthenticationDetails.CurrentUser, old_password, null, () => { });
            var entries = ((Xamarin.Forms.StackLayout)((Xamarin.Forms.ScrollView)page.Content).Content).Children.OfType<TextEditControl>().ToList();
            entries[1].Text = new_password;
            entries[2].Text = new_password;
            return page.ChangeAsync();
        });

        [Fact]
        public async Task ChangePasswordOnTheServerTakesTheNewOneAtTheNextLogin()
        {
            Assert.True(await _loginAsync("secret"));
            try
            {
                Assert.True(await _changePasswordAsync("secret", "secret-2"));

                Assert.False(await _loginAsync("secret"));
                Assert.True(await _loginAsync("secret-2"));
            }
            finally
            {
                // the other tests log in with the first password
                if (await _loginAsync("secret-2"))
                    Assert.True(await _changePasswordAsync("secret-2", "secret"));
            }
        }

        /// <summary>
        /// A user of the stand-in with a company and role, synced to the app.
        /// </summary>
        private async Task _syncLinkUserAsync()
        {
            _serverStore.PutUser("linda", "linda-secret", new System.Text.Json.Nodes.JsonObject { ["user_company"] = "Acme", ["user_role"] = "Merchandiser" });
            Assert.True(await _loginAsync("secret"));
            Assert.True(await _syncAsync());
        }

        // the token the system that issues a link gives a user of this company and role
        private static string _linkToken(string company, string role)
        {
            var crypto = ConsoleStart.Wrapper.Get<ALVITIA.Crypto.ICryptographyService>();
            return crypto.SHA256(company.ToUpperInvariant()).Substring(0, 8) + crypto.SHA256(role.ToLowerInvariant()).Substring(0, 8);
        }

        // the app opened with a link: the start's way to the login page hands it to the edition's router
        private static async Task _routeLinkAsync(string url)
        {
            FormsApplication.LinkUrl = url;
            try
            {
                await _onMainThreadAsync(async () => { await LoginPage.NavigateToLoginPageAsync(_window); return true; });
            }
            finally
            {
                FormsApplication.LinkUrl = null;
            }
        }

        [Fact]
        public async Task ADeepLinkOpensThePostoolListOfItsShopForTheLinksUser()
        {
            await _syncLinkUserAsync();
            var shop = ConsoleStart.Wrapper.Get<ShopService>().GetById((ServerIdentifier)1, (RowIdentifier)1);
            Assert.NotNull(shop);

            // the app started again on its storage with a link, as App.Console --link starts it (its one-time start stays as it is)
            var first_app = ConsoleFormsApp.Application;
            Program.Start(ConsoleOptions.Parse(new[] { "--edition", _fixture.Options.Edition, "--storage", _fixture.Options.Storage,
                "--link", "alvitia://open?page=postool&shop_id=1&user_name=linda&token=" + _linkToken("Acme", "Merchandiser") }));
            IWindowContext window = null;
            PostoolListPage page = null;
            try
            {
                for (var i = 0; i < 300 && page == null; i++, await Task.Delay(100))
                {
                    var current = (window = ConsoleFormsApp.Application?.MainPage as RootPageControl)?.GetCurrentPage();
                    // a first start asks for the language before it goes on
                    if (current is UserLanguagePage language_page)
                        await _onMainThreadAsync(() => { language_page.Choose("EN"); return Task.FromResult(true); });
                    page = current as PostoolListPage;
                }
            }
            finally
            {
                FormsApplication.LinkUrl = null;
                Xamarin.Forms.Application.Current = first_app;
                ConsoleStart.Wrapper.Settings().Remove(StandardSettings.Language);
            }
            Assert.NotNull(page);
            // the page's menu is the one of its shop
            Assert.Same(await _onMainThreadAsync(() => MenuDefinition_Shop.GetAsync(window, shop)), await _onMainThreadAsync(page.GetMenuAsync));
            Assert.Equal("linda", ConsoleStart.Wrapper.AuthenticationDetails.CurrentUser.user_name_default);
            // the server is not sent the previous user's password in linda's name
            Assert.Null(ConsoleStart.Wrapper.AuthenticationDetails.CurrentPassword);
        }

        [Fact]
        public async Task ADeepLinkWithAnotherRolesTokenIsRefused()
        {
            await _syncLinkUserAsync();
            var exit = new TaskCompletionSource<bool>();
            var platform_exit = Platform.ExitHandler;
            // the refusal ends the app (the console app's process); here the platform's exit only reports it
            Platform.ExitHandler = () => exit.TrySetResult(true);
            try
            {
                await _routeLinkAsync("alvitia://open?page=postool&shop_id=1&user_name=linda&token=" + _linkToken("Acme", "admin"));
                Assert.Same(exit.Task, await Task.WhenAny(exit.Task, Task.Delay(30000)));
            }
            finally
            {
                Platform.ExitHandler = platform_exit;
            }

            Assert.IsType<LoginPage>(await _onMainThreadAsync(() => Task.FromResult(_window.GetCurrentPage())));
        }

        [Fact]
        public async Task LogoutLeadsBackToTheLoginPage()
        {
            Assert.True(await _loginAsync("secret"));

            await _onMainThreadAsync(async () =>
            {
                await LogoutHelper.LogoutAsync(_window);
                return true;
            });

            Assert.IsType<LoginPage>(_window.GetCurrentPage());
        }
    }
}
