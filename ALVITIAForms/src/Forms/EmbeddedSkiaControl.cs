using System;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	/// <summary>
	/// A view the app paints with Skia: the platform renderer hosts the native canvas, hands each
	/// paint and touch on to this element (PaintSurface, Touch) and, when the element asks for a
	/// redraw, reports the canvas size and repaints.
	/// </summary>
	public class EmbeddedSkiaControl : View
	{
		public static readonly BindableProperty IgnorePixelScalingProperty = BindableProperty.Create(nameof(IgnorePixelScaling), typeof(bool), typeof(EmbeddedSkiaControl), false);

		/// <summary>
		/// Draws and reports touches in device-independent units instead of pixels.
		/// </summary>
		public bool IgnorePixelScaling
		{
			get { return (bool)GetValue(IgnorePixelScalingProperty); }
			set { SetValue(IgnorePixelScalingProperty, value); }
		}

		/// <summary>
		/// The native canvas size, as the renderer last reported it.
		/// </summary>
		public DrawSize CanvasSize { get; set; }

		public event EventHandler<SkiaPaintEventArgs> PaintSurface;

		public event EventHandler<EmbeddedSkiaTouchEventArgs> Touch;

		/// <summary>
		/// Raised by <see cref="InvalidateSurface"/>: the renderer updates CanvasSize and repaints.
		/// </summary>
		public event EventHandler SurfaceInvalidated;

		public void InvalidateSurface()
		{
			SurfaceInvalidated?.Invoke(this, EventArgs.Empty);
		}

		public void SendPaintSurfaceFromRenderer(SkiaPaintEventArgs e)
		{
			PaintSurface?.Invoke(this, e);
		}

		public void SendTouchFromRenderer(EmbeddedSkiaTouchEventArgs e)
		{
			Touch?.Invoke(this, e);
		}
	}
}
