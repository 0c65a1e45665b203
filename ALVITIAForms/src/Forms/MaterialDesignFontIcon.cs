/*
 * Font icon for MaterialDesignIcons-Webfont.ttf. Because it is a distinct T of FontIcon<T>, it
 * builds its own name-to-code table, separate from GoogleFontIcon's.
 */
namespace ALVITIA.Forms
{
	public sealed class MaterialDesignFontIcon : FontIcon<MaterialDesignFontIcon>
	{
		public MaterialDesignFontIcon()
		{
			FontName = "MaterialDesignIcons-Webfont.ttf";
		}

		public MaterialDesignFontIcon(string icon_name, Xamarin.Forms.Color color)
			:this()
		{
			SetIconName(icon_name);
			Color = color;
		}

		public override FontIcon Clone()
		{
			return new MaterialDesignFontIcon(IconCode, Color);
		}

		protected override string _codepoints_string
		{
			get
			{
				return ALVITIA.Assets.IconFonts.MaterialDesignIcons.CodePoints;
			}
		}
	}
}
