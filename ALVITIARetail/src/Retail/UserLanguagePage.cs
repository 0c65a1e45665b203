using System;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// First start: the user picks the app's language from the edition's visible languages; the
    /// choice is stored and the start goes on through the callback.
    /// </summary>
    public sealed class UserLanguagePage : PageControl
    {
        private readonly Action _on_language_chosen;

        public UserLanguagePage(IWindowContext window_context, Action on_language_chosen)
            : base(window_context, "#language")
        {
            _on_language_chosen = on_language_chosen;
            var layout = new StackLayout { Padding = new Thickness(10), Spacing = 10 };
            foreach (var language in global::BuildConfig.Instance.VisibleLanguages.OrderBy(l => l))
            {
                layout.Children.Add(new TextButton(window_context)
                {
                    Text = language,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ClickedCommand = new Command(() => Choose(language)),
                });
            }
            Content = layout;
        }

        public void Choose(string language)
        {
            _wrapper.SetLanguage(language);
            _on_language_chosen?.Invoke();
        }
    }
}
