/*
 * Lays out a row of tab header buttons above a shared content area and switches which tab's
 * content is visible. AddTab hands each MobileTabItem this control, adds its button to Children
 * and focuses the first tab added; later tabs build their content up front only when
 * ImmediatelyCreateViews is set. FocusTab deactivates and hides every other tab, then creates,
 * activates and shows the chosen one through _setItemVisible. That method adds content to Children
 * on first use and sends shown or hidden notifications to content implementing
 * IMobileTabControlContent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class MobileTabControl : Layout<View>
	{
		private readonly IWindowContext _window_context;
		private readonly Wrapper _wrapper;
		private readonly List<MobileTabItem> _items = new List<MobileTabItem>();

		public bool ImmediatelyCreateViews { get; set; }

		public MobileTabControl(IWindowContext window_context)
		{
			this._window_context = window_context;
			this._wrapper = window_context.Wrapper;
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			double header_height = 48;
			double header_item_margin = 10;
			double content_top_padding = 0;
			int tabs = this._items.Count;
			foreach (var (index, item) in this._items.Select((o, i) => (i, o)))
			{
				MobileTabControlButton button = item.GetButtonView();
				// Every button but the last is narrowed by the margin to leave a gap: with width
				// 300 and three tabs, buttons sit at x+0, x+100 and x+200 with widths 90, 90 and
				// 100.
				double header_added_margin = index == (this._items.Count - 1) ? 0 : -header_item_margin;
				button.Layout(new Rectangle(x + (index * width / tabs), y, width / tabs + header_added_margin, header_height));

				// With create false, only content that already exists is laid out, and tabs whose
				// content is not yet built are skipped.
				View content = item.GetContentView(create: false);
				content?.Layout(new Rectangle(x, y + header_height + content_top_padding, width, height - header_height - content_top_padding));

			}
		}

		public void AddTab(MobileTabItem item)
		{
			if (item == null)
				return;

			item.SetParentControl(this);

			this._items.Add(item);

			var button = item.GetButtonView();
			this.Children.Add(button);

			if (this._items.Count == 1)
				this.FocusTab(item);
			else
			{
				if (this.ImmediatelyCreateViews)
					this._setItemVisible(item, create_view: true, value_new: false);
			}
		}

		public void FocusTab(MobileTabItem item)
		{
			if (item == null)
				return;

			// Refocusing the focused tab returns early, so hide and show notifications are not
			// repeated.
			if (item.IsTabFocused)
				return;

			foreach (MobileTabItem other_item in this._items)
			{
				if (other_item != item)
				{
					other_item.SetActive(false);
					this._setItemVisible(other_item, create_view: false, value_new: false);
				}
			}

			item.SetActive(true);
			this._setItemVisible(item, create_view: true, value_new: true);
		}

		private void _setItemVisible(MobileTabItem item, bool create_view, bool value_new)
		{
			View content = item.GetContentView(create_view);
			if (content != null)
			{
				bool is_new = !this.Children.Contains(content);
				if (is_new)
					this.Children.Add(content);

				var content2 = content as IMobileTabControlContent;
				if (content2 != null)
				{
					// A view just added counts as hidden, so it gets TabShown only when made
					// visible; one built hidden by AddTab gets no notification.
					bool current = !is_new && content.IsVisible;
					if (current && !value_new) //hide
						content2.SendTabHidden(item, this);
					else if (!current && value_new) //show
						content2.SendTabShown(item, this);
				}

				item.SetActive(value_new);
				ALVITIA.Forms.Properties.LayoutScope.IsVisible[content] = value_new;
			}
		}
	}
}
