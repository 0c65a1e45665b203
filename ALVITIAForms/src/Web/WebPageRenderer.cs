/*
 * Renders any Page as a plain HTML div. Its property pass adds nothing to the base pass, so
 * children and common properties are handled by the base renderers.
 */
using System.ComponentModel;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Web.Html;

namespace ALVITIA.Web
{
    public class WebPageRenderer : WebVisualElementRenderer<Page, HtmlDiv>
    {
        public WebPageRenderer(Wrapper wrapper, Page e) : base(wrapper, e)
        {
        }

        protected override HtmlDiv _createHtml()
        {
            return new HtmlDiv(_wrapper);
        }

        protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
            base._elementPropertyChanged(e);
        }

    }
}
