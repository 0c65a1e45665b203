using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.PlatformConsole;
using ALVITIA.Retail;
using ALVITIA.Retail.Adapters;
using ALVITIA.Retail.Tourplanner.Pages;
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

        private static IWindowContext _window => ConsoleAppFixture.Window;

        private static Task<T> _onMainThreadAsync<T>(Func<Task<T>> action) => ConsoleAppFixture.OnMainThreadAsync(action);

        /// <summary>
        /// Signs in on the login page (where a logout leads) by its entries and button; true when
        /// the main page follows, false when the page shows an error.
        /// </summary>
        private async Task<bool> _loginAsync(string password, string user_name = "demo")
        {
            await _fixture.FirstStartAsync();
            await _onMainThreadAsync(async () => { await LoginPage.NavigateToLoginPageAsync(_window); return true; });
            var page = await ConsoleAppFixture.PageAsync<LoginPage>();
            await ConsoleAppFixture.TypeAsync("entry-user", user_name);
            await ConsoleAppFixture.TypeAsync("entry-password", password);
            await ConsoleAppFixture.ClickAsync("login");
            for (var i = 0; i < 600; i++, await Task.Delay(100))
            {
                if (_window.GetCurrentPage() != page)
                    return true;
                if (!string.IsNullOrEmpty((await ConsoleAppFixture.FindAsync<TextControl>(t => t.TextColorNormal == Xamarin.Forms.Color.Red))?.Text))
                    return false;
            }
            throw new TimeoutException("the login did not end");
        }

        /// <summary>
        /// Opens the sync page from the side menu and taps "sync now"; true when the sync is done
        /// without failures.
        /// </summary>
        private static async Task<bool> _syncAsync()
        {
            await ConsoleAppFixture.ClickAsync((await ConsoleAppFixture.FindAsync<TextButton>(b => b.Text?.EndsWith("synchronization") == true, true)).Text, true);
            await ConsoleAppFixture.PageAsync<SyncPage>();
            var button = await ConsoleAppFixture.FindAsync<TextButton>(b => b.Text == "sync now");
            await ConsoleAppFixture.ClickAsync("sync now");
            for (var i = 0; i < 1800 && !button.IsEnabled; i++)
                await Task.Delay(100);
            return (await ConsoleAppFixture.FindAsync<TextControl>(t => t.Text == "sync done")) != null;
        }

        [Fact]
        public async Task AFirstStartThroughTheScreensEndsInASyncedShopList()
        {
            // the verification learnt the user's server from the account server's list, and the user
            // there, whom the first start stored for the next one
            Assert.True((await _fixture.FirstStartAsync()).TryGetServerSpecificUser((ServerIdentifier)1, out var on_server_1));
            Assert.Equal("demo", on_server_1.user_names.First());
            Assert.False(await _loginAsync("guess"));
            Assert.True(await _loginAsync("secret"));
            Assert.Equal("demo", ConsoleStart.Wrapper.AuthenticationDetails.CurrentUser.user_name_default);

            Assert.True(await _syncAsync());

            Assert.Equal("anna", await Database.Of(ConsoleStart.Wrapper).GetPersistentConnection().ExecuteScalarAsync<string>("SELECT account_user_name FROM account_user WHERE id = 7"));
            await ConsoleAppFixture.ClickAsync("shops nearby", true);
            var shops = await ConsoleAppFixture.PageAsync<ShopSearchResultPage>();
            await ConsoleAppFixture.TypeAsync("search-bar-entry", "Corner");
            await _onMainThreadAsync(() => { shops.Descendants().OfType<SearchBarControl>().First().IconSearch.ClickedCommand.Execute(null); return Task.FromResult(true); });
            long[] ids = null;
            for (var i = 0; i < 300 && !(ids?.Length > 0); i++, await Task.Delay(100))
                ids = (await ConsoleAppFixture.FindAsync<ListBaseControl>(l => true)).GetItems().OfType<TableItem<ShopModel>>().Select(item => (long)item.Payload.id).ToArray();
            // the user's shop ("Corner shop", or its name as another test changed it)
            Assert.Equal(new[] { 1L }, ids);
        }

        [Fact]
        public async Task TheNextStartOnTheSameStorageOpensTheLoginPageForTheDeviceUserAndItsPassword()
        {
            // the first start alone (no prepared database, no sync) left the device user
            Assert.Equal("demo", (await _fixture.FirstStartAsync()).user_name_default);

            var again = _fixture.StartAgain();
            // the first page's checks: the login page, where the device user's name and stored password sign in offline
            Assert.True(Authentication.UserHasCompleteProfile(again) && DatabaseSetup.HasValidDatabase(again));
            Assert.Equal("demo", again.AuthenticationDetails.DeviceUser.user_name_default);
            // the servers the account server listed, and the user on them
            Assert.Contains(again.Get<ServerService>().GetAll(), s => s.ServerId == (ServerIdentifier)1);
            Assert.True(again.AuthenticationDetails.DeviceUser.TryGetServerSpecificUser((ServerIdentifier)1, out _));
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
        public async Task ALoggedInUsersRequestCarriesThePasswordInItsBodyNotInItsUrl()
        {
            Assert.True(await _loginAsync("secret"));
            var request = ZendHelper.BuildRequest(ConsoleStart.Wrapper, ConsoleStart.Wrapper.Get<ServerService>().GetById((ServerIdentifier)1), "app", "api", "ping");

            Assert.DoesNotContain("secret", request.FullUrl);
            using var response = await Task.Run(request.Post);
            Assert.True((bool)System.Text.Json.Nodes.JsonNode.Parse(response.ReadAsString())["is_password_correct"]);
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
        public async Task AServerWithSyncEnabledTakesTheRowsWhateverItsOtherFlags()
        {
            Assert.True(await _loginAsync("secret"));
            Assert.True(await _syncAsync());
            var synced = ConsoleStart.Wrapper.Get<ServerService>().GetById((ServerIdentifier)1);
            // flagged as estore_tallerel, norderio and pelnodex flag their servers: every flag set
            var server = new ALVITIA.Standard.Server(1, 0, 1, synced.TenantName, synced.SubtenantName, synced.ProjectName, _ => synced.GetServerBaseUrl(), null,
                true, true, true, true, true, System.Collections.Immutable.ImmutableArray<string>.Empty);
            var shop = ConsoleStart.Wrapper.Get<ShopService>().GetById((ServerIdentifier)1, (RowIdentifier)1);
            shop.shop_name = "Corner shop, sent to a flagged server";
            await shop.SaveAsync();

            await new SyncStep_UploadRow(new SyncLoggerCollection(_window, null), server).RunAsync(new SyncProcessCancellation(), new SyncStepDiagnostics());

            Assert.Equal("Corner shop, sent to a flagged server", _serverStore.Get("shop", 1, 1).Content["shop_name"]?.ToString());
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
        public async Task TheHooksOfTheRulesASyncBringsAreAllActiveAfterIt()
        {
            Assert.True(await _loginAsync("secret"));
            var code = string.Concat(new[] { "one", "two", "three" }.Select(name => $"SETHOOK(DICTNEW(\"event_name\", \"synced\", \"hook_name\", \"{name}\"), $event_name == \"synced\");\n"));
            _serverStore.Save("expression_function", 1, 70, new System.Text.Json.Nodes.JsonObject { ["expression_function_name"] = "hooks", ["expression_function_module"] = "app", ["expression_function_code"] = code, ["in_app"] = 1 }, _serverStore.NextStime());
            try
            {
                Assert.True(await _syncAsync());

                // each hook registers from a task of its own
                var hooks = ConsoleStart.Wrapper.Get<ALVITIA.Expressions.ExpressionHookService>();
                var synced = Array.Empty<string>();
                for (var i = 0; i < 100 && synced.Length < 3; i++, await Task.Delay(50))
                    synced = hooks.GetHooks(("event_name", v => v == "synced")).Select(h => h.GetConfig("hook_name").ToString()).OrderBy(n => n).ToArray();
                Assert.Equal(new[] { "one", "three", "two" }, synced);
            }
            finally
            {
                _serverStore.Save("expression_function", 1, 70, new System.Text.Json.Nodes.JsonObject { ["is_deleted"] = 1 }, _serverStore.NextStime());
                Assert.True(await _syncAsync());
            }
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

        /// <summary>
        /// Opens the change of the password from the side menu, types the new one twice and taps
        /// the page's button; true when the page goes back.
        /// </summary>
        private static async Task<bool> _changePasswordAsync(string new_password)
        {
            await ConsoleAppFixture.ClickAsync("change password", true);
            return await _changePasswordOnThePageAsync(await ConsoleAppFixture.PageAsync<UserChangePasswordPage>(), new_password);
        }

        private static async Task<bool> _changePasswordOnThePageAsync(UserChangePasswordPage page, string new_password)
        {
            await ConsoleAppFixture.TypeAsync("entry-new", new_password);
            await ConsoleAppFixture.TypeAsync("entry-repeat", new_password);
            await ConsoleAppFixture.ClickAsync("change password");
            for (var i = 0; i < 600 && _window.GetCurrentPage() == page; i++)
                await Task.Delay(100);
            return _window.GetCurrentPage() != page;
        }

        [Fact]
        public async Task AnExpiredPasswordIsShownAndLeadsToItsChangeBeforeTheMainPage()
        {
            _serverStore.PutUser("erik", "erik-secret", new System.Text.Json.Nodes.JsonObject { ["user_pass_is_expired"] = 1 });
            Assert.True(await _loginAsync("erik-secret", "erik"));

            var page = await ConsoleAppFixture.PageAsync<UserChangePasswordPage>();
            Assert.NotNull(await ConsoleAppFixture.FindAsync<TextControl>(t => t.Text == "your password has expired"));
            await ConsoleAppFixture.ClickAsync("ok", true);
            Assert.True(await _changePasswordOnThePageAsync(page, "erik-new"));

            await ConsoleAppFixture.PageAsync<HomePage>();
            Assert.True(Store.CheckPassword(_serverStore.FindUser("erik"), "erik-new"));
        }

        [Fact]
        public async Task ChangePasswordOnTheServerTakesTheNewOneAtTheNextLogin()
        {
            Assert.True(await _loginAsync("secret"));
            try
            {
                Assert.True(await _changePasswordAsync("secret-2"));

                Assert.False(await _loginAsync("secret"));
                Assert.True(await _loginAsync("secret-2"));
            }
            finally
            {
                // the other tests log in with the first password
                if (await _loginAsync("secret-2"))
                    Assert.True(await _changePasswordAsync("secret"));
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

        // the window's page once it is a T
        private static async Task<T> _pageAsync<T>() where T : BasePageControl
        {
            for (var i = 0; i < 300; i++, await Task.Delay(100))
                if (_window.GetCurrentPage() is T page)
                    return page;
            throw new TimeoutException(typeof(T).Name + " did not come, the page is " + _window.GetCurrentPage());
        }

        // the window's element (page, dialogs, menu) once there is one
        private static async Task<T> _elementAsync<T>(Func<T, bool> match) where T : Xamarin.Forms.Element
        {
            for (var i = 0; i < 300; i++, await Task.Delay(100))
            {
                var found = await _onMainThreadAsync(() => Task.FromResult(RootPageControl.FirstInstance.Descendants().OfType<T>().FirstOrDefault(match)));
                if (found != null)
                    return found;
            }
            throw new TimeoutException(typeof(T).Name + " did not come");
        }

        // what a tap on the button runs
        private static Task _tapAsync(TextButton button) => _onMainThreadAsync(() => { button.ClickedCommand.Execute(null); return Task.FromResult(true); });

        [Fact]
        public async Task CheckOutFromACheckedInVisitsActionsWarnsOfARequiredActionAndEndsOnTheToDoList()
        {
            _serverStore.Save("visit", 1, 80, new System.Text.Json.Nodes.JsonObject { ["visit_shop_id"] = 1 }, _serverStore.NextStime());
            _serverStore.Save("visit_action", 1, 81, new System.Text.Json.Nodes.JsonObject { ["visit_action_visit_id"] = 80, ["visit_action_is_required"] = 1, ["visit_action_type"] = "TEXT", ["visit_action_command"] = "Count the shelves" }, _serverStore.NextStime());
            Assert.True(await _loginAsync("secret"));
            Assert.True(await _syncAsync());
            var visit = ConsoleStart.Wrapper.Get<VisitService>().GetById((ServerIdentifier)1, (RowIdentifier)80);

            await _onMainThreadAsync(() => { ((IRolloutViewModel)new VisitFormViewModel(visit)).OpenRolloutStartPage(_window); return Task.FromResult(true); });
            await _pageAsync<FormCheckinPage>();
            await _tapAsync(await _elementAsync<TextButton>(b => b.Text == "#form checkin button checkin".Translate()));
            var actions = await _pageAsync<FormActionListPage>();
            var list = await _elementAsync<ListPageControl>(l => l.Source?.OfType<NonTableItem<RolloutDummyCheckoutAction>>().Any() == true);
            await _onMainThreadAsync(() => { list.SendViewValue(list.Source.OfType<NonTableItem<RolloutDummyCheckoutAction>>().Single()); return Task.FromResult(true); });
            var warning = await _elementAsync<ConfirmDialog>(d => d.Descendants().OfType<TextControl>().Any(t => t.Text == "#form checkout warning not everything edited".Translate()));
            Assert.Same(actions, _window.GetCurrentPage());
            await _tapAsync(await _onMainThreadAsync(() => Task.FromResult(warning.Descendants().OfType<TextButton>().Single(b => b.Text == "#ok".Translate()))));
            await _pageAsync<FormCheckoutPage>();
            await _tapAsync(await _elementAsync<TextButton>(b => b.Text == "#form checkout button ok".Translate()));

            // the to-do update shows the list and stays behind it
            await _pageAsync<TodoListPage>();
            await Task.Delay(1000);
            Assert.IsType<TodoListPage>(_window.GetCurrentPage());
        }

        [Fact]
        public async Task TheMassPickupButtonOfTheMaterialsOpensAPageShowingThePickupControl()
        {
            Assert.True(await _loginAsync("secret"));
            Assert.True(await _syncAsync());
            var shop = ConsoleStart.Wrapper.Get<ShopService>().GetById((ServerIdentifier)1, (RowIdentifier)1);
            await _onMainThreadAsync(() => { _window.GetNavigation().NavigateTo(new MaterialListPage(_window, shop)); return Task.FromResult(true); });
            var button = await _elementAsync<FloatingActionButtonControl>(b => b.StyleId == "button-pickup-barcode");

            await _onMainThreadAsync(async () => { await button.ClickedCommand.ExecuteAsync(); return true; });

            var page = await _pageAsync<MaterialMassPickupPage>();
            Assert.Single(await _onMainThreadAsync(() => Task.FromResult(page.Descendants().OfType<MaterialMassPickupControl>().ToList())));
        }

        /// <summary>
        /// The tour planner's first page: the tenant's button loads the tenant's data and opens the
        /// planner's main page, maximizing the window the console app draws the pages in; there a
        /// plan the server holds (its rollout's shops and tours, its starting point) opens from
        /// "Planung öffnen" and its planning runs from "Planung starten" until "Stop".
        /// </summary>
        [Fact]
        public async Task TheTourPlannersTenantButtonOpensItsMainPageWhereASavedPlanIsPlanned()
        {
            void put(string table, long id, string json) => _serverStore.Save(table, 1, id, (System.Text.Json.Nodes.JsonObject)System.Text.Json.Nodes.JsonNode.Parse(json), _serverStore.NextStime());
            put("operation_group", 60, "{\"operation_group_name\": \"Rollout Nord\", \"operation_group_tour_offset\": 2}");
            put("operation", 60, "{\"operation_group_id\": 60, \"operation_worktime_planned\": 60}");
            put("shop", 61, "{\"shop_id\": 61, \"shop_geo_lat\": 53.55, \"shop_geo_lng\": 9.99}");
            put("shop", 62, "{\"shop_id\": 62, \"shop_geo_lat\": 53.08, \"shop_geo_lng\": 8.8}");
            put("operation_shop", 61, "{\"operation_id\": 60, \"operation_shop_shop_id\": 61}");
            put("operation_shop", 62, "{\"operation_id\": 60, \"operation_shop_shop_id\": 62}");
            put("tourplanner_tour", 60, "{\"tourplanner_tour_operation_group_id\": 60, \"tourplanner_tour_title\": \"Tour 1\"}");
            put("tourplanner_plan", 60, "{\"tourplanner_plan_operation_group_id\": 60, \"tourplanner_plan_mode\": \"MANUAL\", \"tourplanner_plan_source\": \"APP\"}");
            put("tourplanner_startingpoint", 60, "{\"tourplanner_startingpoint_operation_group_id\": 60, \"tourplanner_startingpoint_tourplanner_plan_id\": 60, \"tourplanner_startingpoint_tourplanner_tour_id\": 60,"
                + " \"tourplanner_startingpoint_geo_lat\": 53.4, \"tourplanner_startingpoint_geo_lng\": 9.6, \"tourplanner_startingpoint_radius\": 300000, \"tourplanner_startingpoint_day_count\": 20}");
            Assert.True(await _loginAsync("secret"));
            var tenants = await _onMainThreadAsync(async () => await _window.GetNavigation().NavigateToAsync(new TourplannerSelectTenantPage(_window), NavigationFlags.Replace));
            var button = tenants.Descendants().OfType<TextButton>().First(b => b.Text == "SEG valteria");

            await _onMainThreadAsync(() =>
            {
                button.ClickedCommand.Execute(null);
                return Task.FromResult(true);
            });

            for (var i = 0; i < 600 && !(_window.GetCurrentPage() is TourplannerMain2Page); i++)
                await Task.Delay(100);
            Assert.IsType<TourplannerMain2Page>(_window.GetCurrentPage());

            // the welcome tab's button, then the load tab's
            await _tapAsync(await _elementAsync<TextButton>(b => b.Text == "Planung öffnen" && b.Parent is WelcomeTabView));
            await _tapAsync(await _elementAsync<TextButton>(b => b.Text == "Planung öffnen" && b.Parent is LoadPlanView));
            var plans = await _elementAsync<DataGridControl>(g => g.Parent is LoadPlanFromSaveView && g.Rows.GetRows().Any(r => r.RowContext is TourplannerPlanModel { id: (RowIdentifier)60 }));
            // what the plan's cell hands on at a double click
            await _onMainThreadAsync(() => { plans.SendDoubleClick(plans.Rows.GetRows().First(r => ((TourplannerPlanModel)r.RowContext).id == (RowIdentifier)60).RowContext); return Task.FromResult(true); });
            var rollout = (await _elementAsync<RolloutView>(v => v.Context.Rollout.Plan.id == (RowIdentifier)60)).Context.Rollout;
            var events_off_main_thread = await _onMainThreadAsync(() => Task.FromResult(new OffMainThreadEvents(rollout)));
            await _tapAsync(await _elementAsync<DesktopTextButton>(b => b.Text == "Planung starten"));
            await _elementAsync<TextControl>(t => t.Parent is RolloutExecRunningView && t.Text?.EndsWith(" von 1000") == true && !t.Text.StartsWith("0 "));
            await _tapAsync(await _elementAsync<DesktopTextButton>(b => b.Text == "Stop"));

            Assert.NotNull(await _elementAsync<RolloutExecIdleView>(v => v.IsVisible));
            // the planning's results reach the planner's grids, map and models on the main thread
            Assert.Empty(events_off_main_thread.Events);
        }

        /// <summary>
        /// Joins a rollout as its views do and keeps each event that reaches it off the app's main
        /// thread.
        /// </summary>
        private sealed class OffMainThreadEvents : RolloutObject
        {
            public readonly System.Collections.Concurrent.ConcurrentQueue<RolloutSpecialEvent> Events = new System.Collections.Concurrent.ConcurrentQueue<RolloutSpecialEvent>();

            public OffMainThreadEvents(Rollout rollout) : base(rollout)
            {
            }

            public override void ReceiveSpecialEvent(RolloutSpecialEvent e)
            {
                if (Xamarin.Forms.Device.IsInvokeRequired)
                    Events.Enqueue(e);
            }
        }

        /// <summary>
        /// A plan the server holds for a rollout it does not have cannot be read: opening it shows
        /// the error and its progress dialog closes.
        /// </summary>
        [Fact]
        public async Task AStoredPlanOfAnUnknownRolloutShowsTheErrorAndClosesItsProgressDialog()
        {
            _serverStore.Save("tourplanner_plan", 1, 71, (System.Text.Json.Nodes.JsonObject)System.Text.Json.Nodes.JsonNode.Parse("{\"tourplanner_plan_operation_group_id\": 99, \"tourplanner_plan_mode\": \"MANUAL\", \"tourplanner_plan_source\": \"APP\"}"), _serverStore.NextStime());
            Assert.True(await _loginAsync("secret"));
            var tenants = await _onMainThreadAsync(async () => await _window.GetNavigation().NavigateToAsync(new TourplannerSelectTenantPage(_window), NavigationFlags.Replace));
            await _tapAsync(tenants.Descendants().OfType<TextButton>().First(b => b.Text == "SEG valteria"));
            await _tapAsync(await _elementAsync<TextButton>(b => b.Text == "Planung öffnen" && b.Parent is WelcomeTabView));
            await _tapAsync(await _elementAsync<TextButton>(b => b.Text == "Planung öffnen" && b.Parent is LoadPlanView));
            var plans = await _elementAsync<DataGridControl>(g => g.Parent is LoadPlanFromSaveView && g.Rows.GetRows().Any(r => r.RowContext is TourplannerPlanModel { id: (RowIdentifier)71 }));
            await _onMainThreadAsync(() => { plans.SendDoubleClick(plans.Rows.GetRows().First(r => ((TourplannerPlanModel)r.RowContext).id == (RowIdentifier)71).RowContext); return Task.FromResult(true); });

            var error = await _elementAsync<ConfirmDialog>(d => d.Descendants().OfType<TextControl>().Any(t => t.Text?.Contains("operation_group") == true));
            var open = true;
            for (var i = 0; i < 100 && open; i++, await Task.Delay(100))
                open = await _onMainThreadAsync(() => Task.FromResult(_window.GetNavigation().HasDialog(d => d is ProgressDialog2)));
            await _tapAsync(error.Descendants().OfType<TextButton>().First(b => b.IsVisible));
            Assert.False(open);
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

        [Fact]
        public async Task ACommentSentOnATicketsEditPageIsStoredAndSaveChangesGoesBack()
        {
            Assert.True(await _loginAsync("secret"));
            T row<T>(Func<ModelParameters, T> create) where T : Model => create(TableInstance.Create(ConsoleStart.Wrapper, (ServerIdentifier)1));
            var type = row(p => new TicketListTypeIssueModel(p) { ticket_type_issue_name = "REPAIR", ticket_type_issue_has_comments = 1 });
            var form = row(p => new TicketFormModel(p) { ticket_form_title = "Repair" });
            var field = row(p => new TicketFieldModel(p) { ticket_field_name = "ticket_issue_description", ticket_field_type = "TEXT-MULTILINE" });
            var form_data = row(p => new TicketFormDataModel(p) { ticket_form_data_ticket_form_id = form.id, ticket_form_data_ticket_field_id = field.id, ticket_form_data_read_in_app = 1 });
            var status = row(p => new TicketStatusModel(p) { ticket_status_ticket_type_issue_id = type.id, ticket_status_ticket_form_id = form.id, ticket_status_is_first_status = 1 });
            var issue = row(p => new TicketIssueModel(p) { ticket_issue_ticket_status_id = status.id, ticket_issue_title = "Broken shelf" });
            foreach (Model model in new Model[] { type, form, field, form_data, status, issue })
                await model.SaveAsync();
            var list = _window.GetCurrentPage();
            await _onMainThreadAsync(async () => { await _window.GetNavigation().NavigateToAsync(new TicketIssueEditPage(_window, null, issue)); return true; });
            async Task<TElement> find<TElement>(Func<TElement, bool> which) where TElement : Xamarin.Forms.Element
            {
                for (var i = 0; i < 200; i++, await Task.Delay(50))
                    if (await _onMainThreadAsync(() => Task.FromResult(RootPageControl.FirstInstance.Descendants().OfType<TElement>().FirstOrDefault(which))) is TElement found)
                        return found;
                throw new TimeoutException("not on the page");
            }
            async Task tap(TextButton button) => await _onMainThreadAsync(() => { button.ClickedCommand.Execute(null); return Task.FromResult(true); });

            await tap(await find<TextButton>(b => b.Text == "#ticket_comment button add show".Translate()));
            var editor = await find<TextEditMultilineControl>(e => e.Placeholder == "#ticket_comment_text placeholder".Translate() && e.IsVisible);
            await _onMainThreadAsync(() => Task.FromResult(editor.Text = "shelf fixed"));
            await tap(await find<TextButton>(b => b.Text == "#ticket_comment button add send".Translate()));
            for (var i = 0; i < 200 && ConsoleStart.Wrapper.Get<TicketCommentService>().GetBy(c => c.ticket_comment_ticket_issue_id == issue.id).Count == 0; i++)
                await Task.Delay(50);
            await tap(await find<TextButton>(b => b.StyleId == "button_save"));
            for (var i = 0; i < 200 && _window.GetCurrentPage() != list; i++)
                await Task.Delay(50);

            Assert.Equal("Shelf fixed", Assert.Single(ConsoleStart.Wrapper.Get<TicketCommentService>().GetBy(c => c.ticket_comment_ticket_issue_id == issue.id)).ticket_comment_text);
            Assert.Same(list, _window.GetCurrentPage());
        }
    }
}
