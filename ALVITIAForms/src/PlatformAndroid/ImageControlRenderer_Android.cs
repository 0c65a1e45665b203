/*
 * Shows an ImageControl's Resource in a native ImageView. The view displays the image at its own
 * size without scaling. The bitmap is loaded from ImageResourceCache on a background task, and the
 * result is applied on the main thread. Loading happens when the element is attached and again
 * whenever the Resource property changes.
 */
namespace ALVITIA.PlatformAndroid
{
	using System;
	using System.ComponentModel;
	using System.Threading.Tasks;
	using Android.Content;
	using Android.Graphics.Drawables;
	using Android.Widget;
	using Java.IO;
	using ALVITIA.Forms;
	using Xamarin.Forms;
	using Xamarin.Forms.Platform.Android;
	using static Log;

	public sealed class ImageControlRenderer_Android : ViewRenderer<ALVITIA.Forms.ImageControl, ImageView>
	{
		#region Public overridden methods

		protected override void OnElementChanged(ElementChangedEventArgs<ALVITIA.Forms.ImageControl> e)
		{
			DK_Benchmark.StartMethod(null, "OnElementChanged");
			base.OnElementChanged(e);
			if (Control == null)
			{
				ImageView imageView = new ImageView(Context);
				imageView.SetScaleType(ImageView.ScaleType.Center);
				SetNativeControl(imageView);
			}
			_updateIcon();
			DK_Benchmark.StopMethod(null, "OnElementChanged");
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			DK_Benchmark.StartMethod(null, "OnElementPropertyChanged");
			base.OnElementPropertyChanged(sender, e);
			if(e.PropertyName==ImageControl.ResourceProperty.PropertyName)
			{
				_updateIcon();
			}
			DK_Benchmark.StopMethod(null, "OnElementPropertyChanged");
		}

		#endregion

		#region Private members

		/// <summary>
		/// Hides the base Element with a private member of the same ImageControl type, so the
		/// methods here read the element through it.
		/// </summary>
		private ImageControl Element => base.Element;

		#endregion

		#region Constructors
		
		public ImageControlRenderer_Android(Context context) : base(context)
		{
			AutoPackage=false;
		}

		#endregion

		#region Private methods

		private void _updateIcon()
		{
			// A null Resource starts no load, so any image already set stays displayed.
			if(Element.Resource!=null)
			{
				Tasks.Forget(Task.Run(async () => 
				{ 
					Android.Graphics.Bitmap bmp = await ImageResourceCache.GetBitmapAsync(Element.Resource, Context);
					Drawable drawable = new BitmapDrawable(this.Resources, bmp);
					Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
					{
						try
						{
							// Control is checked again because it may be gone by the time the
							// main-thread callback runs; any failure to set the drawable is only
							// logged as a warning.
							Control?.SetImageDrawable(drawable);
						}
						catch (Exception ex)
						{
							Log.Warning(ex);
						}
					});
				}));
			}
		}

		#endregion
	}

}
