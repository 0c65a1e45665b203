/*
 * Defines the value sets the controls share: camera, colors, data-grid editing, filters and
 * footers, dialog placement, navigation, page modes, permissions and layout, plus the
 * ControlInteractionState struct and a layout delegate. Many members are aliases, so several names
 * often stand for one number, and switches and comparisons see only the number.
 */
using System;

namespace ALVITIA.Forms
{
    public enum CameraLocation
    {
        Rear = 0,
        Front = 1,
    }

    /// <summary>
    /// Rear is an alias of Back. Both camera types number the back camera 0 and the front 1, so a
    /// cast between them keeps the side.
    /// </summary>
    public enum CameraPosition
    {
        Back = 0,
        Front = 1,
        Rear = Back,
    }

    public enum CameraTorchState
    {
        Auto = 0,
        Off = 1,
        On = 2,
    }

    public enum ColorType
    {
        Default = 0,
        Primary = 1,
        Success = 2,
        Info = 3,
        Warning = 4,
        Danger = 5,
        PRIMARY = Primary,
        /// <summary>
        /// The members after Secondary take implicit values counting up from 6:
        /// SecondaryFurthermost is 7, Tertiary 8, and so on to Green at 22. Inserting a member here
        /// renumbers every member after it.
        /// </summary>
        Secondary = 6,
        SecondaryFurthermost,
        Tertiary,
        Accent,
        Action,
        Base,
        ColorAction,
        ColorBase,
        Calm,
        Dark,
        Light,
        Disabled,
        Done,
        Title,
        Bad,
        Yellow,
        Green,
    }

    public enum DataGridEditFocusPosition
    {
        END = 0,
        ALL = 1,
        BEGIN = 2,
    }

    public enum DataGridFilterMode
    {
        STARTSWITH = 0,
        CONTAINS = 1,
        EQUALS = 2,
        GREATER_THAN = 3,
        LESS_THAN = 4,
        GREATER_EQUAL = 5,
        LESS_EQUAL = 6,
    }

    public enum DataGridFilterType
    {
        NORMAL = 0,
        NONE = 1,
        CUSTOM_CHECKBOX_ALL = 2,
        // Names the tour planner's grids use.
        SearchViaDialog = NORMAL,
        NOT_EMPTY_TEXT = NORMAL,
        Clear = NONE,
        SetAll = CUSTOM_CHECKBOX_ALL,
        CheckboxSetAll = CUSTOM_CHECKBOX_ALL,
        FlagItemCount = CUSTOM_CHECKBOX_ALL,
        PropertynameAndValue = CUSTOM_CHECKBOX_ALL,
        TEXT_AND_CHECKBOX_SET = CUSTOM_CHECKBOX_ALL,
    }

    public enum DataGridFooterType
    {
        /// <summary>
        /// There are only eight distinct values. Each alias below maps to COUNT, COUNT_DISTINCT,
        /// COUNT_TRUE_FALSE, SUM or AVERAGE, so Enum.Parse of "VisibleTotal" gives 3.
        /// </summary>
        NONE = 0,
        COUNT = 1,
        COUNT_DISTINCT = 2,
        COUNT_TRUE_FALSE = 3,
        MAX = 4,
        MIN = 5,
        SUM = 6,
        AVERAGE = 7,
        // Names the tour planner's grids use.
        Count = COUNT,
        STRING = COUNT,
        COUNTER = COUNT,
        ItemCount = COUNT,
        TotalCount = COUNT,
        TotalRows = COUNT,
        VisibleRowsCount = COUNT,
        TextUnique = COUNT_DISTINCT,
        VisibleItems = COUNT_TRUE_FALSE,
        VisibleTotal = COUNT_TRUE_FALSE,
        FlagItemCount = COUNT_TRUE_FALSE,
        CheckboxCount = COUNT_TRUE_FALSE,
        COUNTER_CHECKBOX = COUNT_TRUE_FALSE,
        Sum = SUM,
        Average = AVERAGE,
    }

