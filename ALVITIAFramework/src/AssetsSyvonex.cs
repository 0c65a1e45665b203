/*
 * Gathers in one static class the images, sounds, HTML texts, colors and font icons the app uses,
 * so callers read a named member instead of building the asset themselves. Images and sounds are
 * found among this assembly's embedded resources by joining NAMESPACE and a file name, and are
 * created once, on first use of the class. The placeholder images forward to AssetsForms and
 * choose a bordered or plain version on every read. The HTML texts go through TextFromResource on
 * every read, which loads the file and fills in the app version and title. Font icons pair an icon
 * name with a color.
 */
using System;
using System.Linq;
using System.Reflection;
using System.IO;

using ALVITIA.Forms;
using ALVITIA.Framework.Modules.Forms;

using Xamarin.Forms;

/// <summary>
/// All readonly fields below are set by one static initializer. It runs on the first access to any
/// member, in the order the fields appear, so touching even OPACITY_IC pays for every FromResource
/// call and every icon construction in the class. If any initializer throws, the runtime wraps it
/// in a TypeInitializationException, and every later access to the class throws as well, so one
/// failing asset makes all the others unreachable. The properties are the exception: their bodies
/// run on each read, after initialization has finished.
/// </summary>
public static class AssetsSyvonex
{
  // Constants =====================================================================================

  private const string NAMESPACE = "ALVITIA.Framework.Assets";

  // Images ========================================================================================

