/*
 * Holds the app's style values and the default styling applied to its controls. Some properties
 * forward to ALVITIA.Forms.AppStyleBase and are re-read on each access, while the plain fields are
 * computed once from hex strings. Initialize chooses font sizes by operating system and writes the
 * toolbar settings into AppStyleBase. It then installs a DefaultStyle delegate for each control
 * type, and those delegates capture the chosen sizes. The attached HasAutoBottomPadding property
 * adds bottom padding to a Layout on Android and Windows, computed from the screen height and
 * display scale of Wrappers.LatestInstance.
 */
using ALVITIA.Logging;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    #region XAML

    /// <summary>
    /// Static style hub for the app; most values forward to ALVITIA.Forms.AppStyleBase, so
    /// Initialize must run before controls read them or the defaults set there stay in effect.
    /// </summary>
    public static class AppStyle
    {
        public static int CellHalfSpacing => AppStyleBase.CellHalfSpacing;
        public static int BaseElementHeight => AppStyleBase.BaseElementHeight;
        /// <summary>
        /// These hex strings feed the Color fields below through Color.FromHex, so a color derived
        /// from one of them is fixed when the type is initialized.
        /// </summary>
        public static string BASE_COLOR { get => "#214291"; }
        public static string BASE_COLOR_DARKER { get => "#1c397c"; }

        public static string BASE_COLOR_TRIADIC_1 { get => "#429121"; }
        public static string BASE_COLOR_TRIADIC_2 { get => "#912142"; }

        public static string BASE_COLOR_TETRADIC_1 { get => "#219170"; }
        public static string BASE_COLOR_TETRADIC_2 { get => "#912142"; }
        public static string BASE_COLOR_TETRADIC_3 { get => "#917021"; }

        /// <summary>
        /// These getters re-read AppStyleBase on every access, so values that Initialize writes
        /// there, such as TextColor on iOS, Mac and Uwp, show through here.
        /// </summary>
        public static Color BaseColor { get => ALVITIA.Forms.AppStyleBase.BaseColor; }
        public static Color MenuColor { get => ALVITIA.Forms.AppStyleBase.MenuColor; }
        public static Color TextColor { get => ALVITIA.Forms.AppStyleBase.TextColor; }
        public static Color PageBackgroundColor { get => ALVITIA.Forms.AppStyleBase.PageBackgroundColor; }
        /// <summary>
        /// DefaultFontSize is the only forwarding property with a setter, and Initialize writes
        /// through it into AppStyleBase.
        /// </summary>
        public static float DefaultFontSize { get => ALVITIA.Forms.AppStyleBase.DefaultFontSize; set => ALVITIA.Forms.AppStyleBase.DefaultFontSize = value; }
        public static int PagePadding { get => ALVITIA.Forms.AppStyleBase.PagePadding; }
        public static int ToolbarHeight { get => ALVITIA.Forms.AppStyleBase.ToolbarHeight; }
        public static int StatusBarHeight(Wrapper wrapper) => ALVITIA.Forms.AppStyleBase.StatusBarHeight(wrapper);
        public static int StatusBarLayoutPadding(Wrapper wrapper) => ALVITIA.Forms.AppStyleBase.StatusBarLayoutPadding(wrapper);
        public static int TabPanelHeight { get => ALVITIA.Forms.AppStyleBase.TabPanelHeight; }
        /// <summary>
        /// ListBottomPadding is a fixed value of this class and is not forwarded to AppStyleBase.
        /// </summary>
        public static int ListBottomPadding { get => 100; }
        public static int ToolbarFontSize { get => ALVITIA.Forms.AppStyleBase.ToolbarFontSize; }
        public static Color ToolbarBackgroundColor { get => ALVITIA.Forms.AppStyleBase.ToolbarBackgroundColor; }
        public static Color ToolbarForegroundColor { get => ALVITIA.Forms.AppStyleBase.ToolbarForegroundColor; }
        public static Color ToolbarForegroundSubColor { get => ALVITIA.Forms.AppStyleBase.ToolbarForegroundSubColor; }
        public static FontAttributes ToolbarFontAttributes { get => ALVITIA.Forms.AppStyleBase.ToolbarFontAttributes; }
        /// <summary>
        /// These are public mutable fields; the DefaultStyle delegates read them when a control is
        /// styled, so a later assignment affects controls styled after it.
        /// </summary>
        public static Color PlaceholderColor = Color.FromHex("#747474");
        public static Color AndroidStatusBarColor = Color.FromHex(BASE_COLOR_DARKER);
        public static Color AndroidNotificationIconColor = Color.FromHex(BASE_COLOR);
        public static Color ItemBackgroundColor = Color.FromHex("#e0e0e0");
        public static Color ItemForegroundColor = Color.FromHex("#000000");

        public static Color ListHeaderBackgroundColor = Color.FromHex(BASE_COLOR);

        public static Color DefaultButtonColor = Color.FromHex("#3b87c8");

        public static Color DefaultFloatingActionButtonColor = Color.FromHex("#3b87c8");

        public static Color DefaultEntryBackgroundColor = Color.FromHex("#ffffff");

        public static Color FmsOutlineColor = Color.FromHex("#585858");
        /// <summary>
        /// Each read of this property builds a new Color from the hex string.
        /// </summary>
        public static Color FmsBackgroundColor { get => Color.FromHex("#cccccc"); }
        public static Color FmsHeaderBackgroundColor { get => Color.FromHex("#e2e2e2"); }
        /// <summary>
        /// This follows AppStyleBase.PageBackgroundColor on every read.
        /// </summary>
        public static Color FmsBlockFallbackBackgroundColor { get => PageBackgroundColor; }
        public static Color FmsEditTextBackgroundColor = Color.FromHex("#ffffff");

        public static Color NewsHeadlineColor = Color.FromHex(BASE_COLOR);
        public static Color NewsDateColor = Color.FromHex(BASE_COLOR_TETRADIC_2);

        public static Color FlexibleTabBackgroundColor = Color.FromHex("#2196f3");

        /// <summary>
        /// Both helpers resolve IAppStyleService from the given wrapper on each call and cache
        /// nothing.
        /// </summary>
        public static int AndroidApiLevel(Wrapper wrapper) => wrapper.Get<ALVITIA.Forms.IAppStyleService>().GetApiLevel();
        public static double DisplayScale(Wrapper wrapper) => wrapper.Get<ALVITIA.Forms.IAppStyleService>().GetDisplayScale();

        /// <summary>
        /// Initialize writes into shared static state and replaces every DefaultStyle delegate it
        /// sets, so calling it again overwrites the earlier choices.
        /// </summary>
        public static void Initialize(Wrapper wrapper)
        {
            float defaultFontSize;
            float inputFontSize;
            float buttonFontSize;

            // The first switch only picks three font sizes, which are used below for text, input
            // controls and buttons.
            switch (Platform.OperatingSystem)
            {
                case OperatingSystem.Windows:
                    defaultFontSize = 10;
                    inputFontSize = 12;
                    buttonFontSize = 14;
                    break;

                case OperatingSystem.Android:
                    // The area is ScreenWidth times ScreenHeight as reported by IDeviceService,
                    // and the service is resolved once per factor.
                    var screenSize = wrapper.Get<ALVITIA.DeviceInformation.IDeviceService>().ScreenWidth * wrapper.Get<ALVITIA.DeviceInformation.IDeviceService>().ScreenHeight;

                    // The comparisons are strict, so an area of exactly 900,000 gives 14, not 16.
                    // For example, 1080×1920 (2,073,600) gives 16, 800×600 (480,000) gives 14, and
                    // 480×800 (384,000) gives 12.
                    defaultFontSize = (screenSize > 900 * 1000) ? 16 : ((screenSize > 450 * 1000) ? 14 : 12);
                    inputFontSize = defaultFontSize;
                    // On Android, input text matches the default size and buttons are two points
                    // larger.
                    buttonFontSize = defaultFontSize + 2;
                    break;

                case OperatingSystem.iOS:
                case OperatingSystem.Mac:
                case OperatingSystem.Uwp:
                    defaultFontSize = 12;
                    inputFontSize = 12;
                    buttonFontSize = 14;
                    break;

                // Any other operating system uses 10 for all three sizes.
                default:
                    defaultFontSize = 10;
                    inputFontSize = 10;
                    buttonFontSize = 10;
                    break;
            }

            switch (Platform.OperatingSystem)
            {
                case OperatingSystem.Android:
                    // The idiom sets the starting size, and the display scale then lowers it. The
                    // cases are checked in order: a phone at scale 1.0 gets 16, at 1.5 it gets 17,
                    // and above 1.5 it keeps 18.
                    ALVITIA.Forms.AppStyleBase.ToolbarFontSize = Device.Idiom == TargetIdiom.Phone ? 18 : 20;
                    switch (DisplayScale(wrapper))
                    {
                        case double scale when (scale <= 1.0):
                            ALVITIA.Forms.AppStyleBase.ToolbarFontSize -= 2;
                            break;

                        case double scale when (scale <= 1.5):
                            ALVITIA.Forms.AppStyleBase.ToolbarFontSize -= 1;
                            break;
                    }
                    break;

                case OperatingSystem.Windows:
                    ALVITIA.Forms.AppStyleBase.ToolbarFontSize = 14;
                    break;

                case OperatingSystem.iOS:
                case OperatingSystem.Mac:
                case OperatingSystem.Uwp:
                    ALVITIA.Forms.AppStyleBase.ToolbarFontSize = 16;
                    // Only these platforms override the toolbar height, the tab panel height and
                    // the text color; the other platforms keep whatever AppStyleBase holds.
                    ALVITIA.Forms.AppStyleBase.ToolbarHeightBase = 36;
                    ALVITIA.Forms.AppStyleBase.TabPanelHeightBase = 36;
                    ALVITIA.Forms.AppStyleBase.TextColor = Color.Black;
                    break;

                default:
                    ALVITIA.Forms.AppStyleBase.ToolbarFontSize = 12;
                    break;
            }

            // This setter forwards to AppStyleBase.DefaultFontSize.
            DefaultFontSize = defaultFontSize;

            // Each delegate captures the local sizes as they stand when Initialize runs. It reads
            // DefaultButtonColor, TextColor and the other fields only when a control is styled.
            ALVITIA.Forms.TextButton.DefaultStyle = delegate (ALVITIA.Forms.TextButton element)
            {
                element.BackgroundColorNormal = DefaultButtonColor;
                element.TextColorNormal = Color.White;
                element.FontSize = buttonFontSize;

                switch (Platform.OperatingSystem)
                {
                    case OperatingSystem.Android:
                        // Roboto is set only on Android; on other platforms the control keeps its
                        // own font family.
                        element.FontFamily = "Roboto";
                        break;
                }
            };

            ALVITIA.Forms.TextControl.DefaultStyle = delegate (ALVITIA.Forms.TextControl element)
            {
                element.TextColorNormal = TextColor;
                element.FontSize = defaultFontSize;
            };

            ALVITIA.Forms.LabeledCheckBoxControl.DefaultStyle = delegate (ALVITIA.Forms.LabeledCheckBoxControl element)
            {
                element.TextControl.TextColorNormal = TextColor;
                element.TextControl.FontSize = defaultFontSize;
            };

            ALVITIA.Forms.IconTextButton.DefaultStyle = delegate (ALVITIA.Forms.IconTextButton element)
            {
                element.BackgroundColorNormal = DefaultButtonColor;
                element.TextColorNormal = Color.White;
                // The icon size is fixed at 24 on every platform, while the label uses the button
                // font size.
                element.IconControl.SizeRequest = 24;
                element.TextControl.FontSize = buttonFontSize;

                switch (Platform.OperatingSystem)
                {
                    case OperatingSystem.Android:
                        element.TextControl.FontFamily = "Roboto";
                        break;
                }
            };


            // On platforms other than Android this delegate leaves the element unchanged.
            ALVITIA.Forms.SquareButton.DefaultStyle = delegate (ALVITIA.Forms.SquareButton element)
            {
                switch (Platform.OperatingSystem)
                {
                    case OperatingSystem.Android:
                        element.TextControl.FontFamily = "Roboto";
                        break;
                }
            };


            // Only Windows sets a transparency value for IconButton.
            ALVITIA.Forms.IconButton.DefaultStyle = delegate (ALVITIA.Forms.IconButton element)
            {
                switch (Platform.OperatingSystem)
                {
                    case OperatingSystem.Windows:
                        ALVITIA.Forms.Properties.ColorProperties.SetTransparency(element, ALVITIA.Forms.Properties.ControlTransparency.Opaque);
                        break;
                }
            };

            // The text input controls share the entry background, the text color, the placeholder
            // color and the input font size.
            ALVITIA.Forms.TextEditControl.DefaultStyle = delegate (ALVITIA.Forms.TextEditControl element)
            {
                element.BackgroundColorNormal = DefaultEntryBackgroundColor;
                element.TextColorNormal = TextColor;
                element.PlaceholderColorNormal = PlaceholderColor;
                element.FontSize = inputFontSize;
            };

            ALVITIA.Forms.TextEditMultilineControl.DefaultStyle = delegate (ALVITIA.Forms.TextEditMultilineControl element)
            {
                element.BackgroundColorNormal = DefaultEntryBackgroundColor;
                element.TextColorNormal = TextColor;
                element.PlaceholderColorNormal = PlaceholderColor;
                element.FontSize = inputFontSize;
            };

            ALVITIA.Forms.CustomTextEditMultilineControl.DefaultStyle = delegate (ALVITIA.Forms.CustomTextEditMultilineControl element)
            {
                element.BackgroundColorNormal = DefaultEntryBackgroundColor;
                element.TextColorNormal = TextColor;
                element.PlaceholderColorNormal = PlaceholderColor;
                element.FontSize = inputFontSize;
            };

            // The SelectBox, picker, date and time controls get the same styling without a
            // placeholder color.
            ALVITIA.Forms.SelectBox.DefaultStyle = delegate (ALVITIA.Forms.SelectBox element)
            {
                element.BackgroundColorNormal = DefaultEntryBackgroundColor;
                element.TextColorNormal = TextColor;
                element.FontSize = inputFontSize;
            };

            ALVITIA.Forms.PickerControl.DefaultStyle = delegate (ALVITIA.Forms.PickerControl element)
            {
                element.BackgroundColorNormal = DefaultEntryBackgroundColor;
                element.TextColorNormal = TextColor;
                element.FontSize = inputFontSize;
            };

            ALVITIA.Forms.DateControl.DefaultStyle = delegate (ALVITIA.Forms.DateControl element)
            {
                element.BackgroundColorNormal = DefaultEntryBackgroundColor;
                element.TextColorNormal = TextColor;
                element.FontSize = inputFontSize;
            };

            ALVITIA.Forms.TimeControl.DefaultStyle = delegate (ALVITIA.Forms.TimeControl element)
            {
                element.BackgroundColorNormal = DefaultEntryBackgroundColor;
                element.TextColorNormal = TextColor;
                element.FontSize = inputFontSize;
            };
        }

        /// <summary>
        /// The default is false, and the change callback fires only when the stored value actually
        /// changes.
        /// </summary>
        public static readonly BindableProperty HasAutoBottomPaddingProperty =
            BindableProperty.Create(
              "HasAutoBottomPadding", typeof(bool), typeof(AppStyle), false,
              propertyChanged: OnHasAutoBottomPaddingChanged);

        public static void SetHasAutoBottomPadding(BindableObject bindable, bool? value) =>
            bindable.SetValue(HasAutoBottomPaddingProperty, value);

        public static bool GetHasAutoBottomPadding(BindableObject bindable) =>
            (bool)bindable.GetValue(HasAutoBottomPaddingProperty);

        /// <summary>
        /// This extension form sets the same attached property as SetHasAutoBottomPadding.
        /// </summary>
        public static void SetAppStyleHasAutoBottomPaddingFromXaml(
          this BindableObject bindable, bool? value) =>
            bindable.SetValue(HasAutoBottomPaddingProperty, value);

        /// <summary>
        /// Only a Layout set to true is changed. A false value, or any other bindable type, leaves
        /// Padding as it is.
        /// </summary>
        public static void OnHasAutoBottomPaddingChanged(
          BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Layout layout)
            {
                if ((bool)newValue)
                {
                    // The callback has no wrapper argument, so it takes the services from
                    // Wrappers.LatestInstance.
                    var wrapper = Wrappers.LatestInstance;

                    switch (Platform.OperatingSystem)
                    {
                        case OperatingSystem.Android:
                            // The bottom padding is half the screen height divided by the display
                            // scale; for example, ScreenHeight 1920 at scale 3.0 gives 320. Left,
                            // top and right are kept.
                            layout.Padding = new Thickness(
                              layout.Padding.Left, layout.Padding.Top,
                              layout.Padding.Right,
                              wrapper.Get<ALVITIA.DeviceInformation.IDeviceService>().ScreenHeight * 0.5 / AppStyle.DisplayScale(wrapper));
                            break;

                        case OperatingSystem.Windows:
                            // Windows uses the same bottom formula but also sets the top padding
                            // to 40. Other platforms leave the padding unchanged.
                            layout.Padding = new Thickness(
                              layout.Padding.Left, 40,
                              layout.Padding.Right,
                              wrapper.Get<ALVITIA.DeviceInformation.IDeviceService>().ScreenHeight * 0.5 / AppStyle.DisplayScale(wrapper));
                            break;
                    }
                }
            }
        }
    }

    #endregion XAML
}
