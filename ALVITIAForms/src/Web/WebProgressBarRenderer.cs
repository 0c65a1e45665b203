/*
 * Renders a ProgressBar as an HTML progress bar. Each property pass sets the fixed back and front
 * tints and copies the element's Progress value.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using ALVITIA.Web.Html;
using ALVITIA.Forms;

namespace ALVITIA.Web
{
    public class WebProgressBarRenderer : WebVisualElementRenderer<ProgressBar, HtmlProgressBar>
    {
        public WebProgressBarRenderer(Wrapper wrapper, ProgressBar e) : base(wrapper, e)
        {
        }

        protected override HtmlProgressBar _createHtml()
        {
            return new HtmlProgressBar(_wrapper);
        }

        protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
            base._elementPropertyChanged(e);
            // The tints come from HardcodedStyles on every pass, not from the element.
            _html.TintBack = HardcodedStyles.ColorProgressBar1;
            _html.TintFront = HardcodedStyles.ColorProgressBar2;
            _html.Progress = _element.Progress;
        }

        protected override void _receiveValueFromRenderer(string key, string value, out bool handled)
        {
            // Passes every message to the base handling unchanged.
            base._receiveValueFromRenderer(key, value, out handled);
        }

    }
}
