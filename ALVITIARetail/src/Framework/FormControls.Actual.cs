/*
 * Provides simple form building blocks: a headline text whose font size shrinks with its level, a
 * plain text control, a vertically centred label and a thin full-width separator line.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	public sealed class FormHeadline : TextControl
	{
		private int _level;

		public FormHeadline(IWindowContext window_context) : base(window_context)
		{
			VerticalTextAlignment = TextAlignment.Center;
			Level = 1;
			TextColorNormal = Color.FromHex("#2b2b2b");
			LineBreakMode = LineBreakMode.WordWrap;
		}

		public int Level
		{
			get { return _level; }
			set
			{
				_level = value;
				// Phones start at 20 and lose 3 per level, other devices start at 26 and lose 6.
				// Level 3 on a tablet gives 26 - 12 = 14.
				FontSize = ((Device.Idiom == TargetIdiom.Phone) ? 20 : 26) - (Level - 1) * (Device.Idiom == TargetIdiom.Phone ? 3 : 6);
			}
		}

		/// <summary>
		/// A method form of the Level setter, for callers that cannot assign the property.
		/// </summary>
		public void SetLevelFromXaml(int value)
		{
			Level = value;
		}
	}

	public partial class FormText : TextControl
	{
		public FormText(IWindowContext window_context) : base(window_context)
		{
		}
	}

	public sealed class FormLabel : Label
	{
		public FormLabel()
		{
			VerticalTextAlignment = TextAlignment.Center;
		}
	}

	public sealed class FormSeparator : BoxView
	{
		public FormSeparator()
		{
			HeightRequest = 2;
			VerticalOptions = LayoutOptions.Center;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			Color = AppStyle.BaseColor;
		}
	}
}
