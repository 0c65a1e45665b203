using System;
using System.Collections.Generic;
using System.IO;
using Mono.Options;
using Xamarin.Forms;

namespace ALVITIA.PlatformConsole
{
    /// <summary>
    /// The command line of the console start.
    /// </summary>
    public sealed class ConsoleOptions
    {
        /// <summary>
        /// The edition: the namespace of a BuildConfig_Local (e.g. demo_valteria).
        /// </summary>
        public string Edition { get; set; }

        /// <summary>
        /// The port the test server listens on; 0 starts none.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// The folder the app keeps its database, settings and files in.
        /// </summary>
        public string Storage { get; set; }

        /// <summary>
        /// When set, the base and API URL of every server (e.g. the server stand-in).
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// The UI-test mode of the framework (<c>Platform.TestMode</c>): confirm dialogs answer yes
        /// at once, setup pages and file downloads are skipped.
        /// </summary>
        public bool TestMode { get; set; }

        public Size WindowSize { get; set; } = new Size(1280, 800);

        /// <summary>
        /// The link the app is opened with (a phone's opening intent's data), e.g.
        /// <c>alvitia://open?page=postool&amp;shop_id=1&amp;user_name=NAME&amp;token=TOKEN</c>.
        /// </summary>
        public string Link { get; set; }

        public static OptionSet CreateOptionSet(ConsoleOptions o) => new OptionSet
        {
            { "edition=", "the edition (namespace of a BuildConfig_Local, e.g. demo_valteria)", v => o.Edition = v },
            { "port=", "port of the test server (/ping, /expression/<code>, /exit)", (int v) => o.Port = v },
            { "storage=", "folder of the app's database, settings and files", v => o.Storage = v },
            { "server=", "URL every server's requests go to, e.g. http://127.0.0.1:5080/", v => o.Server = v },
            { "test-mode", "the framework's UI-test mode (dialogs answered at once)", v => o.TestMode = v != null },
            { "window=", "window size WIDTHxHEIGHT (default 1280x800)", v => o.WindowSize = _parseSize(v) },
            { "link=", "the link the app is opened with, e.g. alvitia://open?page=postool&shop_id=1&user_name=NAME&token=TOKEN", v => o.Link = v },
        };

        /// <summary>
        /// Parses the command line; throws <see cref="OptionException"/> on a missing or wrong option.
        /// </summary>
        public static ConsoleOptions Parse(IEnumerable<string> args)
        {
            var o = new ConsoleOptions();
            var rest = CreateOptionSet(o).Parse(args);
            if (rest.Count > 0)
                throw new OptionException("unknown argument: " + rest[0], rest[0]);
            if (string.IsNullOrEmpty(o.Edition))
                throw new OptionException("--edition is missing", "edition");
            if (string.IsNullOrEmpty(o.Storage))
                throw new OptionException("--storage is missing", "storage");
            o.Storage = Path.GetFullPath(o.Storage);
            return o;
        }

        private static Size _parseSize(string value)
        {
            var parts = value.Split('x');
            if (parts.Length != 2 || !double.TryParse(parts[0], out var width) || !double.TryParse(parts[1], out var height) || width <= 0 || height <= 0)
                throw new OptionException("--window takes WIDTHxHEIGHT, e.g. 1280x800", "window");
            return new Size(width, height);
        }
    }
}
