/*
 * Builds image resources from the running app's short name, and Initialize passes the icon and
 * wide logo on to AssetsSyvonex.
 */
using ALVITIA.Forms;

public static class AssetsValteria
{
	#region Definitions

	private const string ASSEMBLY = "Module.Retail";
	private const string NAMESPACE = "DK.Retail.Base.Assets";

	#endregion

	#region Property

	/// <summary>
	/// Each access calls FromResource again. Hyphens become underscores before "_v3" is removed, so
	/// "shop-v3" turns into "shop_v3" and then "shop". The path parts are then DK, Apps, shop,
	/// config, icon-wide.png.
	/// </summary>
	public static EmbeddedImageResource IMAGE_LOGO_WIDE => EmbeddedImageResource.FromResource(typeof(BuildConfig).Assembly, "DK", "Apps", Platform.ApplicationDetails.AppNameShort.Replace("-", "_").Replace("_v3", ""), "config", "icon-wide.png");
	public static EmbeddedImageResource IMAGE_ICON => EmbeddedImageResource.FromResource(typeof(BuildConfig).Assembly, "DK", "Apps", Platform.ApplicationDetails.AppNameShort.Replace("-", "_").Replace("_v3", ""), "config", "icon.png");
	public static EmbeddedImageResource IMAGE_LOGO => EmbeddedImageResource.FromResource(typeof(BuildConfig).Assembly, "DK", "Apps", Platform.ApplicationDetails.AppNameShort.Replace("-", "_").Replace("_v3", ""), "config", "logo.png");

	#endregion

	#region Initilize

	/// <summary>
	/// Copies only the icon and wide logo into AssetsSyvonex; IMAGE_LOGO is never registered.
	/// </summary>
	public static void Initialize()
	{
		// Set Assets
		AssetsSyvonex.IMAGE_ICON = IMAGE_ICON;
		AssetsSyvonex.IMAGE_LOGO_WIDE = IMAGE_LOGO_WIDE;
	}

	#endregion

}
