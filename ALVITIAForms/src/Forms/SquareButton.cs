using System;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A square tile button: an icon above a short text.
	/// </summary>
	public class SquareButton : LayoutButton
	{
		private readonly IconControl _control_icon;
		private readonly TextControl _control_text;

		/// <summary>
		/// Applied to every new SquareButton; the app's style sets it.
		/// </summary>
		public static Action<SquareButton> DefaultStyle = v => { };

		public SquareButton(IWindowContext window_context) : base(window_context)
		{
			_control_icon = new IconControl(window_context) { SizeRequest = 48, HorizontalOptions = LayoutOptions.Center };
			_control_text = new TextControl(window_context)
			{
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap
			};
			FillControl = new StackLayout
			{
				Spacing = 4,
				VerticalOptions = LayoutOptions.Center,
				Children = { _control_icon, _control_text }
			};
			DefaultStyle(this);
		}

		protected override void ApplyDefaultStyle()
		{
			DefaultStyle(this);
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			// The tile stays square: its height follows its width.
			if (HeightRequest < 0 && width > 0 && Math.Abs(Height - Width) > 1)
			{
				HeightRequest = Width;
			}
			base.LayoutChildren(x, y, width, height);
		}

		public IconControl IconControl => _control_icon;
		public TextControl TextControl => _control_text;

		public FontIcon FontIcon
		{
			get => _control_icon.FontIcon;
			set => _control_icon.FontIcon = value;
		}

		public string Text
		{
			get => _control_text.Text;
			set => _control_text.Text = value;
		}
	}
}
