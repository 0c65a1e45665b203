/*
 * Opens the Android date dialog for a date control and submits the picked date through CallSubmit.
 */
using Android.Widget;
using System;

namespace ALVITIA.Forms
{
    public partial class DatePickerDialogService
    {
        protected override void OpenDialog(IWindowContext window_context, DateControl control, DateTime value)
        {
            if (window_context == null)
                throw new ArgumentNullException(nameof(window_context));
            if (control == null)
                throw new ArgumentNullException(nameof(control));

            var act = window_context.GetCurrentActivity();

            // The listener goes to the fragment, whose date dialog calls it when the date is set.
            var listener = new ListOnDateSetListener(result =>
            {
                // Only year, month and day come from the dialog; hour through millisecond are
                // copied from the starting value. The result has Unspecified kind because this
                // DateTime constructor takes no DateTimeKind.
                CallSubmit(control, new DateTime(result.Year, result.Month, result.Day, value.Hour, value.Minute, value.Second, value.Millisecond));
            }, null);

            var fragment = new DatePickerFragment
            {
                TheValue = value,
                Listener = listener
            };

            fragment.Show(act.SupportFragmentManager, "foo");
        }
    }
}
