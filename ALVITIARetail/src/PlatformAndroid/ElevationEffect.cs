/*
 * An Android platform effect that lifts the attached native view with a fixed elevation of 30 and
 * a bounds-based outline.
 */
using Android.Views;
using Android.Graphics.Drawables;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;
using Android.OS;
using Android.Content;
using Android.App;
using Xamarin.Essentials;
using Android.Graphics;
using ALVITIA.PlatformAndroid;

namespace ALVITIA.PlatformAndroid
{
	public class ElevationEffect : PlatformEffect
	{
		protected override void OnAttached()
		{
			if (Control != null)
			{
				Control.Elevation = 30;
			}
		}

		protected override void OnDetached()
		{
			if (Control != null)
			{
				Control.Elevation = 30;
			}
		}

		/// <summary>
		/// On every element property change, the outline, the unclipped shadow, the elevation and
		/// 30-unit padding on all sides are applied again.
		/// </summary>
		protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
		{
			if (Control != null)
			{
				Control.OutlineProvider = ViewOutlineProvider.Bounds;
				Control.ClipToOutline = false;
				Control.Elevation = 30;
				Control.SetPadding(30, 30, 30, 30);
			}

			base.OnElementPropertyChanged(args);
		}
	}
}
