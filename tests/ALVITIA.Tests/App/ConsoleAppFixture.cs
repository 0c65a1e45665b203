using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ALVITIA.PlatformConsole;
using Xunit;

namespace ALVITIA.Tests.App
{
    /// <summary>
    /// The console start, run once in this process as App.Console's Main runs it, with the main
    /// thread on a thread of its own.
    /// </summary>
    public sealed class ConsoleAppFixture
    {
        public ConsoleOptions Options { get; }

        public ConsoleAppFixture()
        {
            Options = ConsoleOptions.Parse(new[]
            {
                "--edition", "demo_valteria",
                "--storage", Path.Combine(Path.GetTempPath(), "alvitia-tests-app-" + Guid.NewGuid().ToString("N")),
                "--server", "http://127.0.0.1:5999/",
                "--port", _freePort().ToString(),
            });
            ConsoleMainThread.StartThread();
            Program.Start(Options);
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
