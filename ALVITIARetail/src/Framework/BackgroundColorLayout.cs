using Xamarin.Forms;

namespace ALVITIA.Framework
{
	/// <summary>
	/// A layout that shows a BoxView at a specific coordinate and width.
	/// </summary>
	public class BackgroundColorLayout : Layout<View>
	{
		public BoxView BoxView { get; private set; }

		public int BackgroundImageX { get; set; }
		public int BackgroundImageY { get; set; }
		public int BackgroundImageHeight { get; set; }
		public int BackgroundImageWidth { get; set; }


		/// <summary>
		/// Constructor.
		/// </summary>
		public BackgroundColorLayout()
		{
			BoxView = new BoxView();
			this.Children.Add(BoxView);
		}

		/// <summary>
		/// Layout specific coordinates in this layout: the <see cref="BoxView"/>,
		/// e.g. - at the specified coordinates - and the other children at
		/// [0, 0, width, height].
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			foreach (var child in this.Children)
			{
				if (child.IsVisible)
				{
					if (child == BoxView)
					{
						// A zero or negative width or height falls back to this layout's full
						// size: width 0 in a 320-wide layout gives a 320-wide box, while a height
						// of 50 stays 50.
						var rectangle = new Rectangle(BackgroundImageX, BackgroundImageY, BackgroundImageWidth > 0 ? BackgroundImageWidth : width, BackgroundImageHeight > 0 ? BackgroundImageHeight : height);
						child.Layout(rectangle);
					}
					else
					{
						// Every other visible child fills the whole layout and sits above the box,
						// because the box was added first.
						var rectangle = new Rectangle(0, 0, width, height);
						child.Layout(rectangle);
					}
				}
			}
		}
	}
}
