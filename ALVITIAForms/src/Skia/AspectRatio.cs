using System;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
	public static class AspectRatio
	{
		/// <summary>
		/// Where an image of image_size goes in bounds: AspectFit scales it to fit whole and
		/// centres it, AspectFill scales it to cover bounds (centred, overflowing), Fill stretches
		/// it to bounds. With use_original_size the image keeps its size, centred.
		/// </summary>
		public static void Calculate(Aspect aspect, bool use_original_size, DrawRect bounds, DrawSize image_size, out DrawRect result)
		{
			if (image_size.Width <= 0 || image_size.Height <= 0)
			{
				result = bounds;
				return;
			}
			float scale;
			if (use_original_size)
			{
				scale = 1;
			}
			else if (aspect == Aspect.Fill)
			{
				result = bounds;
				return;
			}
			else
			{
				var scale_x = bounds.Width / image_size.Width;
				var scale_y = bounds.Height / image_size.Height;
				scale = aspect == Aspect.AspectFill ? Math.Max(scale_x, scale_y) : Math.Min(scale_x, scale_y);
			}
			var width = image_size.Width * scale;
			var height = image_size.Height * scale;
			result = DrawRect.Create(bounds.MidX - width / 2, bounds.MidY - height / 2, width, height);
		}
	}
}
