using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A control made of an optional LeftControl (icon, image, check box) and a FillControl
	/// (text) laid out in a row inside Padding, Spacing apart. The parts only show the control's
	/// state: taps go to the control itself.
	/// </summary>
	public class CompositeControl : Layout<View>, IWindowContextReference
	{
		protected readonly IWindowContext _window_context;
		protected readonly Wrapper _wrapper;

		private View _fill_control;
		private View _left_control;

		public CompositeControl(IWindowContext window_context)
		{
			_window_context = window_context;
			_wrapper = window_context?.Wrapper;
		}

		public IWindowContext GetWindowContext() => _window_context;

		public Wrapper Wrapper => _wrapper;

		public double Spacing { get; set; } = 4;

		public View FillControl
		{
			get => _fill_control;
			set => _replaceChild(ref _fill_control, value);
		}

		public View LeftControl
		{
			get => _left_control;
			set => _replaceChild(ref _left_control, value);
		}

		private void _replaceChild(ref View field, View value)
		{
			if (field != null)
			{
				Children.Remove(field);
			}
			field = value;
			if (value != null)
			{
				value.InputTransparent = true;
				Children.Add(value);
			}
			InvalidateLayout();
		}

		/// <summary>
		/// The left control gets its requested width at full height; the fill control takes the
		/// rest.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			var left_width = 0d;
			if (_left_control != null && _left_control.IsVisible)
			{
				left_width = Math.Min(width, _left_control.Measure(width, height).Request.Width);
				LayoutChildIntoBoundingRegion(_left_control, new Rectangle(x, y, left_width, height));
				left_width += Spacing;
			}
			if (_fill_control != null)
			{
				LayoutChildIntoBoundingRegion(_fill_control, new Rectangle(x + left_width, y, Math.Max(0, width - left_width), height));
			}
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			var inner_width = widthConstraint - Padding.HorizontalThickness;
			var inner_height = heightConstraint - Padding.VerticalThickness;
			var left = _left_control?.IsVisible == true ? _left_control.Measure(inner_width, inner_height).Request : Size.Zero;
			var spacing = _left_control?.IsVisible == true ? Spacing : 0;
			var fill = _fill_control?.Measure(inner_width - left.Width - spacing, inner_height).Request ?? Size.Zero;
			return new SizeRequest(new Size(left.Width + spacing + fill.Width + Padding.HorizontalThickness, Math.Max(left.Height, fill.Height) + Padding.VerticalThickness));
		}
	}
}
