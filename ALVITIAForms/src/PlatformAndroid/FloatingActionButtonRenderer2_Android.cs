/*
 * Renders a FloatingActionButtonControl on Android as a RelativeLayout that holds a custom-drawn
 * coloured circle with a 24dp icon centred on top. OnElementChanged builds that layout once,
 * applies colour, elevation, icon and size, and attaches the renderer as the layout's touch
 * listener. OnElementPropertyChanged reapplies only the part tied to the changed property. OnTouch
 * swaps the circle between the ripple and normal colours, and on release notifies the element
 * through ITouchEffectEvents.
 */
namespace ALVITIA.PlatformAndroid
{
	using System;
	using System.ComponentModel;
	using System.Threading.Tasks;
	using Android.App;
	using Android.Content;
	using Android.Graphics;
	using Android.Graphics.Drawables;
	using Android.Views;
	using Android.Widget;
	using AndroidX.Core.View;
	using ALVITIA.Forms;
	using Xamarin.Forms;
	using Xamarin.Forms.Platform.Android;
	using static Log;
	using View = Android.Views.View;
	using RelativeLayout = Android.Widget.RelativeLayout;

	public sealed class FloatingActionButtonRenderer2_Android : ViewRenderer<FloatingActionButtonControl, RelativeLayout>, View.IOnTouchListener
	{
		#region Constructors / Destructors

		public FloatingActionButtonRenderer2_Android(Context context) : base(context)
		{
			AutoPackage = false;
		}

		#endregion

		#region Private fields, properties, constants

		/// <summary>
		/// Created in OnElementChanged; the Set* helpers and OnTouch read it, so they must not run
		/// before the native control exists.
		/// </summary>
		private CircularView circle;
		private ImageView image;

		#endregion

		#region Public overridden methods

		/// <summary>
		/// Guards against a second Dispose pass, which would otherwise clear the touch listener and
		/// call the base again.
		/// </summary>
		private bool _disposed;

		protected override void Dispose(bool disposing)
		{
			if (_disposed)
				return;
			_disposed = true;
			if (disposing && Control != null)
				((View)Control).SetOnTouchListener(null);
			base.Dispose(disposing);
		}

		protected override void OnElementChanged(ElementChangedEventArgs<FloatingActionButtonControl> e)
		{
			DK_Benchmark.StartMethod(null, "OnElementChanged");
			base.OnElementChanged(e);
			if (Control == null)
			{
				// Disabling clipping lets children, and drawing such as the elevation shadow,
				// extend past the view's own bounds.
				ViewGroup.SetClipChildren(false);
				ViewGroup.SetClipToPadding(false);
				circle = new CircularView(Context);
				image = new ImageView(Context);
				RelativeLayout layout = new RelativeLayout(Context);
				RelativeLayout.LayoutParams layoutParams1 = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
				layout.LayoutParameters = layoutParams1;
				RelativeLayout.LayoutParams layoutParams2 = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
				layoutParams2.AddRule(LayoutRules.CenterInParent);
				circle.LayoutParameters = layoutParams2;
				// The icon is 24 density-independent pixels, so at a density of 2.0 it becomes
				// Math.Round(2.0 * 24) = 48 physical pixels square.
				float scale = Context.Resources.DisplayMetrics.Density;
				RelativeLayout.LayoutParams layoutParams3 = new RelativeLayout.LayoutParams((int)Math.Round(scale * 24), (int)Math.Round(scale * 24));
				layoutParams3.AddRule(LayoutRules.CenterInParent);
				image.LayoutParameters = layoutParams3;
				layout.AddView(circle);
				layout.AddView(image);
				SetNativeControl(layout);
				SetBackgroundColors();
				SetHasShadow();
				SetImage();
				SetSize();
			}
			// The listener goes on the RelativeLayout itself, which is why OnTouch also accepts
			// Control as a source view.
			if (e.NewElement != null)
			{
				((View)Control).SetOnTouchListener(this);
			}
			else if (e.OldElement != null)
			{
				((View)Control).SetOnTouchListener(null);
			}
			DK_Benchmark.StopMethod(null, "OnElementChanged");
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			DK_Benchmark.StartMethod(null, "OnElementPropertyChanged");
			base.OnElementPropertyChanged(sender, e);
			// A ColorRipple change also lands here, but only the normal colour is painted now; the
			// ripple colour is read fresh in OnTouch on each press.
			if (e.PropertyName == FloatingActionButtonControl.ColorNormalProperty.PropertyName
				|| e.PropertyName == FloatingActionButtonControl.ColorRippleProperty.PropertyName)
				SetBackgroundColors();
			else if (e.PropertyName == FloatingActionButtonControl.HasShadowProperty.PropertyName)
				SetHasShadow();
			else if (e.PropertyName == FloatingActionButtonControl.FontIconProperty.PropertyName
				|| e.PropertyName == FloatingActionButtonControl.SourceProperty.PropertyName)
				SetImage();
			else if (e.PropertyName == FloatingActionButtonControl.SizeProperty.PropertyName)
				SetSize();
			DK_Benchmark.StopMethod(null, "OnElementPropertyChanged");
		}

