using System;
using System.IO;
using Mono.Options;

namespace ALVITIA.PlatformConsole
{
    /// <summary>
    /// <c>App.Console --edition demo_valteria --port 5081 --storage /tmp/alvitia-app
    /// [--server http://127.0.0.1:5080/]</c>: starts the app on this machine and runs its main
    /// thread until the test server's /exit.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            ConsoleOptions options;
            try
            {
                options = ConsoleOptions.Parse(args);
                Start(options);
            }
            catch (OptionException e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("Usage: App.Console --edition NAME --port PORT --storage FOLDER [options]");
                ConsoleOptions.CreateOptionSet(new ConsoleOptions()).WriteOptionDescriptions(Console.Error);
                return 2;
            }

            ConsoleMainThread.Run();
            return 0;
        }

        /// <summary>
        /// Starts the app without taking the calling thread: the main-thread loop must run (in
        /// <see cref="Main"/> on the process's own thread, in a test on
        /// <see cref="ConsoleMainThread.StartThread"/>).
        /// </summary>
        public static void Start(ConsoleOptions options)
        {
            ConsoleStart.Start(options);
            ConsoleForms.Init(Path.Combine(options.Storage, "forms"), options.WindowSize);
            ConsoleFormsApp.Load(options);
        }
    }
}
