using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// The framed area of a DesktopTabControl that shows the focused tab's content.
	/// </summary>
	public sealed class DesktopTabContentControl : ContentView
	{
	}

	/// <summary>
	/// The button of one tab in the tab bar: its title, and a close mark when the tab can close.
	/// </summary>
	public sealed class DesktopTabButtonControl : TextButton
	{
		public DesktopTabButtonControl(IWindowContext window_context, DesktopTabItem item) : base(window_context)
		{
			Item = item;
			Text = item.IsClosable ? item.Title + "  ×" : item.Title;
			HorizontalOptions = LayoutOptions.Start;
		}

		public DesktopTabItem Item { get; }
		public bool IsActive { get; internal set; }

		public override Color GetBackgroundColor(ControlInteractionState state)
		{
			if (IsActive)
			{
				return HardcodedStyles.DesktopMenuItemHighlightBackground;
			}
			return state.IsHovering ? HardcodedStyles.ColorBlockHighlight : HardcodedStyles.DesktopMenuItemNormalBackground;
		}

		public override Color GetBorderColor(ControlInteractionState state) => HardcodedStyles.DesktopMenuItemNormalBorder;

		public override Color GetTextColor(ControlInteractionState state) => Color.Black;
	}
}
