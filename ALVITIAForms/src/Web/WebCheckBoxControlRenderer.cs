/*
 * Renders a CheckBoxControl as an HTML checkbox that mirrors the control's checked state and
 * colors. It takes over mouse clicks so that each mouseup toggles the state.
 */
using System.ComponentModel;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Web.Html;

namespace ALVITIA.Web
{
    public class WebCheckBoxControlRenderer : WebVisualElementRenderer<CheckBoxControl, HtmlCheckBox>
    {
        public WebCheckBoxControlRenderer(Wrapper wrapper, CheckBoxControl e) : base(wrapper, e)
        {
        }

        protected override HtmlCheckBox _createHtml()
        {
            return new HtmlCheckBox(_wrapper);
        }

        protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
            base._elementPropertyChanged(e);
            _html.IsChecked = _element.Checked;
            _html.ColorChecked = _element.ColorChecked;
            _html.ColorUnchecked = _element.ColorUnchecked;
        }

        /// <summary>
        /// Fixed at 20 by 20, whatever the given sizes.
        /// </summary>
        protected override Size _getDesiredSize(int width, int height, bool is_width_specified, bool is_height_specified)
        {
            return new Size(20,20);
        }

        /// <summary>
        /// Both keys are marked handled, so the base press and release handling never runs for a
        /// checkbox.
        /// </summary>
        protected override void _receiveValueFromRenderer(string key, string value, out bool handled)
        {
            base._receiveValueFromRenderer(key, value, out handled);
            if (!handled)
            {
                if (key == "mousedown")
                {
                    handled = true;
                }
                else if (key == "mouseup")
                {
                    // The HTML is updated at once, without waiting for the property pass.
                    _element.Checked = !_element.Checked;
                    _html.IsChecked = _element.Checked;
                    handled = true;
                }
            }
        }

    }
}
