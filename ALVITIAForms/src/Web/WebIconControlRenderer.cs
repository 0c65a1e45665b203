/*
 * Renders an IconControl as HTML text that shows a font icon as a hex character reference. The
 * family comes from the icon's font name, and the text is centered.
 */
using System.ComponentModel;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Web.Html;
using ALVITIA.Forms.Properties;
using ALVITIA.Standard;

namespace ALVITIA.Web
{
    public class WebIconControlRenderer : WebVisualElementRenderer<IconControl, HtmlText>
    {
        public WebIconControlRenderer(Wrapper wrapper, IconControl e) : base(wrapper, e)
        {
        }

        protected override HtmlText _createHtml()
        {
            return new HtmlText(_wrapper);
        }

        protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
            base._elementPropertyChanged(e);

            if (_element.FontIcon is FontIcon fi)
            {
                TextProperties.SetFontFamily(_element, fi.FontName.ReplaceEnd(".ttf", ""));
                // For example the code 0xE145 becomes &#xE145;.
                _html.Text = $"&#x{fi.IconCode.ReplaceStart("0x","")};";
            }
            // Copying the height into line-height centers the glyph vertically.
            _html.Css["line-height"] = _html.Css["height", null];
            _html.Css["text-align"] = $"center";
        }
    }
}
