using System;
using System.IO;
using System.Linq;
using System.Threading;
using ALVITIA.PlatformAndroid;
using ALVITIA.PlatformConsole.Services;
using ALVITIA.Standard;
using Android.Content;
using Android.Nfc;
using Mono.Options;

namespace ALVITIA.Examples.AndroidHost
{
    /// <summary>
    /// <c>AndroidHost --port 5082 [--server http://127.0.0.1:5080/] [--storage /tmp/alvitia-android]
    /// [--link URL]</c>: does the Android host's part for the Android head on the host stand-in. It
    /// creates MainApplication and MainActivity and calls their lifecycle methods through
    /// Instrumentation, as Android launches the app, then serves the app's test server until /exit,
    /// and hands the activity the NFC tags given on standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string server = null, storage = null, link = null;
            var options = new OptionSet
            {
                { "port=", "port of the test server (/ping, /expression/<code>, /exit)", (int v) => port = v },
                { "server=", "URL every server's requests go to, e.g. http://127.0.0.1:5080/", v => server = v },
                { "storage=", "folder that holds the app's home (HOME) and temp folder (TMPDIR), with its database, settings and files", v => storage = v },
                { "link=", "the link the app is opened with (the opening intent's data)", v => link = v },
            };
            try
            {
                var rest = options.Parse(args);
                if (rest.Count > 0)
                    throw new OptionException("unknown argument: " + rest[0], rest[0]);
                if (port <= 0)
                    throw new OptionException("--port is missing", "port");
            }
            catch (OptionException e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("Usage: AndroidHost --port PORT [options]");
                options.WriteOptionDescriptions(Console.Error);
                return 2;
            }

            // The app keeps its files in the Personal folder (under the home folder) and the temp
            // folder (the stand-in's files, cache and external folders).
            if (storage != null)
            {
                foreach (var (variable, folder) in new[] { ("HOME", "home"), ("TMPDIR", "tmp") })
                {
                    var path = Path.Combine(Path.GetFullPath(storage), folder);
                    Directory.CreateDirectory(path);
                    Environment.SetEnvironmentVariable(variable, path);
                }
                Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            }

            var host = new global::Android.App.Instrumentation();
            var application = new MainApplication();
            // As App.Console's --server: kept in memory only.
            if (!string.IsNullOrEmpty(server))
                EntryPoint.Wrapper.Settings().Set(ServerService.ServerUrlOverride, server, new SettingsStorageParameters { Storage = SettingsStorage.UNKNOWN });
            host.CallApplicationOnCreate(application);

            var activity = new MainActivity();
            if (link != null)
                activity.Intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(link));
            host.CallActivityOnCreate(activity, null);
            host.CallActivityOnStart(activity);
            host.CallActivityOnResume(activity);

            // EntryPoint leaves the Console scope out on Android, so the wrapper has no test server.
            new TestServerService().Start(port);

            // Each line on standard input is an NFC tag held to the device: its id in hex, then its
            // techs (e.g. "04A1B2C3 android.nfc.tech.NfcA"); Android hands it to the activity in front.
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (parts.Length > 0)
                        host.CallActivityOnNewIntent(activity, new Intent(NfcAdapter.ActionTagDiscovered).PutExtra(NfcAdapter.ExtraTag, new Tag(Convert.FromHexString(parts[0]), parts.Skip(1).ToArray())));
                }
                catch (FormatException e)
                {
                    Console.Error.WriteLine("not a tag id in hex: " + parts[0] + ": " + e.Message);
                }
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
