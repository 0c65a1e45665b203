/*
 * Renders a Frame as a plain HTML div; its property pass only runs the base pass.
 */
using System.ComponentModel;
using Xamarin.Forms;
using ALVITIA.Web.Html;

namespace ALVITIA.Web
{
    public class WebFrameRenderer : WebVisualElementRenderer<Frame, HtmlDiv>
    {
        public WebFrameRenderer(Wrapper wrapper, Frame e) : base(wrapper, e)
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
