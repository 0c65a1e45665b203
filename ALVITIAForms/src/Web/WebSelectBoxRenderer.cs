using ALVITIA.Forms;
using ALVITIA.Web.Html;
using System.ComponentModel;
using Xamarin.Forms;

namespace ALVITIA.Web
{
    public class WebSelectBoxRenderer : WebVisualElementRenderer<SelectBox, HtmlTextBox>
    {

        public WebSelectBoxRenderer(Wrapper wrapper, SelectBox e) : base(wrapper, e)
        {
        }

        protected override HtmlTextBox _createHtml()
        {
            // A text box that shows the selected value's display text. No selection list is
            // rendered here.
            return new HtmlTextBox(_wrapper);
        }

        protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
            base._elementPropertyChanged(e);
            // Set again on every property pass, so the shown text stays in step with the
            // selection; the display text is plain, the HTML text takes it encoded.
            _html.Text = System.Net.WebUtility.HtmlEncode(Element.TextForDisplay);
        }

        protected override void _receiveValueFromRenderer(string key, string value, out bool handled)
        {
            base._receiveValueFromRenderer(key, value, out handled);
        }
    }
}
