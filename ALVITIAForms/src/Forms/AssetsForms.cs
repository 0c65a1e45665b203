using ALVITIA.Assets;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// The fonts, icons and images the framework's own controls use. Fonts come from the packaged
	/// assets (ALVITIAAssets); images are resources of this assembly under RESOURCE_NAMESPACE.
	/// </summary>
	public static class AssetsForms
	{
		public const string RESOURCE_NAMESPACE = "ALVITIA.Forms.Assets";

		public static readonly EmbeddedFontResource FONT_LIBERATIONSANS_REGULAR = EmbeddedFontResource.FromPackagedAsset(PackagedAssets.LIBERATIONSANS_REGULAR);
		public static readonly EmbeddedFontResource FONT_DEJAVUSANSMONO = EmbeddedFontResource.FromPackagedAsset(PackagedAssets.DEJAVUSANSMONO);
		public static readonly EmbeddedFontResource FONT_MATERIAL_ICONS = EmbeddedFontResource.FromPackagedAsset(PackagedAssets.MATERIAL_ICONS_REGULAR);

		public static readonly FontIcon FONT_ICON_ARROW_BACK_WHITE = new GoogleFontIcon("arrow_back", Color.White);
		public static readonly FontIcon FONT_ICON_CHEVRON_DOWN_WHITE = new GoogleFontIcon("expand_more", Color.White);
		public static readonly FontIcon FONT_ICON_CHEVRON_UP_WHITE = new GoogleFontIcon("expand_less", Color.White);
		public static readonly FontIcon FONT_ICON_CLEAR_BLACK = new GoogleFontIcon("clear", Color.Black);
		public static readonly FontIcon FONT_ICON_CLOUD_CHECK_OUTLINE_BLACK = new GoogleFontIcon("cloud_done", Color.Black);
		public static readonly FontIcon FONT_ICON_CLOUD_OUTLINE_BLACK = new GoogleFontIcon("cloud_queue", Color.Black);
		public static readonly FontIcon FONT_ICON_CLOUD_SYNC_OUTLINE_BLACK = new GoogleFontIcon("sync", Color.Black);
		public static readonly FontIcon FONT_ICON_CODE_BRACES_BOX_BLACK = new GoogleFontIcon("code", Color.Black);
		public static readonly FontIcon FONT_ICON_HELP_OUTLINE_WHITE = new GoogleFontIcon("help_outline", Color.White);
		public static readonly FontIcon FONT_ICON_MENU_WHITE = new GoogleFontIcon("menu", Color.White);
		public static readonly FontIcon FONT_ICON_QRCODE_SCAN_BLACK = new GoogleFontIcon("f206", Color.Black);
		public static readonly FontIcon FONT_ICON_TEXTURE_CHECKBOX = new GoogleFontIcon("check_box", Color.Black);
		public static readonly FontIcon FONT_ICON_WEATHER_CLOUDY_ALERT_BLACK = new GoogleFontIcon("sync_problem", Color.Black);

		public static readonly EmbeddedImageResource IMAGE_APPLICATION_FORM_EDIT = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "application_form_edit.png");
		public static readonly EmbeddedImageResource IMAGE_BACK_APPLE_WHITE = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "back_apple_white.png");
		public static readonly EmbeddedImageResource IMAGE_BLUETOOTH2_GIF_BLACK = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "bluetooth2_black.gif");
		public static readonly EmbeddedImageResource IMAGE_BLUETOOTH3_BASE_GIF_BLACK = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "bluetooth3_base_black.gif");
		public static readonly EmbeddedImageResource IMAGE_BLUETOOTH3_BASE_GIF_WHITE = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "bluetooth3_base_white.gif");
		public static readonly EmbeddedImageResource IMAGE_BLUETOOTH3_DISCOVERY_GIF_BLACK = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "bluetooth3_discovery_black.gif");
		public static readonly EmbeddedImageResource IMAGE_BLUETOOTH3_DISCOVERY_GIF_WHITE = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "bluetooth3_discovery_white.gif");
		public static readonly EmbeddedImageResource IMAGE_BLUETOOTH3_OFF_GIF_BLACK = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "bluetooth3_off_black.gif");
		public static readonly EmbeddedImageResource IMAGE_BLUETOOTH3_OFF_GIF_WHITE = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "bluetooth3_off_white.gif");
		public static readonly EmbeddedImageResource IMAGE_BLUETOOTH3_READY_GIF_BLACK = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "bluetooth3_ready_black.gif");
		public static readonly EmbeddedImageResource IMAGE_BLUETOOTH3_READY_GIF_WHITE = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "bluetooth3_ready_white.gif");
		public static readonly EmbeddedImageResource IMAGE_EMPTY_WITHOUT_BORDER = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "empty_without_border.png");
		public static readonly EmbeddedImageResource IMAGE_EMPTY_WITH_BORDER = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "empty_with_border.png");
		public static readonly EmbeddedImageResource IMAGE_LOADING2 = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "loading2.gif");
		public static readonly EmbeddedImageResource IMAGE_LOADING3 = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "loading3.gif");
		public static readonly EmbeddedImageResource IMAGE_MISSING_WITHOUT_BORDER = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "missing_without_border.png");
		public static readonly EmbeddedImageResource IMAGE_MISSING_WITH_BORDER = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "missing_with_border.png");
		public static readonly EmbeddedImageResource IPHONE_SIMULATOR_STATIC_PICTURE = EmbeddedImageResource.FromResource(typeof(AssetsForms).Assembly, RESOURCE_NAMESPACE, "iphone_simulator_static_picture.jpg");
	}
}
