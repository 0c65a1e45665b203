using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Types a serial number by hand: an entry (upper case) with the control's current text; OK
    /// writes the text into the control, cancel leaves it as it was.
    /// </summary>
    public sealed class SerialTextEditDialog : DialogControl
    {
        public SerialTextEditDialog(IWindowContext window_context, SerialTextEditControl control, string title, string message, string text, string placeholder, string text_ok, string text_cancel)
            : base(window_context, title)
        {
            var entry = new Entry { Text = text ?? string.Empty, Placeholder = placeholder?.Translate(), Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter) };
            var layout = new StackLayout { Padding = new Thickness(10), Spacing = 10 };
            if (!string.IsNullOrEmpty(message))
            {
                layout.Children.Add(new TextControl(window_context) { Text = message, LineBreakMode = LineBreakMode.WordWrap });
            }
            layout.Children.Add(entry);
            layout.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new TextButton(window_context)
                    {
                        Text = text_cancel,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ClickedCommand = new Command(() => _window_context.GetNavigation().CloseDialog(this)),
                    },
                    new TextButton(window_context)
                    {
                        Text = text_ok,
                        ColorType = ColorType.Accent,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ClickedCommand = new Command(() =>
                        {
                            control.Text = (entry.Text ?? string.Empty).Trim().ToUpperInvariant();
                            _window_context.GetNavigation().CloseDialog(this);
                        }),
                    },
                },
            });
            Content = layout;
        }
    }
}
