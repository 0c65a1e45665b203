using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A read-only text (the framework's label), drawn by SkiaTextControlRenderer.
	/// </summary>
	public class TextControl : TextAbstractControl, ITextControl
	{
		/// <summary>
		/// Applied to every new TextControl; the app's style sets it.
		/// </summary>
		public static Action<TextControl> DefaultStyle = v => { };

		public event EventHandler<TextChangedEventArgs> TextChanged;

		public TextControl(IWindowContext window_context) : base(window_context)
		{
			DefaultStyle(this);
		}

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}
		public static readonly BindableProperty TextProperty =
			BindableProperty.Create(nameof(Text), typeof(string), typeof(TextControl), default(string),
				propertyChanged: (b, o, n) => ((TextControl)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));

		public override string GetText() => Text;

		public void SetTextByUser(string value) => Text = value;

		public override string ToString() => $"[TextControl: Text = {Text}]";
	}
}
