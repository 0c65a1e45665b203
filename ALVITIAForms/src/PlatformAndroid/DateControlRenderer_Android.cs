/*
 * Renders a DateControl as a read-only EditText that opens a system date picker when tapped. The
 * text shows the element's date in its NormalFormat, or its EmptyText when no date is set, and is
 * refreshed on Date, font size and RenderState changes. A tap marks the element focused and opens
 * a picker preset to the stored date or today. The picker's result is written back to the element,
 * which then loses focus. Dispose hides and releases any open picker.
 */
using System;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using Java.Interop;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ALVITIA.Logging;
using Log = ALVITIA.Logging.Log;

namespace ALVITIA.PlatformAndroid
{
	public class DateControlRenderer_Android : ViewRenderer<DateControl, Android.Widget.EditText>
	{
		/// <summary>
		/// One shared click listener serves every renderer; it finds the owning renderer through
		/// the view's Tag, which is set when the view is created.
		/// </summary>
		private class TextFieldClickHandler : Java.Lang.Object, Android.Views.View.IOnClickListener
		{
			public void OnClick(Android.Views.View v)
			{
				((DateControlRenderer_Android)v.Tag).OnTextFieldClicked();
			}
			public static readonly TextFieldClickHandler Instance = new TextFieldClickHandler();
		}
		private Android.App.DatePickerDialog dialog;
		private bool disposed;
		private HardcodedDrawables drawables = new HardcodedDrawables();

		public DateControlRenderer_Android(Android.Content.Context context) : base(context)
		{
			AutoPackage = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The flag makes a second dispose skip the dialog cleanup.
				if (!disposed)
				{
					disposed = true;
					if (dialog != null)
					{
						dialog.Hide();
						dialog.Dispose();
						dialog = null;
					}
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnElementChanged(ElementChangedEventArgs<DateControl> e)
		{
			base.OnElementChanged(e);
			if (e.OldElement == null)
			{
				Android.Widget.EditText textView = new Android.Widget.EditText(Context);
				// The view is not focusable, so the keyboard never opens and taps arrive only as
				// clicks.
				textView.Focusable = false;
				textView.Clickable = true;
				textView.Tag = this;
				textView.SetOnClickListener(TextFieldClickHandler.Instance);
				SetNativeControl(textView);
			}
			UpdateBackground();
			UpdateFontSize();
			SetDate(Element?.Date);
		}

		private void OnTextFieldClicked()
		{
			((IElementController)Element).SetValueFromRenderer(VisualElement.IsFocusedProperty, true);
			// Stored dates are converted to local time before presetting the picker.
			DateTime now = Element.Date.IsNotNull() ? Element.Date.DateTime.ToLocalTime() : DateTime.Now;
			// Android's picker months are zero-based, so March (3) is passed as 2.
			CreateDatePickerDialog(now.Year, now.Month - 1, now.Day);
			dialog.Show();
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			Log.Native(e.PropertyName + " => base.Element.Date = " + Element.Date);
			if (e.PropertyName == "Date")
			{
				SetDate(Element.Date);
			}
			else if (e.PropertyName == TextProperties.FontSizeProperty.PropertyName)
			{
				UpdateFontSize();
			}
			else if (e.PropertyName.IsAny(ViewProperties.RenderStateProperty.PropertyName))
			{
				UpdateBackground();
			}
		}

		/// <summary>
		/// A null value and a Date that IsNotNull rejects both show EmptyText.
		/// </summary>
		private void SetDate(Date? date)
		{
			if (date.HasValue && date.Value.IsNotNull())
			{
				Control.Text = date.Value.DateTime.ToString(Element.NormalFormat);
			}
			else
			{
				Control.Text = Element.EmptyText;
			}
		}

		private void CreateDatePickerDialog(int year, int month, int day)
		{
			dialog = new Android.App.DatePickerDialog(
				Context,
				(o, e) =>
				{
					// Setting Date raises OnElementPropertyChanged, which refreshes the displayed
					// text.
					Element.Date = Date.FromDateTime(e.Date);
					((IElementController)Element).SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
					Control.ClearFocus();
					dialog = null;
				},
				year, month, day);
		}

		private void UpdateFontSize()
		{
			Control.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)Element.FontSize);
		}
		protected virtual void UpdateBackground()
		{
			if (Element == null || Control == null)
				return;
			drawables.Apply(Control, Element);
			var scale = this.Resources.DisplayMetrics.ScaledDensity;
			// Only horizontal padding is applied: 10 units scaled by density on the left and
			// right, none above or below.
			Control.SetPadding((int)(scale * 10), (int)(scale * 0), (int)(scale * 10), (int)(scale * 0));
		}
	}
}
