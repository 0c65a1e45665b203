using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Fixed colours of the drawn (Skia) controls: input boxes and their validation states,
	/// pressed and hovered blocks, the data grid, scrollbars, check boxes and the desktop menu.
	/// </summary>
	public static class HardcodedStyles
	{
		public static readonly Color ColorBackgroundNormal = Color.FromHex("#ffffff");
		public static readonly Color ColorBorderNormal = Color.FromHex("#a0a0a0");
		public static readonly Color ColorBackgroundDisabled = Color.FromHex("#f0f0f0");
		public static readonly Color ColorBorderDisabled = Color.FromHex("#d0d0d0");
		public static readonly Color ColorBackgroundInvalid = Color.FromHex("#fff0f0");
		public static readonly Color ColorBorderInvalid = Color.FromHex("#e05050");
		public static readonly Color ColorBackgroundInvalidRequired = Color.FromHex("#fff8e0");
		public static readonly Color ColorBorderInvalidRequired = Color.FromHex("#e0a030");
		public static readonly Color ColorTextValidationInfoLabel = Color.FromHex("#c03030");

		public static readonly Color ColorBlockHighlight = Color.FromRgba(0, 0, 0, 0.08);
		public static readonly Color ColorBlockPressed = Color.FromRgba(0, 0, 0, 0.16);

		public static readonly Color ColorTextCursor = Color.FromHex("#000000");
		public static readonly Color ColorTextSelectionBackground = Color.FromHex("#99c9ef");
		public static readonly Color ColorImageBorder = Color.FromHex("#c0c0c0");

		public static readonly Color ColorProgressBar1 = Color.FromHex("#3b87c8");
		public static readonly Color ColorProgressBar2 = Color.FromHex("#d6e6f4");

		public static readonly Color ColorCheckboxActiveBackground = Color.FromHex("#3b87c8");
		public static readonly Color ColorCheckboxActiveForeground = Color.FromHex("#ffffff");
		public static readonly Color ColorCheckboxInactiveBackground = Color.FromHex("#ffffff");
		public static readonly Color ColorCheckboxInactiveForeground = Color.FromHex("#a0a0a0");

		public static readonly Color ColorScrollbarAreaBackground = Color.FromHex("#f0f0f0");
		public static readonly Color ColorScrollbarAreaBorderNormal = Color.FromHex("#e0e0e0");
		public static readonly Color ColorScrollbarBackgroundNormal = Color.FromHex("#c1c1c1");
		public static readonly Color ColorScrollbarBackgroundHighlight = Color.FromHex("#a8a8a8");

		public static readonly Color ColorDataGridOuterBorder = Color.FromHex("#a0a0a0");
		public static readonly Color ColorDataGridHeaderBackground = Color.FromHex("#e8e8e8");
		public static readonly Color ColorDataGridHeaderBorder = Color.FromHex("#c8c8c8");
		public static readonly Color ColorDataGridHeaderForeground = Color.FromHex("#000000");
		public static readonly Color ColorDataGridFilterBackground = Color.FromHex("#ffffff");
		public static readonly Color ColorDataGridFilterBorder = Color.FromHex("#c8c8c8");
		public static readonly Color ColorDataGridFilterForeground = Color.FromHex("#404040");
		public static readonly Color ColorDataGridFooterBackground = Color.FromHex("#f0f0f0");
		public static readonly Color ColorDataGridFooterBorder = Color.FromHex("#c8c8c8");
		public static readonly Color ColorDataGridFooterForeground = Color.FromHex("#000000");
		public static readonly Color ColorDataGridCellBorderNormal = Color.FromHex("#e0e0e0");
		public static readonly Color ColorDataGridCellBorderHighlight = Color.FromHex("#3b87c8");
		public static readonly Color ColorDataGridCellBorderHighlightReadonly = Color.FromHex("#a0a0a0");
		public static readonly Color ColorDataGridCellSelectedBackground = Color.FromHex("#cce4f7");
		public static readonly Color ColorDataGridCellInvalidBackground = Color.FromHex("#fff0f0");

		public static readonly Color DesktopMenuLayoutNormalBorder = Color.FromHex("#cccccc");
		public static readonly Color DesktopMenuItemNormalBackground = Color.FromHex("#f5f5f5");
		public static readonly Color DesktopMenuItemNormalBorder = Color.FromHex("#f5f5f5");
		public static readonly Color DesktopMenuItemHighlightBackground = Color.FromHex("#cce8ff");
		public static readonly Color DesktopMenuItemHighlightBorder = Color.FromHex("#99d1ff");
	}
}
