/*
 * Opens Android's time picker dialog for a time control and submits the chosen time through
 * CallSubmit.
 */
using Android.Content;
using Android.Widget;
using System;
using TimePickerDialog = Android.App.TimePickerDialog;

namespace ALVITIA.Forms
{
    public partial class TimePickerDialogService
    {
        protected override void OpenDialog(IWindowContext window_context, TimeControl control, DateTime value)
        {
            if (window_context == null)
                throw new ArgumentNullException(nameof(window_context));
            if (control == null)
                throw new ArgumentNullException(nameof(control));

            var listener = new MyTimeSetListener(result => { CallSubmit(control, result); }, null);
            // The dialog is created on the current activity, whose window it is shown in.
            var context = window_context.GetCurrentActivity();
            // The dialog starts at the value's hour and minute, and the final true selects the
            // 24-hour view. Seconds and milliseconds are not offered.
            var dialog = new TimePickerDialog(context, listener, value.Hour, value.Minute, true);
            dialog.Show();
        }
    }
}
