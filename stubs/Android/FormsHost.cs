// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity and the platform services
// Forms.Init installs: Xamarin.Forms' main thread is the host's main looper (Android.OS.Looper),
// timers post to it, the application's store is a folder, and sizes come from the display metrics.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The system text styles (Device.Styles) at the platform's named sizes, as Forms.Init registers them.</summary>
    public sealed class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            dictionary[Device.Styles.BodyStyleKey] = _labelStyle(NamedSize.Body);
            dictionary[Device.Styles.TitleStyleKey] = _labelStyle(NamedSize.Title);
            dictionary[Device.Styles.SubtitleStyleKey] = _labelStyle(NamedSize.Subtitle);
            dictionary[Device.Styles.CaptionStyleKey] = _labelStyle(NamedSize.Caption);
            dictionary[Device.Styles.ListItemTextStyleKey] = _labelStyle(NamedSize.Default);
            dictionary[Device.Styles.ListItemDetailTextStyleKey] = _labelStyle(NamedSize.Small);
            return dictionary;
        }

        private static Style _labelStyle(NamedSize size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(Label.FontSizeProperty, Device.GetNamedSize(size, typeof(Label)));
            return style;
        }
    }

    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>The Forms application this activity shows.</summary>
        public Xamarin.Forms.Application FormsApplication { get; private set; }

        /// <summary>Xamarin.Forms' own lifecycle calls on its application (internal to Xamarin.Forms).</summary>
        private void _send(string method)
        {
            if (FormsApplication != null)
                typeof(Xamarin.Forms.Application).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(FormsApplication, null);
        }

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            FormsApplication = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.Current = application;
            application.DescendantAdded += (sender, e) => _render(e.Element);
            application.DescendantRemoved += (sender, e) =>
            {
                var renderer = e.Element is VisualElement visual ? Platform.GetRenderer(visual) : null;
                if (ReferenceEquals(renderer?.View?.Parent, Window.DecorView))
                    renderer.View.Detach();
                renderer?.Dispose();
            };
            _render(application);
            application.MainPage?.Layout(new Rectangle(0, 0, Device.Info?.ScaledScreenSize.Width ?? 0, Device.Info?.ScaledScreenSize.Height ?? 0));
        }

        /// <summary>
        /// As Xamarin.Forms' Android platform does for the views of its pages: each view counts as
        /// shown, and one whose renderer is registered (ExportRenderer) gets it, its native view laid
        /// out at the view's size; a view with effects and no renderer of its own gets the default
        /// one, so that its effects have a native view; a renderer's native view is attached to the
        /// activity's window. A view taken off a page loses its renderer.
        /// </summary>
        private void _render(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
                if (Platform.GetRenderer(visual) == null && (Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(visual, this)
                    ?? (visual is View view && view.Effects.Count > 0 ? new DefaultRenderer(this) : null)) is IVisualElementRenderer renderer)
                {
                    renderer.SetElement(visual);
                    // its native view is in the activity's window (ScrollViewRenderer_Android scrolls only then)
                    if (renderer.View != null && !renderer.View.IsAttachedToWindow)
                        renderer.View.Attach((global::Android.Views.ViewGroup)Window.DecorView);
                    if (visual.Width > 0 && visual.Height > 0)
                        renderer.UpdateLayout();
                    visual.SizeChanged += (sender, e) =>
                    {
                        if (Platform.GetRenderer(visual) == renderer)
                            renderer.UpdateLayout();
                    };
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                _render(child);
        }

        /// <summary>As Xamarin.Forms' activity: the back key goes to the application's page first, and only a press it leaves finishes the activity.</summary>
        public override void OnBackPressed()
        {
            if (FormsApplication?.MainPage?.SendBackButtonPressed() == true)
                return;
            base.OnBackPressed();
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            _send("SendStart");
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            _send("SendResume");
        }

        protected internal override void OnPause()
        {
            _send("SendSleep");
            base.OnPause();
        }
    }

    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        private readonly global::Android.Util.DisplayMetrics _metrics;

        public AndroidDeviceInfo(Context context)
        {
            _metrics = (context?.Resources ?? global::Android.Content.Res.Resources.System).DisplayMetrics;
            CurrentOrientation = _metrics.WidthPixels >= _metrics.HeightPixels ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(_metrics.WidthPixels, _metrics.HeightPixels);
        public override Size ScaledScreenSize => new Size(_metrics.WidthPixels / _metrics.Density, _metrics.HeightPixels / _metrics.Density);
        public override double ScalingFactor => _metrics.Density;
    }

    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient _http = new HttpClient();
        private readonly Context _context;
        private readonly Handler _main = new Handler(Looper.MainLooper);

        public AndroidPlatformServices(Context context) => _context = context;

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _main.Post(action);
        public Ticker CreateTicker() => new AndroidTicker(this);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>Xamarin.Forms' Android named sizes (in device-independent units).</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new AndroidIsolatedStorageFile(_context.FilesDir.AbsolutePath);
        public void OpenUriAction(Uri uri) => _context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void tick()
            {
                if (callback())
                    _main.PostDelayed(tick, (long)interval.TotalMilliseconds);
            }
            _main.PostDelayed(tick, (long)interval.TotalMilliseconds);
        }

        public void QuitApplication() => Looper.MainLooper.Quit();

        /// <summary>Views without a native control here ask for their requested size.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var renderer = Platform.GetRenderer(view);
            if (renderer != null && !(renderer is DefaultRenderer))
            {
                var px = renderer.GetDesiredSize((int)_context.ToPixels(widthConstraint), (int)_context.ToPixels(heightConstraint));
                return new SizeRequest(new Size(_context.FromPixels(px.Request.Width), _context.FromPixels(px.Request.Height)));
            }
            return new SizeRequest(new Size(Math.Max(view.WidthRequest, 0), Math.Max(view.HeightRequest, 0)));
        }

        private sealed class AndroidTicker : Ticker
        {
            private readonly AndroidPlatformServices _services;
            private bool _enabled;

            public AndroidTicker(AndroidPlatformServices services) => _services = services;

            protected override void EnableTimer()
            {
                _enabled = true;
                _services.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (_enabled)
                        SendSignals();
                    return _enabled;
                });
            }

            protected override void DisableTimer() => _enabled = false;
        }
    }

    /// <summary>The application's store: a folder.</summary>
    internal sealed class AndroidIsolatedStorageFile : IIsolatedStorageFile
    {
        private readonly string _root;

        public AndroidIsolatedStorageFile(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        private string _path(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(_path(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(_path(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(_path(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(_path(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            => Task.FromResult<Stream>(new FileStream(_path(path), mode, access, share));
    }
}
