using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A LayoutButton showing a centred text.
	/// </summary>
	public class TextButton : LayoutButton
	{
		private readonly TextControl _control_text;

		/// <summary>
		/// Applied to every new TextButton; the app's style sets it.
		/// </summary>
		public static Action<TextButton> DefaultStyle = v => { };

		public TextControl TextControl => _control_text;

		public TextButton(IWindowContext window_context) : base(window_context)
		{
			Padding = new Thickness(8, 4);
			FillControl = _control_text = new TextControl(window_context)
			{
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			DefaultStyle(this);
		}

		protected override void ApplyDefaultStyle()
		{
			DefaultStyle(this);
		}

		public string Text
		{
			get => _control_text.Text;
			set => _control_text.Text = value;
		}

		public double FontSize
		{
			get => _control_text.FontSize;
			set => _control_text.FontSize = value;
		}

		public string FontFamily
		{
			get => _control_text.FontFamily;
			set => _control_text.FontFamily = value;
		}

		public FontAttributes FontAttributes
		{
			get => _control_text.FontAttributes;
			set => _control_text.FontAttributes = value;
		}

		#region XAML support

		public void SetTextFromXaml(string value) => Text = value;

		#endregion

		public override string ToString() => $"[TextButton: Text = {Text}]";
	}
}
