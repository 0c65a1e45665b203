using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The app's name and version and the open source libraries it is built with, with their
    /// licences.
    /// </summary>
    public sealed class HelpLicensePage : PageControl, IPermissionsDisable
    {
        private static readonly (string Library, string Licence)[] _libraries =
        {
            ("Xamarin.Forms, Xamarin.Essentials", "MIT"),
            ("SkiaSharp, HarfBuzzSharp", "MIT"),
            ("Newtonsoft.Json", "MIT"),
            ("Markdig", "BSD-2-Clause"),
            ("NodaTime", "Apache-2.0"),
            ("Microsoft.Data.Sqlite, SQLitePCLRaw", "MIT / Apache-2.0"),
            ("SQLite", "Public Domain"),
            ("ZXing.Net", "Apache-2.0"),
        };

        public HelpLicensePage(IWindowContext window_context) : base(window_context, "#license")
        {
            IsDeserializable = false;

            var stack = new StackLayout { Padding = new Thickness(10), Spacing = 6 };
            stack.Children.Add(new TextControl(window_context) { Text = global::Platform.ApplicationDetails.AppTitleLong + " " + global::Platform.MSBuild.AppVersionBuild, FontAttributes = FontAttributes.Bold });
            stack.Children.Add(new TextControl(window_context) { Text = "#this app uses the following open source libraries:".Translate() });
            foreach (var (library, licence) in _libraries)
            {
                stack.Children.Add(new TextControl(window_context) { Text = $"{library}: {licence}" });
            }
            Content = new ScrollView { Content = stack };
        }
    }
}
