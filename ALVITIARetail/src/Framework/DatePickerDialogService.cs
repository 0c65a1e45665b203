/*
 * Opens a DatePickerDialog on the main thread and writes a picked date back into the DateControl.
 */
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public sealed class DatePickerDialogService : BaseService, IDatePickerDialogService
    {
        void IDatePickerDialogService.OpenDialog(IWindowContext window_context, DateControl control)
        {
            var dialog = new DatePickerDialog(window_context, control);
            dialog.Done += (s, e) => {
                // Null dates are ignored, so closing the dialog leaves the control's date
                // unchanged.
                if (e.Date is Date d) {
                    control.Date = d;
                }
            };
            Device.BeginInvokeOnMainThread(() => {
                window_context.GetNavigation().OpenDialog(dialog);
            });
        }
    }
}
