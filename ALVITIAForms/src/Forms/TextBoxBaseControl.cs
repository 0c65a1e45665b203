using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Base of the boxed input controls (edit fields, date, time, picker): a text in a box with
	/// placeholder colours.
	/// </summary>
	public abstract class TextBoxBaseControl : TextAbstractControl
	{
		public static readonly BindableProperty TextProperty =
			BindableProperty.Create(nameof(Text), typeof(string), typeof(TextBoxBaseControl), default(string), BindingMode.TwoWay);

		protected TextBoxBaseControl(IWindowContext window_context) : base(window_context)
		{
		}

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public override string GetText() => Text;

		public Color PlaceholderColorNormal
		{
			get => Properties.ColorProperties.GetPlaceholderColorNormal(this);
			set => Properties.ColorProperties.SetPlaceholderColorNormal(this, value);
		}

		public override Color GetBorderColor(ControlInteractionState state) => IsEnabled ? HardcodedStyles.ColorBorderNormal : HardcodedStyles.ColorBorderDisabled;
	}
}
