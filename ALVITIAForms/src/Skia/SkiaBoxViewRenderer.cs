/*
 * Renders a BoxView by supplying its Color as the background color to the base renderer; its own
 * drawing step adds nothing.
 */
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
	public class SkiaBoxViewRenderer : SkiaVisualElementRenderer<BoxView>
	{
		#region constructors

		public SkiaBoxViewRenderer(SkiaPlatform platform, BoxView element)
			: base(platform, element)
		{
		}

		#endregion

		#region implemented abstract members of SkiaVisualElementRenderer

		protected override Color _getBackgroundColor()
		{
			return Element.Color;
		}

		protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
		{
		}

		#endregion
	}
}
