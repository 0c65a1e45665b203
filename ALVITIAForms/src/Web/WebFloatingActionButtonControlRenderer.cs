/*
 * Renders a FloatingActionButtonControl as round HTML text that shows a font icon. The font size
 * follows the control's size, and the icon code becomes a character reference.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Web.Html;
using ALVITIA.Forms.Properties;
using ALVITIA.Standard;

namespace ALVITIA.Web
{
    public class WebFloatingActionButtonControlRenderer : WebVisualElementRenderer<FloatingActionButtonControl, HtmlText>
    {
        public WebFloatingActionButtonControlRenderer(Wrapper wrapper, FloatingActionButtonControl e) : base(wrapper, e)
        {
        }

        protected override HtmlText _createHtml()
        {
            return new HtmlText(_wrapper);
        }

        protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
            base._elementPropertyChanged(e);

            // 60% of the shorter side; for example 56 by 56 gives 33.6.
            TextProperties.SetFontSize(_element, Math.Min(_element.Width, _element.Height) * 0.6);

            if (_element.FontIcon is FontIcon fi)
            {
                // The font family is the icon's font name with the .ttf ending removed.
                TextProperties.SetFontFamily(_element, fi.FontName.ReplaceEnd(".ttf", ""));
                // The icon code is written as a hex character reference; for example the code
                // "0xE145" becomes "&#xE145;".
                _html.Text = $"&#x{fi.IconCode.ReplaceStart("0x", "")};";
            }
            // A 100px radius makes any box up to 200px square fully round.
            _html.Css["border-radius"] = $"100px";
            // Line height copies the CSS height, so a single line of text sits vertically
            // centered.
            _html.Css["line-height"] = _html.Css["height", null];
            _html.Css["text-align"] = $"center";
        }
    }
}
