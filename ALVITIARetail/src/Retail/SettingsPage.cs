using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// The user's settings: the app's language, chosen from the edition's visible languages.
    /// </summary>
    public sealed class SettingsPage : PageControl
    {
        private readonly TextControl _text_language;

        public SettingsPage(IWindowContext window_context)
            : base(window_context, "#settings")
        {
            _text_language = new TextControl(window_context);
            var layout = new StackLayout { Padding = new Thickness(10), Spacing = 10 };
            layout.Children.Add(new TextControl(window_context) { Text = "#language".Translate(), FontAttributes = FontAttributes.Bold });
            layout.Children.Add(_text_language);
            foreach (var language in global::BuildConfig.Instance.VisibleLanguages.OrderBy(l => l))
            {
                layout.Children.Add(new TextButton(window_context)
                {
                    Text = language,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ClickedCommand = new Command(() => SetLanguage(language)),
                });
            }
            Content = new ScrollView { Content = layout };
            _showLanguage();
        }

        public void SetLanguage(string language)
        {
            _wrapper.SetLanguage(language);
            _showLanguage();
        }

        private void _showLanguage()
        {
            _text_language.Text = _wrapper.GetLanguage();
        }
    }
}