    public enum DesktopContextMenuGravity
    {
        TOP_LEFT = 0,
        TOP_RIGHT = 1,
        BOTTOM_LEFT = 2,
        BOTTOM_RIGHT = 3,
        BOTTOM_CENTER = 4,
    }

    public enum DeviceOrientation
    {
        Portrait = 0,
        Landscape = 1,
    }

    /// <summary>
    /// Center is 0, so it cannot be tested as a flag: HasFlag(Center) is true for every value. The
    /// sides combine by OR; for example, TopLeft is 1|4 = 5 and Full is 1|2|4|8 = 15.
    /// </summary>
    [Flags]
    public enum DialogPlacement
    {
        Center = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
        TopCenter = Top,
        TopLeft = Top | Left,
        TopRight = Top | Right,
        BottomLeft = Bottom | Left,
        BottomRight = Bottom | Right,
        Full = Top | Bottom | Left | Right,

        // Names other parts use: centred in the page, at its bottom, or at its bottom across the
        // full width.
        Centered = Center,
        PageBottom = Bottom,
        BottomStretch = Bottom | Left | Right,
        // The width taken from the page less the dialog margin, at the top; the height centred.
        Fixed_Width_Percentage_Top = Top | Left | Right,
        /// <summary>
        /// Equals Center (0), so it cannot be told apart from Centered or Auto.
        /// </summary>
        Fixed_Height_Percentage_Center = Center,
        // Where the dialog service places dialogs by default: centred.
        Auto = Center,
    }

    public enum DrawMouseButton
    {
        Unknown = 0,
        Left = 1,
        Middle = 2,
        Right = 3,
    }

    public enum DrawTouchAction
    {
        Entered = 0,
        Pressed = 1,
        Moved = 2,
        Released = 3,
        Cancelled = 4,
        Exited = 5,
    }

    public enum DrawTouchDeviceType
    {
        Touch = 0,
        Mouse = 1,
        Pen = 2,
    }

    /// <summary>
    /// Backed by long. Every name equals Edit (0) or Create (1), so View, RemoteView and the other
    /// view names behave exactly like Edit wherever the value is compared.
    /// </summary>
    public enum EditPageMode : long
    {
        Edit = 0,
        Create = 1,
        // Names callers use. A queued (new, unsynced) row opens as Create, an existing one as Edit.
        EDIT = Edit,
        EditExisting = Edit,
        EnterData = Edit,
        Update = Edit,
        UPDATE = Edit,
        View = Edit,
        VIEW = Edit,
        view = Edit,
        RemoteView = Edit,
        CREATE = Create,
        create = Create,
        CreateNew = Create,
        New = Create,
        NewFromTable = Create,
        Insert = Create,
        Paste = Create,
        Translate = Create,
        Synchronization = Create,
        INSERT_OR_DUPLICATE = Create,
    }

    public enum FloatingActionButtonGravity
    {
        BottomRight = 0,
        TopRight = 1,
        BOTTOM_RIGHT = BottomRight,
        TOP_RIGHT = TopRight,
    }

    /// <summary>
    /// Large equals Normal, so Normal and Mini are the only distinct sizes.
    /// </summary>
    public enum FloatingActionButtonSize
    {
        Normal = 0,
        Mini = 1,
        NORMAL = Normal,
        Large = Normal,
    }

    /// <summary>
    /// Values run from 0 to 5, and DEFAULT (0) is what an unset value holds.
    /// </summary>
    public enum FormsAppWebRestriction
    {
        DEFAULT = 0,
        USE_IN_APP = 1,
        USE_IN_WEB = 2,
        USE_IN_APP_OR_IN_WEB = 3,
        USE_NOTHING = 4,
        USE_NOTHING_IF_ROOT_ELSE_IN_APP = 5,
    }

    public enum FrameBorderColorType
    {
        Light = 0,
        Dark = 1,
        /// <summary>
        /// The app's primary color (drawn like Dark where the frame knows no other color).
        /// </summary>
        Primary = 2,
        // Names the retail tiles use; drawn like Dark by FrameControl.
        DoubleLine = 3,
        Brand = 4,
        OuterAndInner = 5,
        /// <summary>
        /// The frame's state decides (drawn like Dark where the frame knows no state).
        /// </summary>
        ByState = 6,
    }

