/*
 * Hosts an EmbeddedSkiaControl on a SkiaSharp SKCanvasView and forwards paint requests and touch
 * events from the native view to the element. When the element raises SurfaceInvalidated, the
 * renderer copies the canvas size to the element and schedules a redraw. Each paint wraps the
 * SkiaSharp surface and its pixel size for the element. Event subscriptions are removed when the
 * element changes or the renderer is disposed.
 */
using System;
using ALVITIA.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ALVITIA.Skia;
using ALVITIA.Skia.Native;
using SkiaSharp.Views.Android;

namespace ALVITIA.PlatformAndroid
{
	public class EmbeddedSkiaControlRenderer_Android : ViewRenderer<EmbeddedSkiaControl, SKCanvasView>
	{
		private DrawTouchHandler _touch_handler;

		public EmbeddedSkiaControlRenderer_Android(Android.Content.Context context) : base(context)
		{
			_touch_handler = new DrawTouchHandler(
				(EmbeddedSkiaTouchEventArgs args) =>
				{
					Element.SendTouchFromRenderer(args);
				},
				(float coord) =>
				{
					// With IgnorePixelScaling set, touch coordinates are converted from pixels to
					// device-independent units, so at density 2 a value of 300 px becomes 150.
					return Element.IgnorePixelScaling ? (float)Xamarin.Forms.Platform.Android.ContextExtensions.FromPixels(Context, coord) : coord;
				});
		}

		protected override void OnElementChanged(ElementChangedEventArgs<EmbeddedSkiaControl> e)
		{
			var oldView = e.OldElement;
			if (oldView != null)
			{
				oldView.SurfaceInvalidated -= OnSurfaceInvalidated;
			}
			var newView = e.NewElement;
			if (newView != null)
			{
				if (Control == null)
				{
					var newControl = CreateNativeControl();
					newControl.PaintSurface += OnPaintSurface;
					SetNativeControl(newControl);
				}
				// Touch forwarding is enabled for every new element, including when the native
				// view is reused.
				_touch_handler.SetEnabled(Control, true);
				Control.IgnorePixelScaling = e.NewElement.IgnorePixelScaling;
				newView.SurfaceInvalidated += OnSurfaceInvalidated;
				// Invoked once directly so the element gets its canvas size and a first paint
				// without waiting for an invalidation.
				OnSurfaceInvalidated(newView, EventArgs.Empty);
			}
			base.OnElementChanged(e);
		}

		protected override SKCanvasView CreateNativeControl()
		{
			return new SKCanvasView(Context);
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == EmbeddedSkiaControl.IgnorePixelScalingProperty.PropertyName)
			{
				Control.IgnorePixelScaling = Element.IgnorePixelScaling;
			}
		}

		protected override void Dispose(bool disposing)
		{
			EmbeddedSkiaControl oldView = Element;
			if (oldView != null)
			{
				oldView.SurfaceInvalidated -= OnSurfaceInvalidated;
			}
			SKCanvasView oldControl = Control;
			if (oldControl != null)
			{
				oldControl.PaintSurface -= OnPaintSurface;
			}
			// Detach runs even without a native view; in that case it only clears the delegates.
			_touch_handler.Detach(oldControl);
			base.Dispose(disposing);
		}

		private void OnPaintSurface(object sender, SkiaSharp.Views.Android.SKPaintSurfaceEventArgs e)
		{
			Element?.SendPaintSurfaceFromRenderer(
				new SkiaPaintEventArgs(
					new NativeSkiaSurfaceSoftware(e.Surface, e.Info.Width, e.Info.Height, IntPtr.Zero),
					new DrawInfo(e.Info.Width, e.Info.Height)));
		}

		private void OnSurfaceInvalidated(object sender, EventArgs eventArgs)
		{
			EmbeddedSkiaControl view = Element;
			Element.CanvasSize = Control?.CanvasSize.FromSkia() ?? DrawSize.Empty;
			Control.Invalidate();
		}
	}
}
