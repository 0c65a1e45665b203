/*
 * Tab header button bound to one MobileTabItem. Clicking it asks the owning MobileTabControl to
 * focus that item, and it draws a coloured bar along its bottom edge whose height and colour
 * follow the item's focus state.
 */
namespace ALVITIA.Forms
{
	public sealed class MobileTabControlButton : TextButton
	{
		private readonly MobileTabControl _parent;
		private readonly MobileTabItem _item;
		private readonly Xamarin.Forms.BoxView _bottom_bar;

		public MobileTabItem Item
		{
			get { return this._item; }
		}

		public MobileTabControlButton(IWindowContext window_context, MobileTabControl parent, MobileTabItem item) : base(window_context)
		{
			this._parent = parent;
			this._item = item;

			this.ClickedCommand = new Xamarin.Forms.Command(() => this._focus_tab());
			this.FontSize = AppStyleBase.DefaultFontSize + 2;
			this.Margin = new Xamarin.Forms.Thickness(5, 5, 5, 0);

			this._bottom_bar = new Xamarin.Forms.BoxView();
			this.Children.Add(this._bottom_bar);

			this.UpdateColors();
		}

		/// <summary>
		/// Left empty, so whatever default style the base class applies is skipped and the
		/// constructor's settings stand.
		/// </summary>
		protected override void ApplyDefaultStyle()
		{
		}

		private void _focus_tab()
		{
			this._parent.FocusTab(this._item);
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			base.LayoutChildren(x, y, width, height);

			// Focused tabs get a 3-unit bar instead of 2; with height 48 the focused bar spans
			// y+45 to y+48.
			int h = this._item.IsTabFocused ? 3 : 2;
			this._bottom_bar.Layout(new Xamarin.Forms.Rectangle(x, y + height - h, width, h));
		}

		/// <summary>
		/// Called through SetActive when focus changes; text and bar both switch between
		/// AppStyleBase.BaseColor and a fixed hex colour, and the layout is invalidated so the bar
		/// height is recomputed.
		/// </summary>
		internal void UpdateColors()
		{
			this.TextColorNormal = this._item.IsTabFocused ? AppStyleBase.BaseColor : Xamarin.Forms.Color.FromHex("#aaaaaa");
			this._bottom_bar.Color = this._item.IsTabFocused ? AppStyleBase.BaseColor : Xamarin.Forms.Color.FromHex("#aaaaaa");
			this.InvalidateLayout();
		}
	}
}
