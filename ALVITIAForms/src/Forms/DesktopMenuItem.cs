using System.Collections.Generic;
using System.Linq;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// One entry of a desktop menu tree (DesktopMenuBaseLayout): its view, its sub items and where
	/// it hangs. Sub items open as a column at the point the layout gives (LayoutSubitems).
	/// </summary>
	public sealed class DesktopMenuItem : IDesktopMenuItemContainer
	{
		public IDesktopMenuItemView View { get; set; }
		public List<DesktopMenuItem> Items { get; set; } = new List<DesktopMenuItem>();
		public IDesktopMenuItemContainer Parent { get; set; }
		public DesktopMenuBaseLayout Layout { get; set; }
		/// <summary>
		/// 1 for the items of the menu itself, 2 for their sub items, ...
		/// </summary>
		public int Level { get; set; }
		public bool IsShown { get; private set; }

		public void SetVisibility(bool visible)
		{
			IsShown = visible;
			if (View is VisualElement view)
			{
				LayoutScope.IsVisible[view] = visible;
			}
		}

		/// <summary>
		/// Stacks the sub items' views downwards from origin, all as wide as the widest one, one
		/// pixel apart.
		/// </summary>
		public void LayoutSubitems(Point origin)
		{
			var views = Items.Select(i => i.View).OfType<View>().ToList();
			if (views.Count == 0)
			{
				return;
			}
			var width = views.Max(v => v.Measure(300.0, 20.0).Request.Width);
			var pos = 0.0;
			foreach (var item in Items)
			{
				if (item.View is View view)
				{
					var height = view.HeightRequest;
					view.Layout(new Rectangle(origin.X, origin.Y + pos, width, height));
					pos += height + 1;
					item.LayoutSubitems(new Point(origin.X + width + 1, origin.Y + pos - height - 1));
				}
			}
		}

		public override string ToString() => $"[DesktopMenuItem: Level = {Level}, View = {View}]";
	}
}