    public enum GeometricPosition
    {
        Start = 0,
        End = 1,
        Center = 2,
    }

    public enum HorizontalListViewLayout
    {
        Linear = 0,
        Grid = 1,
    }

    /// <summary>
    /// Stored in a byte; Absolute (0) is the default.
    /// </summary>
    public enum LayoutLengthUnit : byte
    {
        Absolute = 0,
        Relative = 1,
    }

    /// <summary>
    /// CustomRecycler is 4, so 2 and 3 are unused.
    /// </summary>
    public enum ListViewImplementation
    {
        PlatformDefault = 0,
        Flat = 1,
        CustomRecycler = 4,
    }

    public enum MarkupLanguage
    {
        PlainText = 0,
        Html = 1,
        Markdown = 2,
        /// <summary>
        /// Raw and Default both equal PlainText (0), which is also the type's default value.
        /// </summary>
        Raw = PlainText,
        Default = PlainText,
        // A comment's text shown as HTML (the comment controls' name).
        _HtmlSafe = Html,
    }

    /// <summary>
    /// Undefined (0) is the default. Favorite and Mandatory equal Yes, and NotFavorite and Optional
    /// equal No.
    /// </summary>
    public enum MenuFavoriteMode
    {
        Undefined = 0,
        Yes = 1,
        No = 2,
        Favorite = Yes,
        NotFavorite = No,
        // Names the menus use: a favorite by default, or not.
        Mandatory = Yes,
        Optional = No,
    }

    public enum MenuItemOpenMode
    {
        Page = 0,
        Dialog = 1,
    }

    /// <summary>
    /// Each real flag is one bit: PurgeHistory 1, DoNotSaveInHistory 2, StayOnSameType 4,
    /// PageIsFromHistory 8, so PurgeHistory | DoNotSaveInHistory is 3. Forwards and Animated equal
    /// None (0) and add nothing when OR-ed in.
    /// </summary>
    [Flags]
    public enum NavigationFlags
    {
        PurgeHistory = 1,
        DoNotSaveInHistory = 2,
        StayOnSameType = 4,
        PageIsFromHistory = 8,
        // Names callers use.
        None = 0,
        NONE = None,
        Forwards = None,
        Animated = None,
        ClearHistory = PurgeHistory,
        CleanNavigation = PurgeHistory,
        RemoveNavigationHistory = PurgeHistory,
        RemoveInitialPage = PurgeHistory,
        Replace = PurgeHistory,
        ReplaceNavigationStack = PurgeHistory,
        Permanent = PurgeHistory,
        DeleteCurrentPageFromNavigationStack = DoNotSaveInHistory,
        NoStackAdding = DoNotSaveInHistory,
        SKIP_FORCE_MODAL_VIA_NAVIGATION_STACK = DoNotSaveInHistory,
    }

    /// <summary>
    /// Unknown (0) is what an unset status holds; Granted is 3.
    /// </summary>
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4,
        Error = 5,
    }

    public enum SnapStyle
    {
        None = 0,
        Start = 1,
        Center = 2,
    }

    public enum TextFormat
    {
        Default = 0,
        OnlyUppercase = 1,
        Upper = OnlyUppercase,
    }

    public enum VideoStatus
    {
        NotReady = 0,
        Playing = 1,
        Paused = 2,
    }

    public enum WindowIconControlKind
    {
        CLOSE = 0,
        MIN = 1,
        RESTORE_OR_MAX = 2,
    }

    /// <summary>
    /// All three flags are false in the default value, which describes a control that is not being
    /// edited, hovered or pressed.
    /// </summary>
    public struct ControlInteractionState
    {
        public bool IsEditing;
        public bool IsHovering;
        public bool IsMouseLeftDown;
    }

    public delegate void LayoutChildrenDelegate(double x, double y, double width, double height);
}
