/*
 * Reports Android display facts to the shared forms layer: the API level, the status bar height in
 * density-independent units, the padding to reserve for it, and the display density. The status
 * bar height is read once from the system dimension resource and cached in _statusBarHeight, so
 * GetStatusBarLayoutPadding and every later call reuse that first value.
 */
using System;

namespace ALVITIA.PlatformAndroid
{
	public sealed class AndroidAppStyleService : BaseService, ALVITIA.Forms.IAppStyleService
	{
		public int GetApiLevel()
		{
			try
			{
				return (int)Android.OS.Build.VERSION.SdkInt;
			}
			catch (Exception ex)
			{
				Android.Util.Log.Error(GetType().Name, ex.ToString());
			}

			// Reached only when reading the SDK version threw; 0 then makes
			// GetStatusBarLayoutPadding treat the device as below API 21.
			return 0;
		}

		/// <summary>
		/// Null until the first GetStatusBarHeight call; a result of 0 is cached as well.
		/// </summary>
		int? _statusBarHeight;

		public int GetStatusBarHeight()
		{
			if (_statusBarHeight is null)
				_statusBarHeight = _getStatusBarHeight();

			return _statusBarHeight.Value;
		}

		int _getStatusBarHeight()
		{
			int result = 0;
			int resourceId = Android.App.Application.Context.Resources.GetIdentifier("status_bar_height", "dimen", "android");

			$"{nameof(_getStatusBarHeight)}: resourceId = {resourceId}".Debug();

			if (resourceId > 0)
			{
				result = Android.App.Application.Context.Resources.GetDimensionPixelSize(resourceId);

				$"{nameof(_getStatusBarHeight)}: result = {result}".Debug();

				var density = Android.App.Application.Context.Resources.DisplayMetrics.Density;

				$"{nameof(_getStatusBarHeight)}: density = {density}".Debug();

				// Converts pixels to density-independent units, truncating; e.g. 72 px at density
				// 3.0 gives 24.
				result = (int)(result / density);
			}

			return result;
		}

		int _getNavigationBarHeight()
		{
			int result = 0;
			int resourceId = Android.App.Application.Context.Resources.GetIdentifier("navigation_bar_height", "dimen", "android");

			$"{nameof(_getNavigationBarHeight)}: resourceId = {resourceId}".Debug();

			if (resourceId > 0)
			{
				result = Android.App.Application.Context.Resources.GetDimensionPixelSize(resourceId);

				$"{nameof(_getNavigationBarHeight)}: value of resource = {result}".Debug();

				var density = Android.App.Application.Context.Resources.DisplayMetrics.Density;

				$"{nameof(_getNavigationBarHeight)}: density = {density}".Debug();

				result = (int)(result / density);
			}

			return result;
		}

		public int GetStatusBarLayoutPadding()
		{
			if (GetApiLevel() < 21)
				return 0;

			return GetStatusBarHeight();
		}

		public double GetDisplayScale()
		{
			return Android.App.Application.Context.Resources.DisplayMetrics.Density;
		}
	}
}
