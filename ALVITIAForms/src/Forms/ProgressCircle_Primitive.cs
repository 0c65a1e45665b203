/*
 * Declares the bindable properties of a basic circular progress view: stroke width, progress value
 * and start and end colours. The view implements IProgressCircle and hands itself out through
 * View. All four properties register the same change callback, and the angle constants hold a
 * start of -90 and a sweep of 360 degrees.
 */
using System;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    /// <summary>
    /// platform primitive - this is a very simple rendering of a "circular progress bar", without any fancy (=useful) features; see
    /// <see cref="ProgressCircle"/> for everything that should be actually used on the "top" level
    /// </summary>
    public sealed class ProgressCircle_Primitive: View, IProgressCircle
    {
        #region Property backing fields
        /// <summary>
        /// Defaults are stroke 10, progress 0 and fixed hex colours for start and end; every
        /// property binds one-way.
        /// </summary>
        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(ProgressCircle_Primitive), 10.0f, BindingMode.OneWay, propertyChanged: _invalidateWhenPropertyChanged);
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(float), typeof(ProgressCircle_Primitive), 0.0f, BindingMode.OneWay, propertyChanged: _invalidateWhenPropertyChanged);
        public static readonly BindableProperty ProgressStartColorProperty = BindableProperty.Create(nameof(ProgressStartColor), typeof(Color), typeof(ProgressCircle_Primitive), Color.FromHex("#6495ed"), BindingMode.OneWay, propertyChanged: _invalidateWhenPropertyChanged);
        public static readonly BindableProperty ProgressEndColorProperty = BindableProperty.Create(nameof(ProgressEndColor), typeof(Color), typeof(ProgressCircle_Primitive), Color.FromHex("#1347a4"), BindingMode.OneWay, propertyChanged: _invalidateWhenPropertyChanged);
        #endregion Property backing fields

        /// <summary>
        /// Returns this instance, so users of IProgressCircle get the view itself to place in a
        /// layout.
        /// </summary>
        public View View => this;
        public float StrokeWidth {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }
        public float Progress {
            get => (float)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }
        public Color ProgressStartColor {
            get => (Color)GetValue(ProgressStartColorProperty);
            set => SetValue(ProgressStartColorProperty, value);
        }
        public Color ProgressEndColor {
            get => (Color)GetValue(ProgressEndColorProperty);
            set => SetValue(ProgressEndColorProperty, value);
        }

        /// <summary>
        /// Shared change callback for all four properties; it receives the control and the old and
        /// new values.
        /// </summary>
        private static void _invalidateWhenPropertyChanged(BindableObject bindable, object oldVal, object newVal)
        {
        }

        private const float StartAngle = -90.0f;
        private const float SweepAngle = 360.0f;
    }
}
