using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Skia;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ALVITIA.PlatformConsole
{
    /// <summary>
    /// Xamarin.Forms' services of the LinuxConsole platform: the main thread is
    /// <see cref="ConsoleMainThread"/>, timers and the animation ticker post to it, the
    /// application's store is a folder, and views are measured by their Skia renderers
    /// (<see cref="ConsoleSkia"/>).
    /// </summary>
    public class ConsolePlatformServices : IPlatformServices
    {
        public const string PlatformName = "LinuxConsole";

        private static readonly HttpClient _http = new HttpClient();
        private readonly string _store_directory;

        public ConsolePlatformServices(string store_directory)
        {
            _store_directory = store_directory;
        }

        public bool IsInvokeRequired => ConsoleMainThread.IsInvokeRequired;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => PlatformName;

        public void BeginInvokeOnMainThread(Action action) => ConsoleMainThread.BeginInvokeOnMainThread(action);

        public Ticker CreateTicker() => new ConsoleTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>
        /// The sizes of Xamarin.Forms' Android platform (in device-independent units).
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        /// <summary>
        /// A console has no system colours: every name is unknown.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new ConsoleIsolatedStorageFile(_store_directory);

        /// <summary>
        /// A console has no browser to hand the address to: it is written out for the person.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("Open: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
            ConsoleMainThread.Stop();
            Environment.Exit(0);
        }

        /// <summary>
        /// A view drawn by its own Skia renderer is measured by it (as the web platform measures
        /// through its renderers); Xamarin.Forms' text views, which ALVITIAForms draws with no renderer of
        /// their own, measure their text at the font size (0.6 em a character, 1.2 em a line);
        /// other views ask for their width and height requests.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var renderer = view.ToElementModel().GetRenderer();
            if (renderer != null && !(renderer is SkiaViewRenderer))
            {
                var width_specified = !double.IsPositiveInfinity(widthConstraint) && widthConstraint >= 0;
                var height_specified = !double.IsPositiveInfinity(heightConstraint) && heightConstraint >= 0;
                var result = renderer.GetDesiredSizeRequest(width_specified ? (int)widthConstraint : -1, height_specified ? (int)heightConstraint : -1, width_specified, height_specified);
                return new SizeRequest(result.Request, result.Minimum == Size.Zero ? result.Request : result.Minimum);
            }

            string text = null;
            double font_size = 14;
            switch (view)
            {
                case Label label:
                    text = label.Text;
                    font_size = label.FontSize;
                    break;
                case Button button:
                    text = button.Text;
                    font_size = button.FontSize;
                    break;
                case InputView input:
                    text = input.Text ?? (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder;
                    font_size = (input as Entry)?.FontSize ?? (input as Editor)?.FontSize ?? font_size;
                    break;
            }
            if (text == null)
                return new SizeRequest(new Size(Math.Max(view.WidthRequest, 0), Math.Max(view.HeightRequest, 0)));

            var lines = text.Split('\n');
            var width = 0.0;
            foreach (var line in lines)
                width = Math.Max(width, line.Length * font_size * 0.6);
            var line_count = lines.Length;
            if (!double.IsPositiveInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint)
            {
                line_count += (int)Math.Ceiling(width / widthConstraint) - 1;
                width = widthConstraint;
            }
            return new SizeRequest(new Size(width, line_count * font_size * 1.2), new Size(Math.Min(width, font_size), font_size * 1.2));
        }

        /// <summary>
        /// Animations' clock: while enabled, it signals every 16 ms on the main thread. As on the
        /// phone (PlatformAndroid's MockAndroidTicker), the app runs with system animations off,
        /// so an animation jumps to its end.
        /// </summary>
        private sealed class ConsoleTicker : Ticker
        {
            private Timer _timer;

            public override bool SystemEnabled => false;

            protected override void EnableTimer()
            {
                _timer ??= new Timer(_ => ConsoleMainThread.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }
    }
}
