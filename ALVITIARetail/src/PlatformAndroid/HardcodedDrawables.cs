/*
 * Builds flat GradientDrawable backgrounds for Android views from a styled element's colours, and
 * applies them along with text and hint colours. Apply reads the focus and pressed state from the
 * native view. GetDrawable turns the element's background and border colours for that state into a
 * drawable with square corners and an optional stroke one dp wide. A new drawable is created on
 * every call and replaces the view's background.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;
using Color = Android.Graphics.Color;
using View = Android.Views.View;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// Android does not support setting border color on border-less controls.
    /// Generates gradient-drawables via code on the fly instead.
    /// </summary>
    public class HardcodedDrawables
    {
        /// <summary>
        /// One density-independent pixel in physical pixels, computed once on first use. For
        /// example, density 2.75 rounds to a stroke 3 pixels wide.
        /// </summary>
        private static readonly Lazy<int> StrokeWidth = new Lazy<int>(() =>
        {
            return (int)Math.Round(1f * Application.Context.Resources.DisplayMetrics.Density);
        });

        private readonly Dictionary<(Color, Color, bool), GradientDrawable> _cache =
            new Dictionary<(Color, Color, bool), GradientDrawable>();

        public GradientDrawable GetDrawable(IStyledControl element, ControlInteractionState state)
        {
            return GetDrawable(element.GetBackgroundColor(state), element.GetBorderColor(state));
        }

        public GradientDrawable GetDrawable(Xamarin.Forms.Color background, Xamarin.Forms.Color border)
        {
            // A colour that is default or fully transparent counts as absent. A missing background
            // becomes transparent, and a missing border means no stroke is set.
            bool hasBackgroundColor = !background.IsDefault && background.A != 0;
            bool hasBorderColor = !border.IsDefault && border.A != 0;

            GradientDrawable rv = new GradientDrawable();
            if (hasBackgroundColor)
            {
                rv.SetColor((int)background.ToAndroid());
            }
            else
            {
                rv.SetColor((int)Color.Transparent);
            }
            rv.SetCornerRadius(0f);
            
            if (hasBorderColor)
            {
                rv.SetStroke(StrokeWidth.Value, border.ToAndroid());
            }

            return rv;
        }

        public ControlInteractionState GetInteractionState(View control)
        {
            // Only focus and pressed are read from the native view; every other state field keeps
            // its default.
            return new ControlInteractionState
                   {
                       IsEditing     = control.IsFocused,
                       IsMouseLeftDown = control.Pressed
                   };
        }

        public void Apply<TElement>(View control, TElement element)
            where TElement: Xamarin.Forms.View, IStyledControl
        {
            var controlState = GetInteractionState(control);
            control.Background = (Android.Graphics.Drawables.Drawable)GetDrawable(element, controlState);

            // Text colour follows the same interaction state as the background. The hint colour
            // uses the element's placeholder colour for the enabled or disabled case.
            if (control is TextView label)
            {
                label.SetTextColor(element.GetTextColor(controlState).ToAndroid());
                label.SetHintTextColor(element.IsEnabled? ColorProperties.GetPlaceholderColorNormal(element).ToAndroid(): ColorProperties.GetPlaceholderColorDisabled(element).ToAndroid());
            }
            else if (control is EditText editText)
            {
                editText.SetTextColor(element.GetTextColor(controlState).ToAndroid());
                editText.SetHintTextColor(element.IsEnabled? ColorProperties.GetPlaceholderColorNormal(element).ToAndroid(): ColorProperties.GetPlaceholderColorDisabled(element).ToAndroid());
            }
        }
    }
}
