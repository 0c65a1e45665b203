/*
 * Lays out the home page root as a fixed strip over a fill area. Child 0 gets 36 units plus a
 * 10-unit gap, but only while it is visible, and child 1 takes the remaining height. Adding or
 * removing children does not trigger a new layout.
 */
using ALVITIA.AppFramework;
using ALVITIA.Forms;
using Xamarin.Forms;
using ALVITIA.Standard;
namespace ALVITIA.Retail
{
	public sealed class HomePageLayout : Layout<View>
	{
		private readonly IWindowContext _window_context;

		public HomePageLayout(IWindowContext window_context)
		{
			this._window_context = window_context;
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			// Example: with a height of 600 and a visible bar, child 1 is placed at y+46 with
			// height 554; with the bar hidden, at y with height 600. Children after index 1 get no
			// layout.
			int index = 0;
			double end_y = 0;
			foreach(View view in this.Children)
			{
				if(index == 0 /* SearchBar */)
				{
					if(view.IsVisible)
					{
						const double height_measured = 36/*Entry/SearchBar*/;
						view.Layout(new Rectangle(x, y, width, height_measured));

						end_y += height_measured;
						end_y += 10;
					}
				}
				else if(index == 1)
				{
					view.Layout(new Rectangle(x, y + end_y, width, height - end_y));
				}
				++index;
			}
		}

		protected override bool ShouldInvalidateOnChildAdded(View child)
		{
			return false;
		}

		protected override bool ShouldInvalidateOnChildRemoved(View child)
		{
			return false;
		}
	}
}
