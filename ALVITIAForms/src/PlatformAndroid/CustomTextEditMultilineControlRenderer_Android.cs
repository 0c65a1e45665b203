/*
 * Renders a CustomTextEditMultilineControl as a multi-line TextView that acts like a button: a
 * touch release or the Enter key raises the element's clicked event instead of editing text. The
 * renderer creates the view on first attach, registers itself as touch and key listener, and
 * copies text and styling from the element. Styling and text are reapplied when RenderState or
 * Text changes. The native measurement is reported to Forms as both requested and minimum size.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Views;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ALVITIA.Logging;
using Log = ALVITIA.Logging.Log;

namespace ALVITIA.PlatformAndroid
{
	public sealed class CustomTextEditMultilineControlRenderer_Android : ViewRenderer<CustomTextEditMultilineControl, Android.Widget.TextView>,
		Android.Views.View.IOnTouchListener, Android.Views.View.IOnKeyListener
	{
		private HardcodedDrawables drawables = new HardcodedDrawables();

		public CustomTextEditMultilineControlRenderer_Android(Context context) : base(context)
		{
			AutoPackage = false;
		}

		/// <summary>
		/// Control must already exist here; its measured size is returned unchanged as both request
		/// and minimum.
		/// </summary>
		public override Xamarin.Forms.SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
		{
			Control.Measure(widthConstraint, heightConstraint);
			Log.Debug($"GetLayoutHeightRequest.... {Control.MeasuredWidth}, {Control.MeasuredHeight}");
			return new Xamarin.Forms.SizeRequest(new Xamarin.Forms.Size(Control.MeasuredWidth, Control.MeasuredHeight),
				new Xamarin.Forms.Size(Control.MeasuredWidth, Control.MeasuredHeight));
		}

		protected override void OnElementChanged(ElementChangedEventArgs<CustomTextEditMultilineControl> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null)
			{
				if (e.OldElement == null)
				{
					FormsTextView2 textView = new FormsTextView2(Context);
					textView.SetOnTouchListener(this);
					textView.SetOnKeyListener(this);
					SetNativeControl(textView);
				}
				else
				{
					// A swapped-in element gets a new HardcodedDrawables instance while the native
					// view is kept.
					drawables = new HardcodedDrawables();
				}
				_updateData();
				_updateBackground();
			}
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (Control != null &&
				e.PropertyName.IsAny(ViewProperties.RenderStateProperty.PropertyName, TextBoxBaseControl.TextProperty.PropertyName))
			{
				_updateBackground();
				_updateData();
			}
		}
		private void _updateBackground()
		{
			if (Element == null || Control == null)
				return;
			drawables.Apply(Control, Element);
			// Scaled density turns the fixed values into pixels; at 2.0 the padding is 20 px on
			// every side and the minimum height 80 px.
			var scale = this.Resources.DisplayMetrics.ScaledDensity;
			Control.SetPadding((int)(scale * 10), (int)(scale * 10), (int)(scale * 10), (int)(scale * 10));
			Control.SetMinHeight((int)(scale * 40));
			Control.Gravity = GravityFlags.Top;
			Control.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)Element.FontSize);
			// Clearing ellipsizing and allowing up to 100 lines lets long text wrap instead of
			// being cut to one line.
			Control.Ellipsize = null;
			Control.SetMaxLines(100);
			Control.SetSingleLine(false);
		}

		private void _updateData()
		{
			Control.Text = Element.Text;
		}


		private void OnOpenList()
		{
			try
			{
				// Clicks on a disabled element are ignored, and any failure is logged but not
				// rethrown.
				if (Element.IsEnabled)
				{
					Control.PlaySoundEffect(SoundEffects.Click);
					((IButtonController)Element).SendClicked();
				}
			}
			catch (Exception ex)
			{
				Log.Fatal(ex);
			}
		}
		private static int IndexOfInt(Option[] values, string text)
		{
			for (var i = 0; i < values.Length; i++)
			{
				if (values[i].Title == text)
					return i;
			}
			return 0;
		}


		public bool OnTouch(Android.Views.View v, MotionEvent e)
		{
			if (e.Action == MotionEventActions.Up)
			{
				OnOpenList();
			}
			// Returning true consumes every touch event, so only the Up action triggers the click
			// and the view does no further touch handling.
			return true;
		}


		public bool OnKey(Android.Views.View v, Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Enter)
			{
				OnOpenList();
				return true;
			}
			// Keys other than Enter are left for other handlers.
			return false;
		}
	}
}
