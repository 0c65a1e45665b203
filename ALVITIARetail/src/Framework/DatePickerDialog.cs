/*
 * Wraps a date picker for a DateControl in a centered dialog and reports the outcome through the
 * Done event.
 */
using System;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public sealed class DatePickerDialog : DialogControl, IPermissionsDisable
    {
        public EventHandler<DatePickerDialogEventArgs> Done;

        public DatePickerDialog(IWindowContext window_context, DateControl control)
                : base(window_context, "#stop work")
        {
            try {
                DialogPlacement = DialogPlacement.Center;
                Padding = 20;
                Content = new DatePickerControl(window_context, control) {
                    Cancel = new Command(() => {
                        CloseDialog();
                    }),
                    Done = new Command<Date>((d) => {
                        // A chosen date is reported and then the dialog is closed, while Cancel
                        // only closes it.
                        Done?.Invoke(this, new DatePickerDialogEventArgs(d));
                        CloseDialog();
                    }),
                };
                // A null date is raised whenever the dialog disappears, so handlers must treat
                // null as no selection.
                Disappeared.Add(0, () => {
                    Done?.Invoke(this, new DatePickerDialogEventArgs(default(Date?)));
                });
            } catch (Exception e) {
                // Construction errors are logged and shown in a message box instead of being
                // thrown.
                Log.Error(e);
                Dialogs.OpenMessageBox(_window_context, e);
            }
        }
    }
}
