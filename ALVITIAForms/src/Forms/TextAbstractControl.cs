using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Base of the framework's drawn text views: the text settings every text renderer reads
	/// (the font values live in TextProperties / ColorProperties, so icons and buttons share them).
	/// </summary>
	public abstract class TextAbstractControl : View, IStyledControl, IWindowContextReference
	{
		protected readonly IWindowContext _window_context;
		protected readonly Wrapper _wrapper;

		protected TextAbstractControl(IWindowContext window_context)
		{
			_window_context = window_context;
			_wrapper = window_context?.Wrapper;
		}

		public Wrapper Wrapper => _wrapper;

		public abstract string GetText();

		public IWindowContext GetWindowContext() => _window_context;

		public LineBreakMode LineBreakMode
		{
			get => (LineBreakMode)GetValue(LineBreakModeProperty);
			set => SetValue(LineBreakModeProperty, value);
		}
		public static readonly BindableProperty LineBreakModeProperty =
			BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(TextAbstractControl), LineBreakMode.WordWrap);

		public MarkupLanguage MarkupLanguage
		{
			get => (MarkupLanguage)GetValue(MarkupLanguageProperty);
			set => SetValue(MarkupLanguageProperty, value);
		}
		public static readonly BindableProperty MarkupLanguageProperty =
			BindableProperty.Create(nameof(MarkupLanguage), typeof(MarkupLanguage), typeof(TextAbstractControl), default(MarkupLanguage));

		public TextAlignment HorizontalTextAlignment
		{
			get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
			set => SetValue(HorizontalTextAlignmentProperty, value);
		}
		public static readonly BindableProperty HorizontalTextAlignmentProperty =
			BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(TextAbstractControl), TextAlignment.Start);

		public TextAlignment VerticalTextAlignment
		{
			get => (TextAlignment)GetValue(VerticalTextAlignmentProperty);
			set => SetValue(VerticalTextAlignmentProperty, value);
		}
		public static readonly BindableProperty VerticalTextAlignmentProperty =
			BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(TextAbstractControl), TextAlignment.Center);

		public double FontSize
		{
			get => TextProperties.GetFontSize(this);
			set => TextProperties.SetFontSize(this, value);
		}

		public string FontFamily
		{
			get => TextProperties.GetFontFamily(this);
			set => TextProperties.SetFontFamily(this, value);
		}

		public FontAttributes FontAttributes
		{
			get => TextProperties.GetFontAttributes(this);
			set => TextProperties.SetFontAttributes(this, value);
		}

		public Color TextColorNormal
		{
			get => ColorProperties.GetTextColorNormal(this);
			set => ColorProperties.SetTextColorNormal(this, value);
		}

		public Color BackgroundColorNormal
		{
			get => ColorProperties.GetBackgroundColorNormal(this);
			set => ColorProperties.SetBackgroundColorNormal(this, value);
		}

		public virtual Color GetBackgroundColor(ControlInteractionState state)
		{
			var color = ColorProperties.GetBackgroundColorNormal(this);
			return color == default ? BackgroundColor : color;
		}

		public virtual Color GetTextColor(ControlInteractionState state)
		{
			// The text of a button shows the button's text colour.
			if (Parent is LayoutButton button && button.FillControl == this)
			{
				return button.GetTextColor(state);
			}
			return IsEnabled ? ColorProperties.GetTextColorNormal(this) : ColorProperties.GetTextColorDisabled(this);
		}

		public virtual Color GetBorderColor(ControlInteractionState state) => Color.Transparent;
	}
}