		#endregion

		#region Private methods

		/// <summary>
		/// These sizes are Xamarin.Forms layout requests, 40 for Mini and 56 otherwise, not pixels;
		/// the circle and the 24dp icon scale inside them.
		/// </summary>
		private void SetSize()
		{
			if (Element.Size == FloatingActionButtonSize.Mini)
			{
				Element.HeightRequest = 40;
				Element.WidthRequest = 40;
			}
			else
			{
				Element.HeightRequest = 56;
				Element.WidthRequest = 56;
			}
		}

		private void SetBackgroundColors()
		{
			circle.BackgroundColor = Element.ColorNormal.ToAndroid();
		}

		private void SetHasShadow()
		{
			// Any exception thrown while setting the elevation is swallowed, so the shadow simply
			// stays as it was.
			try
			{
				if (Element.HasShadow)
				{
					ViewCompat.SetElevation(Control, 20);
				}
				else
				{
					ViewCompat.SetElevation(Control, 0);
				}
			}
			catch
			{ }
		}

		private void SetImage()
		{
			// A font icon takes priority, and Source is ignored while FontIcon is set.
			if (Element.FontIcon != null)
			{
				Drawable drawable = IconFontsAndroid.GetFontDrawable(Element.FontIcon.CompiledText, Element.FontIcon.Color.ToAndroid(), 24, Element.FontIcon.FontPath, false);
				image.SetImageDrawable(drawable);
			}
			else
			{
				// The bitmap is fetched off the UI thread, and the drawable is then posted back
				// through the hosting Activity, because views may only be changed on the UI
				// thread.
				Tasks.Forget(Task.Run(async () =>
				{
					Bitmap bmp = await ImageResourceCache.GetBitmapAsync(Element.Source, Context);
					Drawable drawable = new BitmapDrawable(Resources, bmp);
					(Context as Activity).RunOnUiThread(() =>
					{
						try
						{
							image?.SetImageDrawable(drawable);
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

		#region IOnTouchListener implementation

		public bool OnTouch(View v, MotionEvent e)
		{
			if (v != circle && v != image && v != Control)
				return false;
			// Returning true on Down claims the gesture, so Android keeps delivering the later Up
			// or Cancel events of that touch to this listener.
			if (e.Action == MotionEventActions.Down)
			{
				circle.BackgroundColor = Element.ColorRipple.ToAndroid();
				circle.Invalidate();
				return true;
			}
			if (e.Action == MotionEventActions.Up)
			{
				circle.BackgroundColor = Element.ColorNormal.ToAndroid();
				circle.Invalidate();
				((ITouchEffectEvents)Element).SendReleased(new Xamarin.Forms.Point());
				return true;
			}
			// Cancel restores the normal colour without reporting a release.
			if (e.Action == MotionEventActions.Cancel)
			{
				circle.BackgroundColor = Element.ColorNormal.ToAndroid();
				circle.Invalidate();
				return true;
			}
			return false;
		}

		#endregion

		#region Public nested classes

		public class CircularView : View
		{
			#region Constructors / Destructors

			public CircularView(Context context) : base(context)
			{
			}

			#endregion

			/// <summary>
			/// Only read in Draw, so a change shows once the view is invalidated; OnTouch
			/// invalidates it after each change.
			/// </summary>
			public Android.Graphics.Color BackgroundColor { get; set; } = Android.Graphics.Color.Blue;

			#region Public overridden methods

			public override void Draw(Canvas canvas)
			{
				var paint = new Paint()
				{
					Color = BackgroundColor,
					Flags = PaintFlags.AntiAlias,
				};
				int height = Height;
				int width = Width;
				// Uses the larger side as the diameter and centres on (diameter/2, diameter/2):
				// for 56×40 the diameter is 56 and the circle sits at (28, 28) with radius 28.
				int diameter = height > width ? height : width;
				int radius = diameter / 2;
				canvas.DrawCircle(diameter / 2, diameter / 2, radius, paint);
				base.Draw(canvas);
			}

			#endregion
		}
		#endregion
	}
}
