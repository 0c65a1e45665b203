using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A question-mark icon beside a header: tapping it shows the help text under its title. The
    /// icon takes the given color (hex, "#rrggbb"), else grey.
    /// </summary>
    public sealed class HelpIconButton : IconButton
    {
        public HelpIconButton(IWindowContext window_context, string help_title, string help_text, string icon_color, double size)
            : base(window_context)
        {
            var color = string.IsNullOrEmpty(icon_color) ? Color.FromHex("#555555") : Color.FromHex(icon_color);
            FontIcon = new GoogleFontIcon("help_outline", color);
            SizeRequest = (int)size;
            WidthRequest = size;
            HeightRequest = size;
            ClickedCommand = new Command(() => Dialogs.OpenMessageBox(window_context, help_title ?? string.Empty, help_text ?? string.Empty));
        }
    }
}
