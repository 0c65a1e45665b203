using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.PlatformConsole;
using Microsoft.AspNetCore.Builder;
using ServerStandIn;
using Xunit;

namespace ALVITIA.Tests.App
{
    /// <summary>
    /// The console start, run once in this process as App.Console's Main runs it, with the main
    /// thread on a thread of its own, its servers pointed at the server stand-in (stubs/server) with a
    /// user, an account row and a shop of its own (the user's), and no prepared database; then the
    /// device's first start through the screens' own buttons (<see cref="FirstStartAsync"/>).
    /// </summary>
    public sealed class ConsoleAppFixture
    {
        public ConsoleOptions Options { get; }

        public WebApplication Server { get; }

        public ConsoleAppFixture()
        {
            var server_store = Path.Combine(Path.GetTempPath(), "alvitia-tests-app-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(server_store);
            var seed = Path.Combine(server_store, "seed.json");
            File.WriteAllText(seed, "{\"users\": [{\"user_name\": \"demo\", \"password\": \"secret\", \"user_role\": \"admin\", \"shop_id\": 1}],"
                + " \"rows\": {\"account_user\": [{\"id\": 7, \"account_user_name\": \"anna\"}], \"shop\": [{\"id\": 1, \"server_id\": 1, \"shop_name\": \"Corner shop\"}]},"
                + " \"servers\": [{\"server_id\": 1, \"tenant_id\": 1, \"tenant_name\": \"SEG\", \"project_name\": \"valteria\"}]}");
            Server = ServerApp.Build(new[] { "--port", "0", "--store", server_store, "--seed", seed });
            Server.StartAsync().GetAwaiter().GetResult();

            Options = ConsoleOptions.Parse(new[]
            {
                "--edition", "demo_valteria",
                "--storage", Path.Combine(Path.GetTempPath(), "alvitia-tests-app-" + Guid.NewGuid().ToString("N")),
                "--server", Server.Urls.First() + "/",
                "--port", _freePort().ToString(),
            });
            // As in a process of its own: the app's window is the first root page, whatever window
            // tests before made.
            ALVITIA.Forms.RootPageControl.FirstInstance = null;
            ConsoleMainThread.StartThread();
            Program.Start(Options);
            SpinWait.SpinUntil(() => ConsoleFormsApp.Application != null, TimeSpan.FromSeconds(60));
            _first_start = new Lazy<Task<ALVITIA.Standard.IUser>>(_firstStartAsync);
        }

        private readonly Lazy<Task<ALVITIA.Standard.IUser>> _first_start;

        /// <summary>
        /// The new device's first start as its user goes through it (once; what logs in or
        /// navigates waits for it): the language, the user name and password at setup, the online
        /// verification, then, the server having no prepared database, the login page. Gives the
        /// device user it left, as the next start on the same storage finds it before any sync.
        /// </summary>
        public Task<ALVITIA.Standard.IUser> FirstStartAsync() => _first_start.Value;

        private async Task<ALVITIA.Standard.IUser> _firstStartAsync()
        {
            await PageAsync<UserLanguagePage>();
            await ClickAsync("EN");
            await PageAsync<AutoSetupPage>();
            await TypeAsync("entry-user", "demo");
            await TypeAsync("entry-password", "secret");
            await ClickAsync("next");
            await PageAsync<UserVerifyLoginPage>();
            await ClickAsync("login");
            await PageAsync<LoginPage>();
            return StartAgain().AuthenticationDetails.DeviceUser;
        }

        /// <summary>
        /// A new start as ConsoleStart makes it, on the same storage.
        /// </summary>
        public Wrapper StartAgain()
        {
            var again = new Wrapper();
            Assembly_Module_Retail.LoadAssemblies(again);
            again.Get<ALVITIA.Standard.IStoragePathService>().SetHasCustomDirectories(true);
            again.Get<ALVITIA.Standard.IStoragePathService>().SetInternalBaseDirectory(Options.Storage);
            return again;
        }

        public static IWindowContext Window => RootPageControl.FirstInstance;

        public static Task<T> OnMainThreadAsync<T>(Func<Task<T>> action)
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

        /// <summary>
        /// The window's current page once it is a <typeparamref name="T"/> (within two minutes).
        /// </summary>
        public static async Task<T> PageAsync<T>() where T : BasePageControl
        {
            for (var i = 0; i < 1200; i++, await Task.Delay(100))
                if (Window.GetCurrentPage() is T page)
                    return page;
            throw new TimeoutException($"{typeof(T).Name} did not come; the page is {Window.GetCurrentPage()?.GetType().Name}");
        }

        /// <summary>
        /// The first element of the current page (or the window, with its menu and dialogs) that matches.
        /// </summary>
        public static Task<T> FindAsync<T>(Func<T, bool> match, bool in_window = false) where T : Xamarin.Forms.Element =>
            OnMainThreadAsync(() => Task.FromResult(((Xamarin.Forms.Element)(in_window ? RootPageControl.FirstInstance : Window.GetCurrentPage())).Descendants().OfType<T>().FirstOrDefault(match)));

        /// <summary>
        /// Taps the button with the text (of the current page, or of the window).
        /// </summary>
        public static async Task ClickAsync(string text, bool in_window = false)
        {
            var button = await FindAsync<TextButton>(b => b.Text == text, in_window) ?? throw new InvalidOperationException($"no button '{text}' on {Window.GetCurrentPage()?.GetType().Name}");
            await OnMainThreadAsync(() => { button.ClickedCommand.Execute(null); return Task.FromResult(true); });
        }

        /// <summary>
        /// Types the text into the current page's entry of that automation id.
        /// </summary>
        public static async Task TypeAsync(string automation_id, string text)
        {
            var entry = await FindAsync<Xamarin.Forms.View>(v => (v.AutomationId == automation_id || v.StyleId == automation_id) && v is Xamarin.Forms.Entry or TextEditControl)
                ?? throw new InvalidOperationException($"no entry '{automation_id}' on {Window.GetCurrentPage()?.GetType().Name}");
            await OnMainThreadAsync(() => { if (entry is TextEditControl edit) edit.Text = text; else ((Xamarin.Forms.Entry)entry).Text = text; return Task.FromResult(true); });
        }

        private static int _freePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    [CollectionDefinition(nameof(ConsoleAppFixture))]
    public sealed class ConsoleAppCollection : ICollectionFixture<ConsoleAppFixture>
    {
    }
}
