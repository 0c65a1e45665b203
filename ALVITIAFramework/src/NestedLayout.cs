/*
 * Lays out an indented tree row with an arrow icon followed by the wrapped view, pushing both 70
 * units right for each indent level beyond the first. It takes over the wrapped view's margin and
 * passes its binding context on to that view.
 */
namespace ALVITIA.Framework
{
    using System;
    using Forms;
    using Xamarin.Forms;

    public sealed class NestedLayout : Layout<View>
    {
        private readonly View _layout;
        private readonly int _indent;
        private readonly IconButton _arrow;

        public NestedLayout(IWindowContext window_context, int indent, View layout)
        {
            this._layout = layout;
            this._indent = indent;
			this._arrow = new IconButton ( window_context, true)
			{
				SizeRequest = 30,
				FontIcon = AssetsSyvonex.FONT_ICON_SUBDIRECTORY_ARROW_RIGHT_BLACK
			};
			this._arrow.BackgroundColorNormal = AppStyle.PageBackgroundColor;
            Children.Add(this._arrow);
			// The margin is moved to this layout so that it surrounds the arrow and content
			// together, not only the content.
			if (layout.Margin != default(Thickness))
			{
				this.Margin = layout.Margin;
				layout.Margin = default(Thickness);
			}
			Children.Add(layout);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The wrapped view is not bound directly by the list, so it gets the row's context
            // here.
            this._layout.BindingContext = this.BindingContext;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Example: indent 3 gives an offset of 140, so the arrow sits at x+140, 70 by 40,
            // centred vertically, and the content starts at x+210; indent 0 or 1 gives no extra
            // offset.
            var x_value = Math.Max(this._indent - 1, 0)*70;
            this._arrow.Layout(new Rectangle(x + x_value, y + (height - 40) / 2, 70, 40));
            x_value += 70;
            this._layout.Layout(new Rectangle(x + x_value, y, width - x_value, height));
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Uses the same offset as LayoutChildren, so the width asked of the content matches
            // the width it is given.
            var x_value = Math.Max(this._indent - 1, 0)*70 + 70;
            var request = this._layout.Measure(widthConstraint - x_value, heightConstraint);
            return new SizeRequest(
                new Size(request.Request.Width + x_value, request.Request.Height),
                new Size(request.Minimum.Width + x_value, request.Minimum.Height));
        }
    }
}
