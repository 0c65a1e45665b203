using System.ComponentModel;
using ALVITIA.Forms;
using ALVITIA.Web.Html;

namespace ALVITIA.Web
{
	public abstract partial class WebBaseRenderer
	{
		protected HtmlElement _html => _html_element;

		/// <summary>
		/// Carries the element's state over to its HTML element: its place in the parent
		/// (absolute, from Bounds), visibility, opacity, enabled state and background; then the
		/// renderer's own properties (_elementPropertyChanged). Only changed values are sent, since
		/// the bags mark changes. should_render marks the element for the next render pass.
		/// </summary>
		private void _updateElementProperties(bool should_render, PropertyChangedEventArgs e)
		{
			var element = _visual_element;
			var bounds = element.Bounds;
			if (_html_element.CurrentBounds != bounds)
			{
				_html_element.CurrentBounds = bounds;
				_html_element.Css["position"] = "absolute";
				_html_element.Css["left"] = bounds.X.ToCss("px");
				_html_element.Css["top"] = bounds.Y.ToCss("px");
				_html_element.Css["width"] = bounds.Width.ToCss("px");
				_html_element.Css["height"] = bounds.Height.ToCss("px");
			}
			_html_element.Css["display"] = element.IsVisible ? null : "none";
			_html_element.Css["opacity"] = element.Opacity < 1 ? element.Opacity.ToCss(string.Empty) : null;
			_html_element.Classes["disabled"] = !element.IsEnabled;
			var background = element.GetBackgroundColor(_interaction_state);
			_html_element.Css["background-color"] = background.IsDefault || background.A == 0 ? null : background.ToHexCss();
			if (should_render)
			{
				_html_element.MakeDirty();
			}
			_elementPropertyChanged(e);
		}
	}
}
