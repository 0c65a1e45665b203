/*
 * Camera helpers that work on saved image files: writing a rotation into the EXIF orientation tag,
 * moving the capture scale toward a target size, choosing a power-of-two sample size and reading
 * pixel dimensions. The file-reading methods decode bounds only, so no full bitmap is loaded.
 */
using Android.Graphics;
using Android.Media;
using ALVITIA.Framework;
using System;
using Xamarin.Forms;

namespace ALVITIA.PlatformAndroid
{
	public class AndroidCameraService : StandardCameraService
	{
		public static int DESIRED_PHOTO_SIZE = 3000;

		public override void _applyRotation(string target_path, int rotation_degrees)
		{
			// Any angle not listed below keeps this value.
			string orientation = "1"; //no rotation

			switch (rotation_degrees)
			{
				case -90:
				case 270:
					orientation = "6";
					break;
				case -180:
				case 180:
					orientation = "3";
					break;
				case -270:
				case 90:
					orientation = "8";
					break;
			}

			var exif = new ExifInterface(target_path);
			exif.SetAttribute(ExifInterface.TagOrientation, orientation);
			// Only the orientation tag in the file changes; the pixel data stays as it is.
			exif.SaveAttributes();
		}

		public override double AdjustScaleFactor(string path, double scale)
		{
			try
			{
				// raw height and width of image
				Android.Graphics.BitmapFactory.Options options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true };
				Android.Graphics.BitmapFactory.DecodeFile(path, options);
				var longer_side = Math.Max(options.OutHeight, options.OutWidth);

				if (longer_side <= 0)
				{
					return scale;
				}

				var previous_scale_factor = scale.Clamp(0.2, 1);
				var target_longer_side = DESIRED_PHOTO_SIZE;
				// Estimates the longer side of the unscaled capture from the previous scale; the
				// divisor is a double, so this is floating-point division. Example: a longer side
				// of 1200 at scale 0.4 gives 3000, the target 3000/3000 gives 1.0, and the result
				// is (1.0 + 0.4) / 2 = 0.7.
				var original_longer_side = longer_side / previous_scale_factor;
				var newly_computed_scale_factor = (target_longer_side / original_longer_side).Clamp(0.2, 1);
				// Averaging with the previous factor moves the scale halfway toward the computed
				// one on each call rather than jumping to it.
				var new_scale_factor = ((newly_computed_scale_factor + previous_scale_factor) / 2d);

				"adjusted camera scale to: {0} (computed new: {1}, previously: {2}, file longer side: {3}, desired longer side: {4})".Debug(new_scale_factor, newly_computed_scale_factor, previous_scale_factor, longer_side, target_longer_side);

				return new_scale_factor;
			}
			catch (Exception ex)
			{
				"Can't adjust scale factor: {0}".Warning(ex);

				return scale;
			}
		}

		public static int CalculateInSampleSize(Xamarin.Forms.Size originalSize, int reqWidth, int reqHeight)
		{
			// Raw height and width of image
			double height = originalSize.Height;
			double width = originalSize.Width;
			double inSampleSize = 1;

			if (height > reqHeight || width > reqWidth)
			{
				// Calculate ratios of height and width to requested height and width
				var halfHeight = (int)(height / 2);
				var halfWidth = (int)(width / 2);

				// Calculate the largest inSampleSize value that is a power of 2 and keeps both
				// height and width larger than the requested height and width.
				while ((halfHeight / inSampleSize) > reqHeight && (halfWidth / inSampleSize) > reqWidth)
				{
					inSampleSize *= 2;
				}
			}

			return (int)inSampleSize;
		}

		public override (int width, int height) GetPictureDimensions(string fullPath)
		{
			if (!string.IsNullOrEmpty(fullPath))
			{
				try
				{
					var options = new BitmapFactory.Options { InJustDecodeBounds = true };
					BitmapFactory.DecodeFile(fullPath, options);

					var width = options.OutWidth;
					var height = options.OutHeight;

					return (width, height);
				}
				catch (Exception ex)
				{
					"failed to get picture dimensions: {0}".Error(ex);
				}
			}

			// An empty path or a decode that throws both end here with (0, 0).
			return (0, 0);
		}
	}
}
