/*
 * Font icon for MaterialIcons-Regular.ttf; a name passed to the constructor is looked up in that
 * font's code point table.
 */
namespace ALVITIA.Forms
{
	public sealed class GoogleFontIcon : ALVITIA.Forms.FontIcon<ALVITIA.Forms.GoogleFontIcon>
	{
		public GoogleFontIcon()
		{
			FontName = "MaterialIcons-Regular.ttf";
		}

		public GoogleFontIcon(string icon_name, Xamarin.Forms.Color color)
			:this()
		{
			SetIconName(icon_name);
			Color = color;
		}

		public override FontIcon Clone()
		{
			// Passes the code, not the name, and relies on the fallback in SetIconName to keep it
			// unchanged.
			return new GoogleFontIcon(IconCode, Color);
		}

		protected override string _codepoints_string
		{
			get
			{
				return ALVITIA.Assets.IconFonts.MaterialIconsRegular.CodePoints;
			}
		}
	}
}
