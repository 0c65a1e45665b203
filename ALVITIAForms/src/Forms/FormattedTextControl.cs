using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A read-only text made of spans (FormattedText); the plain text is the spans joined.
	/// </summary>
	public class FormattedTextControl : TextAbstractControl
	{
		public FormattedTextControl(IWindowContext window_context) : base(window_context)
		{
		}

		public FormattedString FormattedText
		{
			get => (FormattedString)GetValue(FormattedTextProperty);
			set => SetValue(FormattedTextProperty, value);
		}
		public static readonly BindableProperty FormattedTextProperty =
			BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(FormattedTextControl), null);

		/// <summary>
		/// Setting a text replaces the spans with one span of that text.
		/// </summary>
		public string Text
		{
			get => FormattedText?.ToString();
			set => FormattedText = value is null ? null : new FormattedString { Spans = { new Span { Text = value } } };
		}

		public override string GetText() => Text;
	}
}