  public static readonly double OPACITY_IC = 0.7;
  /// <summary>
  /// Unlike the images below, this field is neither readonly nor initialized, so it holds null
  /// until some code assigns it. Because it is public and static, one assignment changes what every
  /// reader sees for the rest of the process, and nothing here guards against reading it before
  /// that assignment.
  /// </summary>
  public static ALVITIA.Forms.EmbeddedImageResource IMAGE_ICON;
  /// <summary>
  /// Like IMAGE_ICON, this field is null until assigned and is shared by all readers. Its getter
  /// does no loading and has no fallback to a placeholder image.
  /// </summary>
  public static EmbeddedImageResource IMAGE_LOGO_WIDE;
  /// <summary>
  /// Resources are found by the NAMESPACE prefix plus the file name, so NAMESPACE must match the
  /// embedded resource prefix the build gives the assets. For example, "transparent.png" is looked
  /// up under "ALVITIA.Framework.Assets" in this assembly. Renaming a file or moving the assets to
  /// another namespace breaks the lookup without any compile error.
  /// </summary>
  public static readonly EmbeddedImageResource IMAGE_TRANSPARENT = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "transparent.png");
  /// <summary>
  /// These four getters forward to AssetsForms on every read instead of copying its value at type
  /// initialization. Each read therefore returns whatever AssetsForms holds at that moment, and
  /// this class loads no image of its own for them.
  /// </summary>
  public static EmbeddedImageResource IMAGE_MISSING_WITH_BORDER { get { return AssetsForms.IMAGE_MISSING_WITH_BORDER; } }
  public static EmbeddedImageResource IMAGE_EMPTY_WITH_BORDER { get { return AssetsForms.IMAGE_EMPTY_WITH_BORDER; } }
  public static EmbeddedImageResource IMAGE_MISSING_WITHOUT_BORDER { get { return AssetsForms.IMAGE_MISSING_WITHOUT_BORDER; } }
  public static EmbeddedImageResource IMAGE_EMPTY_WITHOUT_BORDER { get { return AssetsForms.IMAGE_EMPTY_WITHOUT_BORDER; } }
  /// <summary>
  /// The border flag is checked on every read, not once. With DoDefaultImagesHaveBorders true, a
  /// read yields AssetsForms.IMAGE_MISSING_WITH_BORDER; with it false,
  /// AssetsForms.IMAGE_MISSING_WITHOUT_BORDER. A later style switch affects later reads, but a
  /// reference a caller already stored keeps pointing at the image chosen before the switch.
  /// </summary>
  public static EmbeddedImageResource IMAGE_MISSING { get { return AppStyleBase.DoDefaultImagesHaveBorders ? IMAGE_MISSING_WITH_BORDER : IMAGE_MISSING_WITHOUT_BORDER; } }
  /// <summary>
  /// Mirrors IMAGE_MISSING for the empty image and reads the same flag. Keeping both getters on
  /// that one flag is what makes the two placeholders agree on borders for any given flag value.
  /// </summary>
  public static EmbeddedImageResource IMAGE_EMPTY { get { return AppStyleBase.DoDefaultImagesHaveBorders ? IMAGE_EMPTY_WITH_BORDER : IMAGE_EMPTY_WITHOUT_BORDER; } }
  /// <summary>
  /// From here on, each image is created once, at type initialization, from NAMESPACE plus a
  /// literal file name. The field name plays no part in the lookup, so renaming a field is
  /// harmless, while changing the string changes which resource is sought.
  /// </summary>
  public static readonly EmbeddedImageResource IMAGE_QUAVILOR = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "quavilor.png");
  /// <summary>
  /// IMAGE_DRAVARIO follows the same rule. Like every readonly image here, it is created during
  /// initialization even if no screen ever shows it, because the initializer covers all fields at
  /// once.
  /// </summary>
  public static readonly EmbeddedImageResource IMAGE_DRAVARIO = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "dravario.png");
  /// <summary>
  /// Field and file names are independent here: IMAGE_SYVONEX is looked up as "dk-logo.png" under
  /// NAMESPACE. When tracing which file an image comes from, search for the string, not the field
  /// name.
  /// </summary>
  public static readonly EmbeddedImageResource IMAGE_SYVONEX = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "dk-logo.png");
  /// <summary>
  /// The black and white postool variants are two separate files, not one image recolored at
  /// runtime. Replacing the artwork means replacing both files and keeping their names as written
  /// here.
  /// </summary>
  public static readonly EmbeddedImageResource IMAGE_POSTOOL_BLACK = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "postool_black_24dp.png");
  public static readonly EmbeddedImageResource IMAGE_POSTOOL_WHITE = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "postool_white_24dp.png");
  /// <summary>
  /// The brokkoli and barcode images exist only in black; this class has no white counterpart for
  /// either.
  /// </summary>
  public static readonly EmbeddedImageResource IMAGE_BROKKOLI_BLACK = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "brokkoli_black.png");
  public static readonly EmbeddedImageResource IMAGE_BARCODE_BLACK = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "barcode_black.png");
  /// <summary>
  /// The extension is part of the resource name, so this entry ends in ".jpg" while its neighbours
  /// end in ".png". Converting the file to another format requires editing this string as well, or
  /// the lookup misses.
  /// </summary>
  public static readonly EmbeddedImageResource IMAGE_SCAN_QR_CODE = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "scan_qr_code2.jpg");
  /// <summary>
  /// The header background comes in a plain and a details version, each its own file. This class
  /// only exposes both; nothing here relates one to the other or picks between them.
  /// </summary>
  public static readonly EmbeddedImageResource IMAGE_BLUE_HEADER_BACKGROUND = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "blue_header_background.png");
  public static readonly EmbeddedImageResource IMAGE_BLUE_HEADER_DETAILS_BACKGROUND = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "blue_header_details_background.png");
  /// <summary>
  /// Tab backgrounds are four files: an active and an inactive image for each of two styles,
  /// ixdetra and material. Each pair has to stay complete, because a caller reading one field of a
  /// pair will expect its partner to exist as well.
  /// </summary>
  public static readonly EmbeddedImageResource IMAGE_TAB_BACKGROUND_ACTIVE_IXDETRA = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "tab_background_active_ixdetra.png");
  public static readonly EmbeddedImageResource IMAGE_TAB_BACKGROUND_INACTIVE_IXDETRA = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "tab_background_inactive_ixdetra.png");
  public static readonly EmbeddedImageResource IMAGE_TAB_BACKGROUND_ACTIVE_MATERIAL = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "tab_background_active_material.png");
  public static readonly EmbeddedImageResource IMAGE_TAB_BACKGROUND_INACTIVE_MATERIAL = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "tab_background_inactive_material.png");
  /// <summary>
  /// Another black and white pair kept as two files, like postool above, so both have to be present
  /// among the embedded resources.
  /// </summary>
  public static readonly EmbeddedImageResource IMAGE_BROOM_BLACK = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "broom_black.png");
  public static readonly EmbeddedImageResource IMAGE_BROOM_WHITE = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "broom_white.png");
  /// <summary>
  /// Despite the ICON_ prefix, these four are bitmap images loaded like the IMAGE_ fields, not
  /// FontIcon objects. Their color is fixed by the file, unlike the FONT_ICON_ members, whose color
  /// is a constructor argument.
  /// </summary>
  public static readonly EmbeddedImageResource ICON_FMS_SURVEY_FRAGEBOGEN = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "fms_survey_fragebogen.png");
  /// <summary>
  /// The four survey images share the fms_survey_ prefix in their file names, but each is a
  /// separate resource created on its own, so adding a fifth survey kind means adding both a file
  /// and a field.
  /// </summary>
  public static readonly EmbeddedImageResource ICON_FMS_SURVEY_TRAINING = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "fms_survey_training.png");
  public static readonly EmbeddedImageResource ICON_FMS_SURVEY_VOC = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "fms_survey_voc.png");
  public static readonly EmbeddedImageResource ICON_FMS_SURVEY_WERBEAKTION = EmbeddedImageResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "fms_survey_werbeaktion.png");

  // misc ==========================================================================================

  public static readonly EmbeddedResource SOUND_SUCCESS = EmbeddedResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "success.wav");
  /// <summary>
  /// The sounds use EmbeddedResource rather than EmbeddedImageResource but follow the same rule:
  /// NAMESPACE plus the file name, resolved once when the class initializes.
  /// </summary>
  public static readonly EmbeddedResource SOUND_FAILURE = EmbeddedResource.FromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "failure.wav");
	/// <summary>
	/// This is a property, not a field. Each read calls TextFromResource again, which reopens the
	/// resource, reads the whole file and redoes the keyword replacement. Code that uses the text
	/// several times can keep the returned string instead of reading the property again. A missing
	/// resource gives an empty string, not an exception.
	/// </summary>
	public static string HTML_IMPRINT { get { return TextFromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "_imprint.html"); } }
	/// <summary>
	/// Because replacement runs at read time, the version and title inserted here are whatever
	/// Platform reports at the moment of the read, not at app start.
	/// </summary>
	public static string HTML_PRIVACY_POLICY { get { return TextFromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "_privacy_policy.html"); } }
	/// <summary>
	/// Takes the same path as the other two texts. All three file names begin with an underscore,
	/// and that underscore is part of the resource name the lookup must match.
	/// </summary>
	public static string HTML_LICENSE { get { return TextFromResource(typeof(AssetsSyvonex).Assembly, NAMESPACE, "_license.html"); } }

  // Font Icons ====================================================================================

  public static readonly FontIcon FONT_ICON_SYNC_BLACK = new GoogleFontIcon("sync", Color.Black);
  /// <summary>
  /// Each icon is an object holding an icon name and a color. The name is passed as a plain string
  /// and nothing in this class checks it, so a mistyped name still compiles. Most shapes come as
  /// black and white variants built as separate instances, and all of them are created at type
  /// initialization whether or not either is ever used.
  /// </summary>
  public static readonly FontIcon FONT_ICON_SYNC_WHITE = new GoogleFontIcon("sync", Color.White);
  /// <summary>
  /// Color.FromHex parses the "#rrggbb" text once, when the class initializes. The same applies to
  /// every hex color further down, none of which is parsed again on later reads.
  /// </summary>
  public static readonly FontIcon FONT_ICON_LINK_BLUE = new GoogleFontIcon("link", Color.FromHex("#197ca7"));
  public static readonly FontIcon FONT_ICON_CLOUD_BLACK = new GoogleFontIcon("cloud", Color.Black);
  public static readonly FontIcon FONT_ICON_CLOUD_WHITE = new GoogleFontIcon("cloud", Color.White);
  /// <summary>
  /// Beyond the plain cloud pair, the cloud icons come in upload, download, queue and done forms.
  /// Each is its own black and white pair, built from a different name string.
  /// </summary>
  public static readonly FontIcon FONT_ICON_CLOUD_UPLOAD_BLACK = new GoogleFontIcon("cloud_upload", Color.Black);
  public static readonly FontIcon FONT_ICON_CLOUD_UPLOAD_WHITE = new GoogleFontIcon("cloud_upload", Color.White);
  public static readonly FontIcon FONT_ICON_CLOUD_DOWNLOAD_BLACK = new GoogleFontIcon("cloud_download", Color.Black);
  public static readonly FontIcon FONT_ICON_CLOUD_DOWNLOAD_WHITE = new GoogleFontIcon("cloud_download", Color.White);
  public static readonly FontIcon FONT_ICON_CLOUD_QUEUE_BLACK = new GoogleFontIcon("cloud_queue", Color.Black);
  public static readonly FontIcon FONT_ICON_CLOUD_QUEUE_WHITE = new GoogleFontIcon("cloud_queue", Color.White);
  public static readonly FontIcon FONT_ICON_CLOUD_DONE_BLACK = new GoogleFontIcon("cloud_done", Color.Black);
  public static readonly FontIcon FONT_ICON_CLOUD_DONE_WHITE = new GoogleFontIcon("cloud_done", Color.White);
  /// <summary>
  /// The sync_problem pair uses a separate name from the sync pair at the top of the icon list, so
  /// the two are distinct icons, not one icon in two states.
  /// </summary>
  public static readonly FontIcon FONT_ICON_SYNC_PROBLEM_BLACK = new GoogleFontIcon("sync_problem", Color.Black);
  public static readonly FontIcon FONT_ICON_SYNC_PROBLEM_WHITE = new GoogleFontIcon("sync_problem", Color.White);
  public static readonly FontIcon FONT_ICON_SEARCH_BLACK = new GoogleFontIcon("search", Color.Black);
  public static readonly FontIcon FONT_ICON_SEARCH_WHITE = new GoogleFontIcon("search", Color.White);
  public static readonly FontIcon FONT_ICON_CLEAR_BLACK = new GoogleFontIcon("clear", Color.Black);
  public static readonly FontIcon FONT_ICON_CLEAR_WHITE = new GoogleFontIcon("clear", Color.White);
  public static readonly FontIcon FONT_ICON_SETTINGS_BLACK = new GoogleFontIcon("settings", Color.Black);
  public static readonly FontIcon FONT_ICON_SETTINGS_WHITE = new GoogleFontIcon("settings", Color.White);
  /// <summary>
  /// FONT_ICON_LEFT_* and FONT_ICON_CHEVRON_LEFT_* further down are built from the same name and
  /// colors but are distinct objects. Code comparing icons by reference will not treat them as the
  /// same icon.
  /// </summary>
  public static readonly FontIcon FONT_ICON_LEFT_BLACK = new GoogleFontIcon("chevron_left", Color.Black);
  public static readonly FontIcon FONT_ICON_LEFT_WHITE = new GoogleFontIcon("chevron_left", Color.White);
  public static readonly FontIcon FONT_ICON_MENU_BLACK = new GoogleFontIcon("menu", Color.Black);
  public static readonly FontIcon FONT_ICON_MENU_WHITE = new GoogleFontIcon("menu", Color.White);
  /// <summary>
  /// Radio buttons and checkboxes each have a checked and an unchecked form, built from different
  /// name strings. Showing a state change means choosing the other field, because each object
  /// carries one fixed name.
  /// </summary>
  public static readonly FontIcon FONT_ICON_RADIO_CHECKED_BLACK = new GoogleFontIcon("radio_button_checked", Color.Black);
  public static readonly FontIcon FONT_ICON_RADIO_CHECKED_WHITE = new GoogleFontIcon("radio_button_checked", Color.White);
  public static readonly FontIcon FONT_ICON_RADIO_UNCHECKED_BLACK = new GoogleFontIcon("radio_button_unchecked", Color.Black);
  public static readonly FontIcon FONT_ICON_RADIO_UNCHECKED_WHITE = new GoogleFontIcon("radio_button_unchecked", Color.White);
  public static readonly FontIcon FONT_ICON_CHECKBOX_CHECKED_BLACK = new GoogleFontIcon("check_box", Color.Black);
  public static readonly FontIcon FONT_ICON_CHECKBOX_CHECKED_WHITE = new GoogleFontIcon("check_box", Color.White);
  public static readonly FontIcon FONT_ICON_CHECKBOX_UNCHECKED_BLACK = new GoogleFontIcon("check_box_outline_blank", Color.Black);
  public static readonly FontIcon FONT_ICON_CHECKBOX_UNCHECKED_WHITE = new GoogleFontIcon("check_box_outline_blank", Color.White);
  public static readonly FontIcon FONT_ICON_DEVICE_TABLET_BLACK = new GoogleFontIcon("tablet_mac", Color.Black);
  public static readonly FontIcon FONT_ICON_DEVICE_TABLET_WHITE = new GoogleFontIcon("tablet_mac", Color.White);
  public static readonly FontIcon FONT_ICON_PAGES_BLACK = new GoogleFontIcon("pages", Color.Black);
  public static readonly FontIcon FONT_ICON_PAGES_WHITE = new GoogleFontIcon("pages", Color.White);
  public static readonly FontIcon FONT_ICON_DONE_BLACK = new GoogleFontIcon("done", Color.Black);
  public static readonly FontIcon FONT_ICON_DONE_WHITE = new GoogleFontIcon("done", Color.White);
  public static readonly FontIcon FONT_ICON_WIFI_TETHERING_BLACK = new GoogleFontIcon("wifi_tethering", Color.Black);
  public static readonly FontIcon FONT_ICON_WIFI_TETHERING_WHITE = new GoogleFontIcon("wifi_tethering", Color.White);
  public static readonly FontIcon FONT_ICON_EVENT_AVAILABLE_BLACK = new GoogleFontIcon("event_available", Color.Black);
  public static readonly FontIcon FONT_ICON_EVENT_AVAILABLE_WHITE = new GoogleFontIcon("event_available", Color.White);
  public static readonly FontIcon FONT_ICON_EVENT_BUSY_BLACK = new GoogleFontIcon("event_busy", Color.Black);
  public static readonly FontIcon FONT_ICON_EVENT_BUSY_WHITE = new GoogleFontIcon("event_busy", Color.White);
  public static readonly FontIcon FONT_ICON_EVENT_NOTE_BLACK = new GoogleFontIcon("event_note", Color.Black);
  public static readonly FontIcon FONT_ICON_EVENT_NOTE_WHITE = new GoogleFontIcon("event_note", Color.White);
  public static readonly FontIcon FONT_ICON_EVENT_BLACK = new GoogleFontIcon("event", Color.Black);
  public static readonly FontIcon FONT_ICON_EVENT_WHITE = new GoogleFontIcon("event", Color.White);
  public static readonly FontIcon FONT_ICON_ATTACH_FILE_BLACK = new GoogleFontIcon("attach_file", Color.Black);
  public static readonly FontIcon FONT_ICON_ATTACH_FILE_WHITE = new GoogleFontIcon("attach_file", Color.White);
  /// <summary>
  /// CALENDAR and TODAY are both built from "today" with the same colors, again as separate
  /// instances. Changing the name string for one does not change the other.
  /// </summary>
  public static readonly FontIcon FONT_ICON_CALENDAR_BLACK = new GoogleFontIcon("today", Color.Black);
  public static readonly FontIcon FONT_ICON_CALENDAR_WHITE = new GoogleFontIcon("today", Color.White);
  public static readonly FontIcon FONT_ICON_TODAY_BLACK = new GoogleFontIcon("today", Color.Black);
  public static readonly FontIcon FONT_ICON_TODAY_WHITE = new GoogleFontIcon("today", Color.White);
  public static readonly FontIcon FONT_ICON_WEB_ASSET_BLACK = new GoogleFontIcon("web_asset", Color.Black);
  public static readonly FontIcon FONT_ICON_WEB_ASSET_WHITE = new GoogleFontIcon("web_asset", Color.White);
  public static readonly FontIcon FONT_ICON_DROPDOWN_BLACK = new GoogleFontIcon("arrow_drop_down", Color.Black);
  public static readonly FontIcon FONT_ICON_DROPDOWN_WHITE = new GoogleFontIcon("arrow_drop_down", Color.White);
  public static readonly FontIcon FONT_ICON_ARROW_BACK_BLACK = new GoogleFontIcon("arrow_back", Color.Black);
  public static readonly FontIcon FONT_ICON_ARROW_BACK_WHITE = new GoogleFontIcon("arrow_back", Color.White);
  public static readonly FontIcon FONT_ICON_ARROW_DOWNWARD_BLACK = new GoogleFontIcon("arrow_downward", Color.Black);
  public static readonly FontIcon FONT_ICON_ARROW_DOWNWARD_WHITE = new GoogleFontIcon("arrow_downward", Color.White);
  /// <summary>
  /// The light and dark green shades are written as hex literals here and repeated for sd_storage,
  /// swap_vert and fitness_center below. They share no constant, so adjusting a shade means editing
  /// every copy, or the icons drift apart.
  /// </summary>
  public static readonly FontIcon FONT_ICON_ARROW_DOWNWARD_LIGHTGREEN = new GoogleFontIcon("arrow_downward", Color.FromHex("#9af09f"));
  public static readonly FontIcon FONT_ICON_ARROW_DOWNWARD_DARKGREEN = new GoogleFontIcon("arrow_downward", Color.FromHex("#0f6842"));
  public static readonly FontIcon FONT_ICON_ARROW_UPWARD_BLACK = new GoogleFontIcon("arrow_upward", Color.Black);
  public static readonly FontIcon FONT_ICON_ARROW_UPWARD_WHITE = new GoogleFontIcon("arrow_upward", Color.White);
  public static readonly FontIcon FONT_ICON_ARROW_UPWARD_LIGHTGREEN = new GoogleFontIcon("arrow_upward", Color.FromHex("#9af09f"));
  public static readonly FontIcon FONT_ICON_ARROW_UPWARD_DARKGREEN = new GoogleFontIcon("arrow_upward", Color.FromHex("#0f6842"));
  public static readonly FontIcon FONT_ICON_LOCK_OPEN_BLACK = new GoogleFontIcon("lock_open", Color.Black);
  public static readonly FontIcon FONT_ICON_LOCK_OPEN_WHITE = new GoogleFontIcon("lock_open", Color.White);
  public static readonly FontIcon FONT_ICON_INFO_OUTLINE_BLACK = new GoogleFontIcon("info_outline", Color.Black);
  public static readonly FontIcon FONT_ICON_INFO_OUTLINE_WHITE = new GoogleFontIcon("info_outline", Color.White);
  public static readonly FontIcon FONT_ICON_PERSON_BLACK = new GoogleFontIcon("person", Color.Black);
  public static readonly FontIcon FONT_ICON_PERSON_WHITE = new GoogleFontIcon("person", Color.White);
  public static readonly FontIcon FONT_ICON_VPN_KEY_BLACK = new GoogleFontIcon("vpn_key", Color.Black);
  public static readonly FontIcon FONT_ICON_VPN_KEY_WHITE = new GoogleFontIcon("vpn_key", Color.White);
  public static readonly FontIcon FONT_ICON_POOL_BLACK = new GoogleFontIcon("pool", Color.Black);
  public static readonly FontIcon FONT_ICON_POOL_WHITE = new GoogleFontIcon("pool", Color.White);
  public static readonly FontIcon FONT_ICON_CODE_BLACK = new GoogleFontIcon("code", Color.Black);
  public static readonly FontIcon FONT_ICON_CODE_WHITE = new GoogleFontIcon("code", Color.White);
  public static readonly FontIcon FONT_ICON_SHOP_BLACK = new GoogleFontIcon("shop", Color.Black);
  public static readonly FontIcon FONT_ICON_SHOP_WHITE = new GoogleFontIcon("shop", Color.White);
  /// <summary>
  /// PEN is built from "create", MODE_EDIT from "mode_edit" and EDIT_MENUGREY from "edit". These
  /// are three field stems with three different name strings, so they are not interchangeable even
  /// where the field names look alike.
  /// </summary>
  public static readonly FontIcon FONT_ICON_PEN_BLACK = new GoogleFontIcon("create", Color.Black);
  public static readonly FontIcon FONT_ICON_PEN_WHITE = new GoogleFontIcon("create", Color.White);
  public static readonly FontIcon FONT_ICON_LIST_BLACK = new GoogleFontIcon("list", Color.Black);
  public static readonly FontIcon FONT_ICON_LIST_WHITE = new GoogleFontIcon("list", Color.White);
  public static readonly FontIcon FONT_ICON_LIST_NUMBERED_BLACK = new GoogleFontIcon("format_list_numbered", Color.Black);
  public static readonly FontIcon FONT_ICON_LIST_NUMBERED_WHITE = new GoogleFontIcon("format_list_numbered", Color.White);
  public static readonly FontIcon FONT_ICON_TIME_TO_LEAVE_BLACK = new GoogleFontIcon("time_to_leave", Color.Black);
  public static readonly FontIcon FONT_ICON_TIME_TO_LEAVE_WHITE = new GoogleFontIcon("time_to_leave", Color.White);
  public static readonly FontIcon FONT_ICON_ASSIGNMENT_BLACK = new GoogleFontIcon("assignment", Color.Black);
  public static readonly FontIcon FONT_ICON_ASSIGNMENT_WHITE = new GoogleFontIcon("assignment", Color.White);
  public static readonly FontIcon FONT_ICON_BUILD_BLACK = new GoogleFontIcon("build", Color.Black);
  public static readonly FontIcon FONT_ICON_BUILD_WHITE = new GoogleFontIcon("build", Color.White);
  public static readonly FontIcon FONT_ICON_DEVICES_OTHER_BLACK = new GoogleFontIcon("devices_other", Color.Black);
  public static readonly FontIcon FONT_ICON_DEVICES_OTHER_WHITE = new GoogleFontIcon("devices_other", Color.White);
  public static readonly FontIcon FONT_ICON_NFC_BLACK = new GoogleFontIcon("nfc", Color.Black);
  public static readonly FontIcon FONT_ICON_NFC_WHITE = new GoogleFontIcon("nfc", Color.White);
  /// <summary>
  /// The newspaper pair uses MaterialDesignFontIcon instead of GoogleFontIcon. Both are stored in
  /// FontIcon fields, so callers cannot tell them apart by field type, but the name string goes to
  /// a different class, which decides how it is read.
  /// </summary>
  public static readonly FontIcon FONT_ICON_NEWSPAPER_VARIANT_BLACK = new MaterialDesignFontIcon("newspaper_variant", Color.Black);
  public static readonly FontIcon FONT_ICON_NEWSPAPER_VARIANT_WHITE = new MaterialDesignFontIcon("newspaper_variant", Color.White);
  public static readonly FontIcon FONT_ICON_RECEIPT_BLACK = new GoogleFontIcon("receipt", Color.Black);
  public static readonly FontIcon FONT_ICON_RECEIPT_WHITE = new GoogleFontIcon("receipt", Color.White);
  public static readonly FontIcon FONT_ICON_LOCAL_OFFER_BLACK = new GoogleFontIcon("local_offer", Color.Black);
  public static readonly FontIcon FONT_ICON_LOCAL_OFFER_WHITE = new GoogleFontIcon("local_offer", Color.White);
  public static readonly FontIcon FONT_ICON_LOCAL_PHONE_BLACK = new GoogleFontIcon("local_phone", Color.Black);
  public static readonly FontIcon FONT_ICON_LOCAL_PHONE_WHITE = new GoogleFontIcon("local_phone", Color.White);
  public static readonly FontIcon FONT_ICON_WALLPAPER_BLACK = new GoogleFontIcon("wallpaper", Color.Black);
  public static readonly FontIcon FONT_ICON_WALLPAPER_WHITE = new GoogleFontIcon("wallpaper", Color.White);
  public static readonly FontIcon FONT_ICON_SUBDIRECTORY_ARROW_RIGHT_BLACK = new GoogleFontIcon("subdirectory_arrow_right", Color.Black);
  public static readonly FontIcon FONT_ICON_SUBDIRECTORY_ARROW_RIGHT_WHITE = new GoogleFontIcon("subdirectory_arrow_right", Color.White);
  public static readonly FontIcon FONT_ICON_DIRECTIONS_CAR_BLACK = new GoogleFontIcon("directions_car", Color.Black);
  public static readonly FontIcon FONT_ICON_DIRECTIONS_CAR_WHITE = new GoogleFontIcon("directions_car", Color.White);
  public static readonly FontIcon FONT_ICON_EXIT_TO_APP_BLACK = new GoogleFontIcon("exit_to_app", Color.Black);
  public static readonly FontIcon FONT_ICON_EXIT_TO_APP_WHITE = new GoogleFontIcon("exit_to_app", Color.White);
  public static readonly FontIcon FONT_ICON_MODE_EDIT_BLACK = new GoogleFontIcon("mode_edit", Color.Black);
  public static readonly FontIcon FONT_ICON_MODE_EDIT_WHITE = new GoogleFontIcon("mode_edit", Color.White);
  public static readonly FontIcon FONT_ICON_CAMERA_ALT_BLACK = new GoogleFontIcon("camera_alt", Color.Black);
  public static readonly FontIcon FONT_ICON_CAMERA_ALT_WHITE = new GoogleFontIcon("camera_alt", Color.White);
  public static readonly FontIcon FONT_ICON_FORMAT_SHAPES_BLACK = new GoogleFontIcon("format_shapes", Color.Black);
  public static readonly FontIcon FONT_ICON_FORMAT_SHAPES_WHITE = new GoogleFontIcon("format_shapes", Color.White);
  public static readonly FontIcon FONT_ICON_IMPORTANT_DEVICES_BLACK = new GoogleFontIcon("important_devices", Color.Black);
  public static readonly FontIcon FONT_ICON_IMPORTANT_DEVICES_WHITE = new GoogleFontIcon("important_devices", Color.White);
  public static readonly FontIcon FONT_ICON_CLOSE_BLACK = new GoogleFontIcon("close", Color.Black);
  public static readonly FontIcon FONT_ICON_CLOSE_WHITE = new GoogleFontIcon("close", Color.White);
  public static readonly FontIcon FONT_ICON_CHECK_BLACK = new GoogleFontIcon("check", Color.Black);
  public static readonly FontIcon FONT_ICON_CHECK_WHITE = new GoogleFontIcon("check", Color.White);
  public static readonly FontIcon FONT_ICON_REPEAT_BLACK = new GoogleFontIcon("repeat", Color.Black);
  public static readonly FontIcon FONT_ICON_REPEAT_WHITE = new GoogleFontIcon("repeat", Color.White);
  public static readonly FontIcon FONT_ICON_TEXT_FIELDS_BLACK = new GoogleFontIcon("text_fields", Color.Black);
  public static readonly FontIcon FONT_ICON_TEXT_FIELDS_WHITE = new GoogleFontIcon("text_fields", Color.White);
  public static readonly FontIcon FONT_ICON_STORE_MALL_DIRECTORY_BLACK = new GoogleFontIcon("store_mall_directory", Color.Black);
  public static readonly FontIcon FONT_ICON_STORE_MALL_DIRECTORY_WHITE = new GoogleFontIcon("store_mall_directory", Color.White);
  public static readonly FontIcon FONT_ICON_FORMAT_ALIGN_LEFT_BLACK = new GoogleFontIcon("format_align_left", Color.Black);
  public static readonly FontIcon FONT_ICON_FORMAT_ALIGN_LEFT_WHITE = new GoogleFontIcon("format_align_left", Color.White);
  public static readonly FontIcon FONT_ICON_EXPAND_LESS_BLACK = new GoogleFontIcon("expand_less", Color.Black);
  public static readonly FontIcon FONT_ICON_EXPAND_LESS_WHITE = new GoogleFontIcon("expand_less", Color.White);
  public static readonly FontIcon FONT_ICON_EXPAND_MORE_BLACK = new GoogleFontIcon("expand_more", Color.Black);
  public static readonly FontIcon FONT_ICON_EXPAND_MORE_WHITE = new GoogleFontIcon("expand_more", Color.White);
  /// <summary>
  /// Field names and icon names differ in several places. GPS is built from "room", TIME from
  /// "timer", and LOGOUT from "power_settings_new". The string argument is what the icon object
  /// receives, so go by it when tracing an icon.
  /// </summary>
  public static readonly FontIcon FONT_ICON_GPS_BLACK = new GoogleFontIcon("room", Color.Black);
  public static readonly FontIcon FONT_ICON_GPS_WHITE = new GoogleFontIcon("room", Color.White);
  public static readonly FontIcon FONT_ICON_TIME_BLACK = new GoogleFontIcon("timer", Color.Black);
  public static readonly FontIcon FONT_ICON_TIME_WHITE = new GoogleFontIcon("timer", Color.White);
  public static readonly FontIcon FONT_ICON_VIEW_QUILT_BLACK = new GoogleFontIcon("view_quilt", Color.Black);
  public static readonly FontIcon FONT_ICON_VIEW_QUILT_WHITE = new GoogleFontIcon("view_quilt", Color.White);
  public static readonly FontIcon FONT_ICON_NOTIFICATIONS_NONE_BLACK = new GoogleFontIcon("notifications_none", Color.Black);
  /// <summary>
  /// The grey variant uses a hex literal where its neighbours use named colors, and
  /// notifications_none is the only shape with a grey variant of this literal.
  /// </summary>
  public static readonly FontIcon FONT_ICON_NOTIFICATIONS_NONE_GREY = new GoogleFontIcon("notifications_none", Color.FromHex("#808080"));
  public static readonly FontIcon FONT_ICON_NOTIFICATIONS_NONE_WHITE = new GoogleFontIcon("notifications_none", Color.White);
  public static readonly FontIcon FONT_ICON_NOTIFICATIONS_ACTIVE_BLACK = new GoogleFontIcon("notifications_active", Color.Black);
  public static readonly FontIcon FONT_ICON_NOTIFICATIONS_ACTIVE_WHITE = new GoogleFontIcon("notifications_active", Color.White);
  /// <summary>
  /// The notifications_active icon has four extra colors, a light and a full shade each of green
  /// and of orange. Each is its own instance beside the black and white ones, all built from the
  /// same name.
  /// </summary>
  public static readonly FontIcon FONT_ICON_NOTIFICATIONS_ACTIVE_GREEN_LIGHT = new GoogleFontIcon("notifications_active", Color.FromHex("#94D5C3"));
  public static readonly FontIcon FONT_ICON_NOTIFICATIONS_ACTIVE_GREEN = new GoogleFontIcon("notifications_active", Color.FromHex("#29AB87"));
  public static readonly FontIcon FONT_ICON_NOTIFICATIONS_ACTIVE_ORANGE_LIGHT = new GoogleFontIcon("notifications_active", Color.FromHex("#f5b28f"));
  public static readonly FontIcon FONT_ICON_NOTIFICATIONS_ACTIVE_ORANGE = new GoogleFontIcon("notifications_active", Color.FromHex("#F19260"));
  public static readonly FontIcon FONT_ICON_FLASH_AUTO_BLACK = new GoogleFontIcon("flash_auto", Color.Black);
  public static readonly FontIcon FONT_ICON_FLASH_AUTO_WHITE = new GoogleFontIcon("flash_auto", Color.White);
  public static readonly FontIcon FONT_ICON_FLASH_OFF_BLACK = new GoogleFontIcon("flash_off", Color.Black);
  public static readonly FontIcon FONT_ICON_FLASH_OFF_WHITE = new GoogleFontIcon("flash_off", Color.White);
  public static readonly FontIcon FONT_ICON_FLASH_ON_BLACK = new GoogleFontIcon("flash_on", Color.Black);
  public static readonly FontIcon FONT_ICON_FLASH_ON_WHITE = new GoogleFontIcon("flash_on", Color.White);
  public static readonly FontIcon FONT_ICON_PHOTO_CAMERA_BLACK = new GoogleFontIcon("photo_camera", Color.Black);
  public static readonly FontIcon FONT_ICON_PHOTO_CAMERA_WHITE = new GoogleFontIcon("photo_camera", Color.White);
  public static readonly FontIcon FONT_ICON_SWITCH_CAMERA_BLACK = new GoogleFontIcon("switch_camera", Color.Black);
  public static readonly FontIcon FONT_ICON_SWITCH_CAMERA_WHITE = new GoogleFontIcon("switch_camera", Color.White);
  public static readonly FontIcon FONT_ICON_FLIGHT_BLACK = new GoogleFontIcon("flight", Color.Black);
  public static readonly FontIcon FONT_ICON_FLIGHT_WHITE = new GoogleFontIcon("flight", Color.White);
  public static readonly FontIcon FONT_ICON_LOCAL_PARKING_BLACK = new GoogleFontIcon("local_parking", Color.Black);
  public static readonly FontIcon FONT_ICON_LOCAL_PARKING_WHITE = new GoogleFontIcon("local_parking", Color.White);
  public static readonly FontIcon FONT_ICON_RESTAURANT_BLACK = new GoogleFontIcon("restaurant", Color.Black);
  public static readonly FontIcon FONT_ICON_RESTAURANT_WHITE = new GoogleFontIcon("restaurant", Color.White);
  public static readonly FontIcon FONT_ICON_EV_STATION_BLACK = new GoogleFontIcon("ev_station", Color.Black);
  public static readonly FontIcon FONT_ICON_EV_STATION_WHITE = new GoogleFontIcon("ev_station", Color.White);
  public static readonly FontIcon FONT_ICON_HOTEL_BLACK = new GoogleFontIcon("hotel", Color.Black);
  public static readonly FontIcon FONT_ICON_HOTEL_WHITE = new GoogleFontIcon("hotel", Color.White);
  public static readonly FontIcon FONT_ICON_HOME_BLACK = new GoogleFontIcon("home", Color.Black);
  public static readonly FontIcon FONT_ICON_HOME_WHITE = new GoogleFontIcon("home", Color.White);
  public static readonly FontIcon FONT_ICON_LOGOUT_BLACK = new GoogleFontIcon("power_settings_new", Color.Black);
  public static readonly FontIcon FONT_ICON_LOGOUT_WHITE = new GoogleFontIcon("power_settings_new", Color.White);
  public static readonly FontIcon FONT_ICON_SD_STORAGE_BLACK = new GoogleFontIcon("sd_storage", Color.Black);
  public static readonly FontIcon FONT_ICON_SD_STORAGE_WHITE = new GoogleFontIcon("sd_storage", Color.White);
  public static readonly FontIcon FONT_ICON_SD_STORAGE_LIGHTGREEN = new GoogleFontIcon("sd_storage", Color.FromHex("#9af09f"));
  public static readonly FontIcon FONT_ICON_SD_STORAGE_DARKGREEN = new GoogleFontIcon("sd_storage", Color.FromHex("#0f6842"));
  public static readonly FontIcon FONT_ICON_SWAP_VERT_BLACK = new GoogleFontIcon("swap_vert", Color.Black);
  public static readonly FontIcon FONT_ICON_SWAP_VERT_WHITE = new GoogleFontIcon("swap_vert", Color.White);
  public static readonly FontIcon FONT_ICON_SWAP_VERT_LIGHTGREEN = new GoogleFontIcon("swap_vert", Color.FromHex("#9af09f"));
  public static readonly FontIcon FONT_ICON_SWAP_VERT_DARKGREEN = new GoogleFontIcon("swap_vert", Color.FromHex("#0f6842"));
  /// <summary>
  /// swap_vert adds a red variant to the black, white and two green variants it shares with
  /// sd_storage. Its red literal appears nowhere else in the class.
  /// </summary>
  public static readonly FontIcon FONT_ICON_SWAP_VERT_RED = new GoogleFontIcon("swap_vert", Color.FromHex("#e14035"));
  public static readonly FontIcon FONT_ICON_SWAP_CALLS_BLACK = new GoogleFontIcon("swap calls", Color.Black);
  public static readonly FontIcon FONT_ICON_SWAP_CALLS_WHITE = new GoogleFontIcon("swap calls", Color.White);
  public static readonly FontIcon FONT_ICON_POWER_BLACK = new GoogleFontIcon("power", Color.Black);
  public static readonly FontIcon FONT_ICON_POWER_WHITE = new GoogleFontIcon("power", Color.White);
  public static readonly FontIcon FONT_ICON_HEALING_BLACK = new GoogleFontIcon("healing", Color.Black);
  public static readonly FontIcon FONT_ICON_HEALING_WHITE = new GoogleFontIcon("healing", Color.White);
  public static readonly FontIcon FONT_ICON_CONTENT_COPY_BLACK = new GoogleFontIcon("content_copy", Color.Black);
  public static readonly FontIcon FONT_ICON_CONTENT_COPY_WHITE = new GoogleFontIcon("content_copy", Color.White);
  public static readonly FontIcon FONT_ICON_CONTENT_CUT_BLACK = new GoogleFontIcon("content_cut", Color.Black);
  public static readonly FontIcon FONT_ICON_CONTENT_CUT_WHITE = new GoogleFontIcon("content_cut", Color.White);
  public static readonly FontIcon FONT_ICON_CONTENT_PASTE_BLACK = new GoogleFontIcon("content_paste", Color.Black);
  public static readonly FontIcon FONT_ICON_CONTENT_PASTE_WHITE = new GoogleFontIcon("content_paste", Color.White);
  public static readonly FontIcon FONT_ICON_BOOK_BLACK = new GoogleFontIcon("book", Color.Black);
  public static readonly FontIcon FONT_ICON_BOOK_WHITE = new GoogleFontIcon("book", Color.White);
  public static readonly FontIcon FONT_ICON_MOOD_BLACK = new GoogleFontIcon("mood", Color.Black);
  public static readonly FontIcon FONT_ICON_MOOD_WHITE = new GoogleFontIcon("mood", Color.White);
  public static readonly FontIcon FONT_ICON_MOOD_BAD_BLACK = new GoogleFontIcon("mood_bad", Color.Black);
  public static readonly FontIcon FONT_ICON_MOOD_BAD_WHITE = new GoogleFontIcon("mood_bad", Color.White);
  public static readonly FontIcon FONT_ICON_PHONE_BLACK = new GoogleFontIcon("phone", Color.Black);
  public static readonly FontIcon FONT_ICON_PHONE_WHITE = new GoogleFontIcon("phone", Color.White);
  public static readonly FontIcon FONT_ICON_EMAIL_BLACK = new GoogleFontIcon("email", Color.Black);
  public static readonly FontIcon FONT_ICON_EMAIL_WHITE = new GoogleFontIcon("email", Color.White);
  public static readonly FontIcon FONT_ICON_OPEN_IN_BROWSER_BLACK = new GoogleFontIcon("open_in_browser", Color.Black);
  public static readonly FontIcon FONT_ICON_OPEN_IN_BROWSER_WHITE = new GoogleFontIcon("open_in_browser", Color.White);
  public static readonly FontIcon FONT_ICON_REPORT_BLACK = new GoogleFontIcon("report", Color.Black);
  public static readonly FontIcon FONT_ICON_REPORT_WHITE = new GoogleFontIcon("report", Color.White);
  public static readonly FontIcon FONT_ICON_HELP_OUTLINE_BLACK = new GoogleFontIcon("help_outline", Color.Black);
  public static readonly FontIcon FONT_ICON_HELP_OUTLINE_WHITE = new GoogleFontIcon("help_outline", Color.White);
  public static readonly FontIcon FONT_ICON_FEEDBACK_BLACK = new GoogleFontIcon("feedback", Color.Black);
  public static readonly FontIcon FONT_ICON_FEEDBACK_WHITE = new GoogleFontIcon("feedback", Color.White);
  public static readonly FontIcon FONT_ICON_FITNESS_CENTER_BLACK = new GoogleFontIcon("fitness_center", Color.Black);
  public static readonly FontIcon FONT_ICON_FITNESS_CENTER_WHITE = new GoogleFontIcon("fitness_center", Color.White);
  public static readonly FontIcon FONT_ICON_FITNESS_CENTER_LIGHTGREEN = new GoogleFontIcon("fitness_center", Color.FromHex("#9af09f"));
  public static readonly FontIcon FONT_ICON_FITNESS_CENTER_DARKGREEN = new GoogleFontIcon("fitness_center", Color.FromHex("#0f6842"));
  public static readonly FontIcon FONT_ICON_LOCAL_SHIPPING_BLACK = new GoogleFontIcon("local_shipping", Color.Black);
  public static readonly FontIcon FONT_ICON_LOCAL_SHIPPING_WHITE = new GoogleFontIcon("local_shipping", Color.White);
  public static readonly FontIcon FONT_ICON_DIRECTIONS_BLACK = new GoogleFontIcon("directions", Color.Black);
  public static readonly FontIcon FONT_ICON_DIRECTIONS_WHITE = new GoogleFontIcon("directions", Color.White);
  public static readonly FontIcon FONT_ICON_ACCESS_ALARM_BLACK = new GoogleFontIcon("access_alarm", Color.Black);
  public static readonly FontIcon FONT_ICON_ACCESS_ALARM_WHITE = new GoogleFontIcon("access_alarm", Color.White);
  public static readonly FontIcon FONT_ICON_ACCESS_TIME_BLACK = new GoogleFontIcon("access_time", Color.Black);
  public static readonly FontIcon FONT_ICON_ACCESS_TIME_WHITE = new GoogleFontIcon("access_time", Color.White);
  public static readonly FontIcon FONT_ICON_ADD_CIRCLE_OUTLINE_BLACK = new GoogleFontIcon("add_circle_outline", Color.Black);
  public static readonly FontIcon FONT_ICON_ADD_CIRCLE_OUTLINE_WHITE = new GoogleFontIcon("add_circle_outline", Color.White);
  public static readonly FontIcon FONT_ICON_GROUP_BLACK = new GoogleFontIcon("group", Color.Black);
  public static readonly FontIcon FONT_ICON_GROUP_WHITE = new GoogleFontIcon("group", Color.White);
  public static readonly FontIcon FONT_ICON_PICTURE_IN_PICTURE_BLACK = new GoogleFontIcon("picture_in_picture", Color.Black);
  public static readonly FontIcon FONT_ICON_PICTURE_IN_PICTURE_WHITE = new GoogleFontIcon("picture_in_picture", Color.White);
  public static readonly FontIcon FONT_ICON_ASPECT_RATIO_BLACK = new GoogleFontIcon("aspect_ratio", Color.Black);
  public static readonly FontIcon FONT_ICON_ASPECT_RATIO_WHITE = new GoogleFontIcon("aspect_ratio", Color.White);
  public static readonly FontIcon FONT_ICON_FOLDER_BLACK = new GoogleFontIcon("folder", Color.Black);
  public static readonly FontIcon FONT_ICON_FOLDER_WHITE = new GoogleFontIcon("folder", Color.White);
  public static readonly FontIcon FONT_ICON_FOLDER_OPEN_BLACK = new GoogleFontIcon("folder_open", Color.Black);
  public static readonly FontIcon FONT_ICON_FOLDER_OPEN_WHITE = new GoogleFontIcon("folder_open", Color.White);
  public static readonly FontIcon FONT_ICON_LAYERS_BLACK = new GoogleFontIcon("layers", Color.Black);
  public static readonly FontIcon FONT_ICON_LAYERS_WHITE = new GoogleFontIcon("layers", Color.White);
  public static readonly FontIcon FONT_ICON_BUSINESS_BLACK = new GoogleFontIcon("business", Color.Black);
  public static readonly FontIcon FONT_ICON_BUSINESS_WHITE = new GoogleFontIcon("business", Color.White);
  public static readonly FontIcon FONT_ICON_LOCATION_CITY_BLACK = new GoogleFontIcon("location_city", Color.Black);
  public static readonly FontIcon FONT_ICON_LOCATION_CITY_WHITE = new GoogleFontIcon("location_city", Color.White);
  public static readonly FontIcon FONT_ICON_TRENDING_UP_BLACK = new GoogleFontIcon("trending_up", Color.Black);
  public static readonly FontIcon FONT_ICON_TRENDING_UP_WHITE = new GoogleFontIcon("trending_up", Color.White);
  public static readonly FontIcon FONT_ICON_TRANSFER_WITHIN_A_STATION_BLACK = new GoogleFontIcon("transfer_within_a_station", Color.Black);
  public static readonly FontIcon FONT_ICON_TRANSFER_WITHIN_A_STATION_WHITE = new GoogleFontIcon("transfer_within_a_station", Color.White);
  public static readonly FontIcon FONT_ICON_DIRECTIONS_WALK_BLACK = new GoogleFontIcon("directions_walk", Color.Black);
  public static readonly FontIcon FONT_ICON_DIRECTIONS_WALK_WHITE = new GoogleFontIcon("directions_walk", Color.White);
  public static readonly FontIcon FONT_ICON_DIRECTIONS_FAST_FORWARD_BLACK = new GoogleFontIcon("fast_forward", Color.Black);
  public static readonly FontIcon FONT_ICON_DIRECTIONS_FAST_FORWARD_WHITE = new GoogleFontIcon("fast_forward", Color.White);
  public static readonly FontIcon FONT_ICON_CHEVRON_LEFT_BLACK = new GoogleFontIcon("chevron_left", Color.Black);
  public static readonly FontIcon FONT_ICON_CHEVRON_LEFT_WHITE = new GoogleFontIcon("chevron_left", Color.White);
  public static readonly FontIcon FONT_ICON_CAMERA_ROLL_BLACK = new GoogleFontIcon("camera_roll", Color.Black);
  public static readonly FontIcon FONT_ICON_CAMERA_ROLL_WHITE = new GoogleFontIcon("camera_roll", Color.White);
  public static readonly FontIcon FONT_ICON_DELETE_BLACK = new GoogleFontIcon("delete", Color.Black);
  public static readonly FontIcon FONT_ICON_DELETE_WHITE = new GoogleFontIcon("delete", Color.White);
  /// <summary>
  /// The red delete icon and the red clear icon below use the same hex literal, written twice
  /// rather than shared.
  /// </summary>
  public static readonly FontIcon FONT_ICON_DELETE_RED = new GoogleFontIcon("delete", Color.FromHex("#cd0100"));
  public static readonly FontIcon FONT_ICON_STAR_BLACK = new GoogleFontIcon("star", Color.Black);
  public static readonly FontIcon FONT_ICON_STAR_WHITE = new GoogleFontIcon("star", Color.White);
  /// <summary>
  /// The yellow and grey stars use hex literals, while the black and white stars use the named
  /// colors. All four are built from "star".
  /// </summary>
  public static readonly FontIcon FONT_ICON_STAR_YELLOW = new GoogleFontIcon("star", Color.FromHex("#ffa500"));
  public static readonly FontIcon FONT_ICON_STAR_GREY = new GoogleFontIcon("star", Color.FromHex("#cccccc"));
  /// <summary>
  /// The blue gesture and add icons repeat one hex literal. SAVE_GREEN and CLEAR_RED nearby exist
  /// in that one color only, with no black or white counterpart.
  /// </summary>
  public static readonly FontIcon FONT_ICON_GESTURE_BLUE = new GoogleFontIcon("gesture", Color.FromHex("#0066cd"));
  public static readonly FontIcon FONT_ICON_ADD_BLUE = new GoogleFontIcon("add", Color.FromHex("#0066cd"));
  public static readonly FontIcon FONT_ICON_CLEAR_RED = new GoogleFontIcon("clear", Color.FromHex("#cd0100"));
  public static readonly FontIcon FONT_ICON_SAVE_GREEN = new GoogleFontIcon("save", Color.FromHex("#00cd67"));
  public static readonly FontIcon FONT_ICON_ADD_BLACK = new GoogleFontIcon("add", Color.Black);
  public static readonly FontIcon FONT_ICON_ADD_WHITE = new GoogleFontIcon("add", Color.White);
  public static readonly FontIcon FONT_ICON_REMOVE_BLACK = new GoogleFontIcon("remove", Color.Black);
  public static readonly FontIcon FONT_ICON_REMOVE_WHITE = new GoogleFontIcon("remove", Color.White);
  public static readonly FontIcon FONT_ICON_REFRESH_BLACK = new GoogleFontIcon("refresh", Color.Black);
  /// <summary>
  /// REFRESH and CIRCLE exist only in black. CIRCLE is built from "panorama_fish_eye", which does
  /// not contain the word circle, unlike REMOVE_CIRCLE and ADD_CIRCLE below.
  /// </summary>
  public static readonly FontIcon FONT_ICON_CIRCLE_BLACK = new GoogleFontIcon("panorama_fish_eye", Color.Black);
  public static readonly FontIcon FONT_ICON_REMOVE_CIRCLE_BLACK = new GoogleFontIcon("remove_circle", Color.Black);
  public static readonly FontIcon FONT_ICON_REMOVE_CIRCLE_WHITE = new GoogleFontIcon("remove_circle", Color.White);
  public static readonly FontIcon FONT_ICON_ADD_CIRCLE_BLACK = new GoogleFontIcon("add_circle", Color.Black);
  public static readonly FontIcon FONT_ICON_ADD_CIRCLE_WHITE = new GoogleFontIcon("add_circle", Color.White);
  /// <summary>
  /// FONT_ICON_KEY holds the same name and color as FONT_ICON_VPN_KEY_BLACK, and FONT_ICON_CHECKBOX
  /// the same as FONT_ICON_CHECKBOX_CHECKED_BLACK. Each is its own instance, so changing one does
  /// not change its twin.
  /// </summary>
  public static readonly FontIcon FONT_ICON_KEY = new GoogleFontIcon("vpn_key", Color.Black);
  public static readonly FontIcon FONT_ICON_CAMERA = new GoogleFontIcon("phone_camera", Color.Black);
  public static readonly FontIcon FONT_ICON_CHECKBOX = new GoogleFontIcon("check_box", Color.Black);
  /// <summary>
  /// These colors must stay above the icons that use them. Static readonly fields are initialized
  /// from top to bottom, so an icon placed above COLOR_ROLLOUT_GREEN would receive the Color
  /// default value at that moment instead of the parsed hex color, and the compiler accepts that
  /// order without complaint.
  /// </summary>
  public static readonly Color COLOR_ROLLOUT_GREEN = Color.FromHex("#66D697");
  public static readonly Color COLOR_ROLLOUT_RED = Color.FromHex("#f26249");
  public static readonly Color COLOR_ROLLOUT_YELLOW = Color.FromHex("#f2b749");
  public static readonly Color COLOR_ROLLOUT_ORANGE = Color.FromHex("#ef6e19");
  /// <summary>
  /// From here, the rollout icons take their state colors from the COLOR_ROLLOUT_* fields, so
  /// changing one of those colors recolors every icon that uses it, unlike the repeated hex
  /// literals elsewhere. For example, COLOR_ROLLOUT_RED feeds CLOSE_RED, DIRECTIONS_CAR_RED and
  /// every other _RED variant in this block.
  /// </summary>
  public static readonly FontIcon FONT_ICON_DONE_GREEN = new GoogleFontIcon("done", COLOR_ROLLOUT_GREEN);
  public static readonly FontIcon FONT_ICON_CLOSE_YELLOW = new GoogleFontIcon("close", COLOR_ROLLOUT_YELLOW);
  public static readonly FontIcon FONT_ICON_CLOSE_RED = new GoogleFontIcon("close", COLOR_ROLLOUT_RED);
  public static readonly FontIcon FONT_ICON_DIRECTIONS_CAR_GREEN = new GoogleFontIcon("directions_car", COLOR_ROLLOUT_GREEN);
  public static readonly FontIcon FONT_ICON_DIRECTIONS_CAR_YELLOW = new GoogleFontIcon("directions_car", COLOR_ROLLOUT_YELLOW);
  public static readonly FontIcon FONT_ICON_DIRECTIONS_CAR_RED = new GoogleFontIcon("directions_car", COLOR_ROLLOUT_RED);
  public static readonly FontIcon FONT_ICON_EXIT_TO_APP_GREEN = new GoogleFontIcon("exit_to_app", COLOR_ROLLOUT_GREEN);
  public static readonly FontIcon FONT_ICON_EXIT_TO_APP_YELLOW = new GoogleFontIcon("exit_to_app", COLOR_ROLLOUT_YELLOW);
  public static readonly FontIcon FONT_ICON_EXIT_TO_APP_RED = new GoogleFontIcon("exit_to_app", COLOR_ROLLOUT_RED);
  public static readonly FontIcon FONT_ICON_DEVICES_OTHER_GREEN = new GoogleFontIcon("devices_other", COLOR_ROLLOUT_GREEN);
  public static readonly FontIcon FONT_ICON_DEVICES_OTHER_YELLOW = new GoogleFontIcon("devices_other", COLOR_ROLLOUT_YELLOW);
  public static readonly FontIcon FONT_ICON_DEVICES_OTHER_RED = new GoogleFontIcon("devices_other", COLOR_ROLLOUT_RED);
  /// <summary>
  /// Only devices_other, tablet_mac and pages get an orange variant. The other rollout icons stop
  /// at green, yellow and red, and done has green only.
  /// </summary>
  public static readonly FontIcon FONT_ICON_DEVICES_OTHER_ORANGE = new GoogleFontIcon("devices_other", COLOR_ROLLOUT_ORANGE);
  public static readonly FontIcon FONT_ICON_DEVICE_TABLET_GREEN = new GoogleFontIcon("tablet_mac", COLOR_ROLLOUT_GREEN);
  public static readonly FontIcon FONT_ICON_DEVICE_TABLET_YELLOW = new GoogleFontIcon("tablet_mac", COLOR_ROLLOUT_YELLOW);
  public static readonly FontIcon FONT_ICON_DEVICE_TABLET_RED = new GoogleFontIcon("tablet_mac", COLOR_ROLLOUT_RED);
  public static readonly FontIcon FONT_ICON_DEVICE_TABLET_ORANGE = new GoogleFontIcon("tablet_mac", COLOR_ROLLOUT_ORANGE);
  public static readonly FontIcon FONT_ICON_CAMERA_ALT_GREEN = new GoogleFontIcon("camera_alt", COLOR_ROLLOUT_GREEN);
  public static readonly FontIcon FONT_ICON_CAMERA_ALT_YELLOW = new GoogleFontIcon("camera_alt", COLOR_ROLLOUT_YELLOW);
  public static readonly FontIcon FONT_ICON_CAMERA_ALT_RED = new GoogleFontIcon("camera_alt", COLOR_ROLLOUT_RED);
  public static readonly FontIcon FONT_ICON_FORMAT_SHAPES_GREEN = new GoogleFontIcon("format_shapes", COLOR_ROLLOUT_GREEN);
  public static readonly FontIcon FONT_ICON_FORMAT_SHAPES_YELLOW = new GoogleFontIcon("format_shapes", COLOR_ROLLOUT_YELLOW);
  public static readonly FontIcon FONT_ICON_FORMAT_SHAPES_RED = new GoogleFontIcon("format_shapes", COLOR_ROLLOUT_RED);
  public static readonly FontIcon FONT_ICON_TEXT_FIELDS_GREEN = new GoogleFontIcon("text_fields", COLOR_ROLLOUT_GREEN);
  public static readonly FontIcon FONT_ICON_TEXT_FIELDS_YELLOW = new GoogleFontIcon("text_fields", COLOR_ROLLOUT_YELLOW);
  public static readonly FontIcon FONT_ICON_TEXT_FIELDS_RED = new GoogleFontIcon("text_fields", COLOR_ROLLOUT_RED);
  public static readonly FontIcon FONT_ICON_LOCAL_OFFER_GREEN = new GoogleFontIcon("local_offer", COLOR_ROLLOUT_GREEN);
  public static readonly FontIcon FONT_ICON_LOCAL_OFFER_YELLOW = new GoogleFontIcon("local_offer", COLOR_ROLLOUT_YELLOW);
  public static readonly FontIcon FONT_ICON_LOCAL_OFFER_RED = new GoogleFontIcon("local_offer", COLOR_ROLLOUT_RED);
  public static readonly FontIcon FONT_ICON_ASSIGNMENT_GREEN = new GoogleFontIcon("assignment", COLOR_ROLLOUT_GREEN);
  public static readonly FontIcon FONT_ICON_ASSIGNMENT_YELLOW = new GoogleFontIcon("assignment", COLOR_ROLLOUT_YELLOW);
  public static readonly FontIcon FONT_ICON_ASSIGNMENT_RED = new GoogleFontIcon("assignment", COLOR_ROLLOUT_RED);
  public static readonly FontIcon FONT_ICON_DIRECTIONS_WALK_GREEN = new GoogleFontIcon("directions_walk", COLOR_ROLLOUT_GREEN);
  public static readonly FontIcon FONT_ICON_DIRECTIONS_WALK_YELLOW = new GoogleFontIcon("directions_walk", COLOR_ROLLOUT_YELLOW);
  public static readonly FontIcon FONT_ICON_DIRECTIONS_WALK_RED = new GoogleFontIcon("directions_walk", COLOR_ROLLOUT_RED);
  public static readonly FontIcon FONT_ICON_PAGES_GREEN = new GoogleFontIcon("pages", COLOR_ROLLOUT_GREEN);
  public static readonly FontIcon FONT_ICON_PAGES_YELLOW = new GoogleFontIcon("pages", COLOR_ROLLOUT_YELLOW);
  public static readonly FontIcon FONT_ICON_PAGES_RED = new GoogleFontIcon("pages", COLOR_ROLLOUT_RED);
  public static readonly FontIcon FONT_ICON_PAGES_ORANGE = new GoogleFontIcon("pages", COLOR_ROLLOUT_ORANGE);
  /// <summary>
  /// The grey and orange clear icons use MaterialDesignFontIcon, while the black, white and red
  /// clear icons above use GoogleFontIcon. Icons with the same field stem can therefore come from
  /// different icon classes.
  /// </summary>
  public static readonly FontIcon FONT_ICON_CLEAR_GREY = new MaterialDesignFontIcon("clear", Color.FromHex("#7d7d7d"));
  public static readonly FontIcon FONT_ICON_CLEAR_ORANGE = new MaterialDesignFontIcon("clear", Color.FromHex("#e0632d"));
  /// <summary>
  /// The link_off and wifi icons all use MaterialDesignFontIcon. They repeat the red, grey and
  /// orange literals of the neighbouring clear and wifi_star icons, while the green wifi literal
  /// appears only once.
  /// </summary>
  public static readonly FontIcon FONT_ICON_LINK_OFF_RED = new MaterialDesignFontIcon("link_off", Color.FromHex("#e0372d"));
  public static readonly FontIcon FONT_ICON_WIFI_STAR_ORANGE = new MaterialDesignFontIcon("wifi_star", Color.FromHex("#e0632d"));
  public static readonly FontIcon FONT_ICON_WIFI_STRENGTH_1_ALERT_RED = new MaterialDesignFontIcon("wifi_strength_1_alert", Color.FromHex("#e0372d"));
  public static readonly FontIcon FONT_ICON_WIFI_STRENGTH_1_ALERT_GREY = new MaterialDesignFontIcon("wifi_strength_1_alert", Color.FromHex("#7d7d7d"));
  public static readonly FontIcon FONT_ICON_WIFI_GREY = new MaterialDesignFontIcon("wifi", Color.FromHex("#7d7d7d"));
  public static readonly FontIcon FONT_ICON_WIFI_GREEN = new MaterialDesignFontIcon("wifi", Color.FromHex("#19a768"));
  /// <summary>
  /// Every MENUGREY icon repeats the literal "#555555", as does VISIBILITY_OFF_CHECKBOX below. They
  /// share no constant, so the menu grey lives in each line separately.
  /// </summary>
  public static readonly FontIcon FONT_ICON_ADD_CIRCLE_OUTLINE_MENUGREY = new GoogleFontIcon("add_circle_outline", Color.FromHex("#555555"));
  public static readonly FontIcon FONT_ICON_FILE_UPLOAD_MENUGREY = new GoogleFontIcon("file_upload", Color.FromHex("#555555"));
  public static readonly FontIcon FONT_ICON_SAVE_MENUGREY = new GoogleFontIcon("save", Color.FromHex("#555555"));
  public static readonly FontIcon FONT_ICON_EXIT_TO_APP_MENUGREY = new GoogleFontIcon("exit_to_app", Color.FromHex("#555555"));
  public static readonly FontIcon FONT_ICON_SETTINGS_INPUT_COMPONENT_MENUGREY = new GoogleFontIcon("settings_input_component", Color.FromHex("#555555"));
  public static readonly FontIcon FONT_ICON_PERSON_MENUGREY = new GoogleFontIcon("person", Color.FromHex("#555555"));
  public static readonly FontIcon FONT_ICON_DELETE_MENUGREY = new GoogleFontIcon("delete", Color.FromHex("#555555"));
  public static readonly FontIcon FONT_ICON_HELP_OUTLINE_MENUGREY = new GoogleFontIcon("help_outline", Color.FromHex("#555555"));
  public static readonly FontIcon FONT_ICON_LENS_MENUGREY = new GoogleFontIcon("lens", Color.FromHex("#555555"));
  public static readonly FontIcon FONT_ICON_CANCEL_MENUGREY = new GoogleFontIcon("cancel", Color.FromHex("#555555"));
  public static readonly FontIcon FONT_ICON_ADJUST_MENUGREY = new GoogleFontIcon("adjust", Color.FromHex("#555555"));
  public static readonly FontIcon FONT_ICON_SHOP_MENUGREY = new GoogleFontIcon("shop", Color.FromHex("#555555"));
  public static readonly FontIcon FONT_ICON_EDIT_MENUGREY = new GoogleFontIcon("edit", Color.FromHex("#555555"));
  /// <summary>
  /// This color is read from HardcodedStyles.ColorCheckboxActiveBackground once, when this class
  /// initializes. Color is a struct, so the icon receives a copy, and a later change to that member
  /// does not reach this icon.
  /// </summary>
  public static readonly FontIcon FONT_ICON_VISIBILITY_CHECKBOX = new GoogleFontIcon("visibility", HardcodedStyles.ColorCheckboxActiveBackground);
  public static readonly FontIcon FONT_ICON_VISIBILITY_OFF_CHECKBOX = new GoogleFontIcon("visibility_off", Color.FromHex("#555555"));
  /// <summary>
  /// The remaining CHECKBOX icons pair hotel, timeline and lock shapes with fixed hex literals. The
  /// hotel, timeline and open-lock icons share one literal, and the closed lock uses its own.
  /// </summary>
  public static readonly FontIcon FONT_ICON_HOTEL_CHECKBOX = new GoogleFontIcon("hotel", Color.FromHex("#2A2A2A"));
  public static readonly FontIcon FONT_ICON_TIMELINE_CHECKBOX = new GoogleFontIcon("timeline", Color.FromHex("#2A2A2A"));
  public static readonly FontIcon FONT_ICON_LOCK_CHECKBOX = new GoogleFontIcon("lock", Color.FromHex("#2B913A"));
  public static readonly FontIcon FONT_ICON_LOCK_OPEN_CHECKBOX = new GoogleFontIcon("lock_open", Color.FromHex("#2A2A2A"));

  // Support Methods ===============================================================================

  public static string TextFromResource(Assembly assembly, string directory, string fileName)
  {
    // Only directory is coerced. A null or empty fileName is dropped by the filter below as well,
    // which leaves the directory alone as the resource name, and that name is then looked up like
    // any other.
    directory = directory ?? String.Empty;
    // Empty parts are dropped before joining, so no leading or doubled dot appears. For example,
    // ("ALVITIA.Framework.Assets", "_imprint.html") becomes
    // "ALVITIA.Framework.Assets._imprint.html", and (null, "x.html") becomes just "x.html".
    string path = (new string[] { directory, fileName }).Where(s => !String.IsNullOrEmpty(s)).Join(".");

    // GetManifestResourceStream looks for an exact match of the joined name and returns null when
    // the assembly has no such resource, which the using statement tolerates. A null assembly
    // argument is not checked and fails here with a NullReferenceException.
    using (Stream stream = assembly.GetManifestResourceStream(path))
    {
      // Only a found resource is read. A missing one skips the whole block and ends at the
      // empty-string return below.
      if (stream != null)
      {
        // StreamReader reads UTF-8 unless the file starts with a byte order mark naming another
        // encoding, so the HTML files must be UTF-8 or carry such a mark for non-ASCII characters
        // to come through intact. Disposing the reader also closes the stream.
        using (var reader = new StreamReader(stream))
        {
          // The whole file becomes one string before any replacement, so a keyword is always seen
          // whole, however large the file is.
          string text = reader.ReadToEnd();

          // patch keywords with actual values

          text = text.Replace("APP_VERSION", Platform.MSBuild.AppVersionName);
          // Each Replace is ordinal and case-sensitive, and replaces every occurrence, even inside
          // longer words, so "APP_NAMES" would become the title followed by "S". The calls run in
          // sequence, so any text inserted for APP_VERSION is itself searched for APP_NAME. For
          // example, "APP_NAME APP_VERSION" becomes "<title> <version>". If either Platform value
          // is null, String.Replace removes the keyword and inserts nothing.
          text = text.Replace("APP_NAME", Platform.ApplicationDetails.AppTitleLong);
          
          // Returning from inside both using blocks still disposes the reader and the stream
          // before the caller receives the text.
          return text;
        }
      }
    }

    // This line is reached only when no resource matched the name. A missing asset gives the same
    // empty string as an empty file, so HTML_IMPRINT and the other text properties cannot tell the
    // two cases apart.
    return string.Empty;
  }
}
