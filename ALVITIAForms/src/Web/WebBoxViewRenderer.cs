/*
 * Renders a BoxView as an HTML div whose normal background is taken from the BoxView's Color.
 */
using ALVITIA.Forms.Properties;
using System.ComponentModel;
using ALVITIA.Web.Html;
using Xamarin.Forms;

namespace ALVITIA.Web
{
    public class WebBoxViewRenderer : WebVisualElementRenderer<BoxView, HtmlDiv>
    {
        public WebBoxViewRenderer(Wrapper wrapper, BoxView e) : base(wrapper, e)
        {
        }

        protected override HtmlDiv _createHtml()
        {
            return new HtmlDiv(_wrapper);
        }

        protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copied on every property pass, before the base pass, so a Color change also updates
            // the background.
            ColorProperties.SetBackgroundColorNormal(_element, _element.Color);
            base._elementPropertyChanged(e);
        }
    }
}
