/*
 * Shows a time of day in a read-only Android text field and edits it through a 24-hour
 * TimePickerDialog. A tap is routed through a shared click handler that finds its renderer in the
 * view's Tag. The tap marks the element focused and opens the dialog at the element's time or at
 * the current time. Choosing a time writes it back to the element, clears focus and drops the
 * dialog. The element's Time change then rewrites the field text through SetTime.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Standard;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Object = Java.Lang.Object;
using TimePicker = Android.Widget.TimePicker;

namespace ALVITIA.PlatformAndroid
{
    public class TimeControlRenderer_Android : ViewRenderer<TimeControl, EditText>, TimePickerDialog.IOnTimeSetListener
    {
        /// <summary>
        /// One stateless handler serves every field; it casts the clicked view's Tag back to the
        /// owning renderer, which OnElementChanged stores there.
        /// </summary>
        private class TextFieldClickHandler : Object, Android.Views.View.IOnClickListener
        {
            public static readonly TextFieldClickHandler Instance = new TextFieldClickHandler();

            public void OnClick(Android.Views.View v)
            {
                ((TimeControlRenderer_Android) v.Tag).OnTextFieldClicked();
            }
        }

        private TimePickerDialog dialog;
        private bool disposed;

        private readonly HardcodedDrawables drawables = new HardcodedDrawables();

        public TimeControlRenderer_Android(Context context) : base(context)
        {
            this.AutoPackage = false;
        }

        protected override void Dispose(bool disposing)
        {
            // The dialog is hidden and disposed only on the first explicit dispose; a
            // non-disposing call goes straight to the base.
            if (disposing && !this.disposed)
            {
                this.disposed = true;
                if (this.dialog != null)
                {
                    this.dialog.Hide();
                    this.dialog.Dispose();
                    this.dialog = null;
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TimeControl> e)
        {
            base.OnElementChanged(e);

            // The field is created only when there was no previous element. Making it
            // non-focusable but clickable turns taps into clicks instead of text editing.
            if (e.OldElement == null)
            {
                EditText textField = new EditText(this.Context);
                textField.Focusable = false;
                textField.Clickable = true;
                textField.Tag = this;
                textField.SetOnClickListener(TextFieldClickHandler.Instance);

                this.SetNativeControl(textField);
            }

            this.UpTimeBackground();
            this.UpTimeFontSize();
            this.SetTime(this.Element?.Time);
        }

        /// <summary>
        /// Seconds are stored as zero because the picker supplies only hours and minutes.
        /// </summary>
        void TimePickerDialog.IOnTimeSetListener.OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            ((IElementController) this.Element).SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
            ((IElementController) this.Element).SetValueFromRenderer(TimeControl.TimeProperty, new TimeOfDay(hourOfDay, minute, 0));
            this.Control.ClearFocus();
            this.dialog = null;
        }

        private void OnTextFieldClicked()
        {
            ((IElementController) this.Element).SetValueFromRenderer(VisualElement.IsFocusedProperty, true);
            // An unset element time falls back to the current clock time, so the picker opens at
            // now.
            TimeOfDay time = this.Element.Time.IsNotNull() ? this.Element.Time : TimeOfDay.FromTimeSpan(DateTime.Now.TimeOfDay);
            // A new dialog is built on every tap and replaces any reference already held.
            this.CreateTimePickerDialog(time.Hours, time.Minutes);
            this.dialog.Show();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base renderer handles shared properties first; only Time, font size and render
            // state need extra work here.
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == nameof(TimeControl.Time))
            {
                this.SetTime(this.Element.Time);
            }
            else if (e.PropertyName == TextProperties.FontSizeProperty.PropertyName)
            {
                this.UpTimeFontSize();
            }
            else if (e.PropertyName.IsAny(new[] {ViewProperties.RenderStateProperty.PropertyName}))
            {
                this.UpTimeBackground();
            }
        }

        private void SetTime(TimeOfDay? time)
        {
            // A time is formatted by adding it to today's midnight and applying NormalFormat, so
            // 9:05 with format HH:mm gives 09:05. No time shows EmptyText.
            if (time.HasValue && time.Value.IsNotNull())
            {
                this.Control.Text = DateTime.Today.Add(time.Value.TimeSpan).ToString(this.Element.NormalFormat);
            }
            else
            {
                this.Control.Text = this.Element.EmptyText;
            }
        }

        private void CreateTimePickerDialog(int hour, int minute)
        {
            // The final true requests a 24-hour clock, and this renderer receives the chosen time
            // through OnTimeSet.
            this.dialog = new TimePickerDialog(this.Context, this, hour, minute, true);
        }

        private void UpTimeFontSize()
        {
            this.Control.SetTextSize(Android.Util.ComplexUnitType.Sp, (float) this.Element.FontSize);
        }

        protected virtual void UpTimeBackground()
        {
            if ((this.Element == null) || (this.Control == null))
            {
                return;
            }

            this.drawables.Apply(this.Control, this.Element);

            float scale = this.Resources.DisplayMetrics.ScaledDensity;
            // Only horizontal padding is applied, 10 scaled units per side; at ScaledDensity 3
            // that is 30 px left and right and none above or below.
            this.Control.SetPadding((int) (scale * 10), (int) (scale * 0), (int) (scale * 10), (int) (scale * 0));
        }
    }
}
