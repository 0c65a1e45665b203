/*
 * Renders a CircularTextControl as a TextView that paints a filled circle behind its centred text.
 * The renderer creates the view when first attached and copies the element's colours and text into
 * it, then repeats the copy whenever the matching bindable properties change. Draw sizes the view
 * to a square of its larger side and paints an outer stroke circle, with the fill circle inset by
 * the stroke width.
 */
using System;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Standard;
using ALVITIA.Std;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ALVITIA.Logging;
using Android.Graphics;

namespace ALVITIA.PlatformAndroid
{
	public class CircularTextRenderer_Android : ViewRenderer<CircularTextControl, CircularTextView>
	{
		public CircularTextRenderer_Android(Android.Content.Context context) : base(context)
		{
			AutoPackage = false;
		}

		protected override void OnElementChanged(ElementChangedEventArgs<CircularTextControl> e)
		{
			base.OnElementChanged(e);

			// Only the first attach creates the native view; later element swaps reuse it.
			if (e.OldElement == null)
			{
				CircularTextView textView = new CircularTextView(Context);
				SetNativeControl(textView);
			}

			if (Control != null)
			{
				UpdateColors();
				UpdateText();
			}
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			// Text colour changes arrive through Label.TextColorProperty, but the value copied is
			// the element's TextColorNormal.
			if (e.PropertyName == CircularTextControl.CircleColorProperty.PropertyName ||
				e.PropertyName == CircularTextControl.StrokeColorProperty.PropertyName ||
				e.PropertyName == Label.TextColorProperty.PropertyName)
				UpdateColors();

			if (e.PropertyName == Label.TextProperty.PropertyName)
				UpdateText();
		}

		void UpdateColors()
		{
			if (Control != null)
			{
				Control.CircleColor = Element.CircleColor.ToAndroid();
				Control.StrokeColor = Element.StrokeColor.ToAndroid();
				Control.SetTextColor(Element.TextColorNormal.ToAndroid());
			}
		}

		void UpdateText()
		{
			if (Control != null)
			{
				Control.Text = Element.Text;
			}
		}
	}

	public class CircularTextView : Android.Widget.TextView
	{
		public Android.Graphics.Color CircleColor { get; set; } = Android.Graphics.Color.Blue;
		public Android.Graphics.Color StrokeColor { get; set; } = Android.Graphics.Color.Blue;

		public CircularTextView(Android.Content.Context context) : base(context)
		{
			Gravity = Android.Views.GravityFlags.Center;
		}

		/// <summary>
		/// Stroke width in pixels, set only by setStrokeWidth; while it is 0 the fill circle covers
		/// the stroke circle exactly.
		/// </summary>
		float strokeWidth = 0;

		public override void Draw(Android.Graphics.Canvas canvas)
		{
			Paint circlePaint = new Paint();
			circlePaint.Color = CircleColor;
			circlePaint.Flags = PaintFlags.AntiAlias;

			Paint strokePaint = new Paint();
			strokePaint.Color = StrokeColor;
			strokePaint.Flags = PaintFlags.AntiAlias;

			int height = Height;
			int width = Width;
			// The larger side sets the circle size; for example 80 by 120 gives diameter 120 and
			// radius 60, centred at (60, 60).
			int diameter = height > width ? height : width;
			int radius = diameter / 2;

			SetHeight(diameter);
			SetWidth(diameter);
			canvas.DrawCircle(diameter / 2, diameter / 2, radius, strokePaint);
			canvas.DrawCircle(diameter / 2, diameter / 2, radius - strokeWidth, circlePaint);

			// The base draw runs last so the text is painted over both circles.
			base.Draw(canvas);
		}

		// To calculate the color
		int getColor(int colorValue)
		{
			int color = 0;
			// On API 23 and later the Resources.GetColor overload with a theme argument is used;
			// older versions go through ContextCompat.
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
			{
				color = base.Context.Resources.GetColor(colorValue, null);
			}
			else
			{
				color = AndroidX.Core.Content.ContextCompat.GetColor(Context, colorValue);
			}

			return color;
		}

		// To calculate the strokewidth in pixels from dp
		public void setStrokeWidth(int dp)
		{
			// Get the screen's density scale
			float scale = base.Context.Resources.DisplayMetrics.Density;
			// Convert the dps to pixels, based on density scale
			strokeWidth = dp * scale;
		}
	}
}
