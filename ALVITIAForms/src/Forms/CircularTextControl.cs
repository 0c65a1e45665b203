/*
 * A text control with bindable circle and stroke colours, each defaulting to a fixed hex value.
 * White normal text is set at construction.
 */
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public class CircularTextControl : TextControl
	{
		public static readonly BindableProperty CircleColorProperty = BindableProperty.Create(nameof(CircleColor),
			typeof(Color), typeof(CircularTextControl), Color.FromHex("#ffb266"));
		public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor),
			typeof(Color), typeof(CircularTextControl), Color.FromHex("#ff9933"));

		public Color CircleColor
		{
			get => (Color)GetValue(CircleColorProperty);
			set => SetValue(CircleColorProperty, value);
		}

		public Color StrokeColor
		{
			get => (Color)GetValue(StrokeColorProperty);
			set => SetValue(StrokeColorProperty, value);
		}

		public CircularTextControl(IWindowContext window_context) : base(window_context)
		{
			// Assigned after the base constructor has run, so it replaces whatever normal text
			// colour the base set.
			TextColorNormal = Color.White;
		}
	}
}
