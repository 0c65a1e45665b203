using System.Security.Policy;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	/// <summary>
	/// A layout that shows an image as background at a specific coordinate and width.
	/// </summary>
	public class BackgroundImageLayout : Layout<View>
	{
		// services
		private readonly IWindowContext _window_context;

		public CachedImageControl BackgroundImage { get; private set; }

		public int BackgroundImageX { get; set; }
		public int BackgroundImageY { get; set; }
		public int BackgroundImageHeight { get; set; }
		public int BackgroundImageWidth { get; set; }


		/// <summary>
		/// Constructor.
		/// </summary>
		public BackgroundImageLayout(IWindowContext window_context)
		{
			_window_context = window_context;
			// The image fills its rectangle and crops any overflow. A failed load is not retried
			// and shows the missing-image asset instead.
			BackgroundImage = new CachedImageControl(window_context) {
				DownsampleToViewSize = true,
				RetryCount = 0,
				RetryDelay = 250,
				BitmapOptimizations = true,
				Aspect = Aspect.AspectFill,
				ErrorPlaceholderResource = AssetsSyvonex.IMAGE_MISSING,
			};
			this.Children.Add(BackgroundImage);
		}

		/// <summary>
		/// Layout specific coordinates in this layout: the <see cref="BackgroundImage"/>,
		/// e.g. - at the specified coordinates - and the other children at
		/// [0, 0, width, height].
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			foreach (var child in this.Children)
			{
				if (child.IsVisible)
				{
					if (child == BackgroundImage)
					{
						// A zero or negative width or height falls back to this layout's full
						// size, e.g. a width of 0 in a 400-wide layout gives a 400-wide image.
						var rectangle = new Rectangle(BackgroundImageX, BackgroundImageY, BackgroundImageWidth > 0 ? BackgroundImageWidth : width, BackgroundImageHeight > 0 ? BackgroundImageHeight : height);
						child.Layout(rectangle);
					}
					else
					{
						// Other visible children fill the whole layout and are drawn over the
						// image, which is the first child.
						var rectangle = new Rectangle(0, 0, width, height);
						child.Layout(rectangle);
					}
				}
			}
		}
	}
}
