/*
 * Builds flat, square-cornered background drawables for styled Forms controls from the colors each
 * element reports for the native view's current focus and press state, then applies them with
 * matching text and hint colors. Apply reads the interaction state from the native view, asks the
 * element for its colors and sets the background; GetDrawable builds a new drawable on every call.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Localization.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using Log = ALVITIA.Logging.Log;

namespace ALVITIA.PlatformAndroid
{
	public class HardcodedDrawables
	{
		private readonly Dictionary<(Color backgroundColor, Color borderColor, bool enabled), GradientDrawable> _cache =
					 new Dictionary<(Color backgroundColor, Color borderColor, bool enabled), GradientDrawable>();

		/// <summary>
		/// The border is one density-independent pixel converted to physical pixels and computed
		/// once on first use; for example, a density of 2.75 rounds to a 3-pixel stroke.
		/// </summary>
		private static readonly Lazy<int> StrokeWidth = new Lazy<int>(() =>
			(int) System.Math.Round(1.0f * Android.App.Application.Context.Resources.DisplayMetrics.Density));

		public GradientDrawable GetDrawable(IStyledControl element, ControlInteractionState state)
		{
			return GetDrawable(element.GetBackgroundColor(state), element.GetBorderColor(state));
		}

		public GradientDrawable GetDrawable(Xamarin.Forms.Color background, Xamarin.Forms.Color border)
		{
			// A default or fully transparent color counts as absent: the background then falls
			// back to transparent, and no stroke is drawn.
			bool hasBackground = !background.IsDefault && background.A > 0;
			bool hasBorder = !border.IsDefault && border.A > 0;

			GradientDrawable drawable = new GradientDrawable();

			if (hasBackground)
			{
				drawable.SetColor((int)background.ToAndroid());
			}
			else
			{
				drawable.SetColor((int)Color.Transparent);
			}

			drawable.SetCornerRadius(0);

			if (hasBorder)
			{
				drawable.SetStroke(StrokeWidth.Value, border.ToAndroid());
			}

			return drawable;
		}

		public ControlInteractionState GetInteractionState(Android.Views.View control)
		{
			return new ControlInteractionState
					 {
						 IsEditing = control.IsFocused,
						 IsMouseLeftDown = control.Pressed
					 };
		}

		public void Apply<TElement>(Android.Views.View control, TElement element) where TElement : Xamarin.Forms.View, IStyledControl
		{
			ControlInteractionState state = GetInteractionState(control);

			control.Background = GetDrawable(element, state);

			if (control is Android.Widget.TextView textView)
			{
				textView.SetTextColor(element.GetTextColor(state).ToAndroid());
				// The placeholder color follows the element's enabled flag rather than the focus
				// or press state.
				textView.SetHintTextColor((element.IsEnabled
						? ColorProperties.GetPlaceholderColorNormal(element)
						: ColorProperties.GetPlaceholderColorDisabled(element))
					.ToAndroid());
			}
			else if (control is Android.Widget.EditText editText)
			{
				editText.SetTextColor(element.GetTextColor(state).ToAndroid());
				editText.SetHintTextColor((element.IsEnabled
						? ColorProperties.GetPlaceholderColorNormal(element)
						: ColorProperties.GetPlaceholderColorDisabled(element))
					.ToAndroid());
			}
		}
	}
}
