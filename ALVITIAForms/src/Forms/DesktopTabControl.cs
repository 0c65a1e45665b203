using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Desktop tabs: a bar of tab buttons above the focused tab's content. A click on a button
	/// focuses its tab; a click on the focused tab's button closes it when the tab is closable.
	/// Contents implementing IDesktopTabContentControl are told when they are shown and hidden.
	/// </summary>
	public class DesktopTabControl : StackLayout
	{
		private readonly IWindowContext _window_context;
		private readonly StackLayout _bar;
		private readonly DesktopTabContentControl _content;
		private readonly List<(DesktopTabItem item, DesktopTabButtonControl button)> _tabs = new List<(DesktopTabItem, DesktopTabButtonControl)>();
		private DesktopTabItem _focused;

		public DesktopTabControl(IWindowContext window_context)
		{
			_window_context = window_context;
			Spacing = 0;
			_bar = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 1, HeightRequest = AppStyleBase.BaseElementHeight };
			_content = new DesktopTabContentControl { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
			Children.Add(_bar);
			Children.Add(_content);
		}

		public IReadOnlyList<DesktopTabItem> Tabs => _tabs.Select(t => t.item).ToList();

		public void AddTab(DesktopTabItem item)
		{
			if (item is null || _tabs.Any(t => t.item == item))
			{
				return;
			}
			var button = new DesktopTabButtonControl(_window_context, item);
			button.Clicked += (s, e) =>
			{
				if (_focused == item && item.IsClosable)
				{
					RemoveTab(item);
				}
				else
				{
					FocusTab(item);
				}
			};
			_tabs.Add((item, button));
			_bar.Children.Add(button);
			// The first tab is shown at once.
			if (_focused is null)
			{
				FocusTab(item);
			}
		}

		public void FocusTab(DesktopTabItem item)
		{
			if (item is null || item == _focused || _tabs.All(t => t.item != item))
			{
				return;
			}
			var previous = _focused;
			if (previous?.Content is IDesktopTabContentControl previous_content)
			{
				previous_content.SendTabHidden(previous, this);
			}
			_focused = item;
			foreach (var (tab_item, button) in _tabs)
			{
				button.IsActive = tab_item == item;
			}
			_content.Content = item.GetOrCreateContent(this);
			if (item.Content is IDesktopTabContentControl content)
			{
				content.SendTabShown(item, this);
			}
		}

		public void RemoveAllTabs()
		{
			foreach (var item in _tabs.Select(t => t.item).ToArray())
			{
				RemoveTab(item);
			}
		}

		/// <summary>
		/// Removing the focused tab focuses the tab before it (or the first one left).
		/// </summary>
		public void RemoveTab(DesktopTabItem item)
		{
			var index = _tabs.FindIndex(t => t.item == item);
			if (index < 0)
			{
				return;
			}
			var (_, button) = _tabs[index];
			_tabs.RemoveAt(index);
			_bar.Children.Remove(button);
			if (_focused == item)
			{
				if (item.Content is IDesktopTabContentControl content)
				{
					content.SendTabHidden(item, this);
				}
				_focused = null;
				_content.Content = null;
				if (_tabs.Count > 0)
				{
					FocusTab(_tabs[Math.Max(0, index - 1)].item);
				}
			}
		}

		public DesktopTabItem FindTab(Func<DesktopTabItem, bool> predicate) => _tabs.Select(t => t.item).FirstOrDefault(predicate);

		/// <summary>
		/// The tab whose content matches.
		/// </summary>
		public DesktopTabItem FindTabWithContent(Func<View, bool> predicate) => _tabs.Select(t => t.item).FirstOrDefault(item => item.Content is View view && predicate(view));

		/// <summary>
		/// The tab whose content is the view or holds it.
		/// </summary>
		public DesktopTabItem FindTabWithContent(View view)
		{
			for (Element e = view; e != null; e = e.Parent)
			{
				var found = _tabs.FirstOrDefault(t => t.item.Content == e).item;
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Focuses the tab with this tag, or adds a closable one with this title and content.
		/// </summary>
		public void FocusOrAddTab(string title, object tag, Func<View> content_func)
		{
			var tab = FindTab(t => Equals(t.Tag, tag));
			if (tab is null)
			{
				tab = new DesktopTabItem(_window_context, title, tag, _ => content_func()) { IsClosable = true };
				AddTab(tab);
			}
			FocusTab(tab);
		}
	}

	/// <summary>
	/// The text button of desktop views.
	/// </summary>
	public class DesktopTextButton : TextButton
	{
		public DesktopTextButton(IWindowContext window_context) : base(window_context)
		{
			HeightRequest = DesktopMenuItemControl.HEIGHT_MENU_ITEM + 6;
			HorizontalOptions = LayoutOptions.Start;
		}
	}
}
