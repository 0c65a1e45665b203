using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// The app's style values that the framework's controls read; the app (AppStyle.Initialize)
	/// adjusts them per platform before building pages.
	/// </summary>
	public static class AppStyleBase
	{
		public static Color BaseColor { get; set; } = Color.FromHex("#214291");
		public static Color MenuColor { get; set; } = Color.FromHex("#ffffff");
		public static Color TextColor { get; set; } = Color.FromHex("#212121");
		public static Color PageBackgroundColor { get; set; } = Color.FromHex("#f5f5f5");
		public static float DefaultFontSize { get; set; } = 14;
		public static int PagePadding { get; set; } = 10;
		public static int CellHalfSpacing { get; set; } = 4;
		public static int BaseElementHeight { get; set; } = 40;
		public static int DefaultButtonHeight { get; set; } = 40;
		public static bool DoDefaultImagesHaveBorders { get; set; } = true;

		public static int ToolbarHeightBase { get; set; } = 48;
		public static int ToolbarHeight => ToolbarHeightBase;
		public static int ToolbarFontSize { get; set; } = 18;
		public static FontAttributes ToolbarFontAttributes { get; set; } = FontAttributes.None;
		public static Color ToolbarBackgroundColor { get; set; } = Color.FromHex("#214291");
		public static Color ToolbarBackgroundColorDarker { get; set; } = Color.FromHex("#1c397c");
		public static Color ToolbarForegroundColor { get; set; } = Color.White;
		public static Color ToolbarForegroundSubColor { get; set; } = Color.FromHex("#c8d0e4");
		/// <summary>
		/// Minimize, maximize and close icons in the toolbar: only a desktop window has them.
		/// </summary>
		public static bool ShowToolbarWindowIcons { get; set; } = false;

		public static int TabPanelHeightBase { get; set; } = 48;
		public static int TabPanelHeight => TabPanelHeightBase;
		public static Color TabPanelMarkerColor { get; set; } = Color.FromHex("#ffb300");

		public static int StatusBarHeight(Wrapper wrapper) => wrapper.Get<IAppStyleService>().GetStatusBarHeight();
		public static int StatusBarLayoutPadding(Wrapper wrapper) => wrapper.Get<IAppStyleService>().GetStatusBarLayoutPadding();
	}
}
