/*
 * Renders a ProgressCircle_Primitive as an HTML progress circle. Each property pass copies the
 * start color as the single tint and copies the progress value.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Web.Html;

namespace ALVITIA.Web
{
    public class WebProgressCircle_PrimitiveRenderer : WebVisualElementRenderer<ProgressCircle_Primitive, HtmlProgressCircle>
    {
        public WebProgressCircle_PrimitiveRenderer(Wrapper wrapper, ProgressCircle_Primitive e) : base(wrapper, e)
        {
        }

        protected override HtmlProgressCircle _createHtml()
        {
            return new HtmlProgressCircle(_wrapper);
        }

        protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
            base._elementPropertyChanged(e);
            // Only ProgressStartColor is used as the tint.
            _html.Tint = _element.ProgressStartColor;
            _html.Progress = _element.Progress;
        }

        protected override void _receiveValueFromRenderer(string key, string value, out bool handled)
        {
            // Passes every message to the base handling unchanged.
            base._receiveValueFromRenderer(key, value, out handled);
        }
    }
}
