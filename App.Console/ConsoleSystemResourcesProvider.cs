using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ALVITIA.PlatformConsole
{
    /// <summary>
    /// The system text styles (<c>Device.Styles</c>) of the console platform, at the named sizes
    /// of <see cref="ConsolePlatformServices"/>.
    /// </summary>
    public class ConsoleSystemResourcesProvider : ISystemResourcesProvider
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
}
