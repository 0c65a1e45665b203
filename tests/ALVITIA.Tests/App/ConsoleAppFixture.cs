using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ALVITIA.PlatformConsole;
using Microsoft.AspNetCore.Builder;
using ServerStandIn;
using Xunit;

namespace ALVITIA.Tests.App
{
    /// <summary>
    /// The console start, run once in this process as App.Console's Main runs it, with the main
    /// thread on a thread of its own, its servers pointed at the server stand-in (stubs/server) with a
    /// user, an account row and a shop of its own.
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
            File.WriteAllText(seed, "{\"users\": [{\"user_name\": \"demo\", \"password\": \"secret\", \"user_role\": \"admin\"}],"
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
