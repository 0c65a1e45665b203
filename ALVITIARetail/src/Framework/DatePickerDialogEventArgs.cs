/*
 * Carries the date picked in a DatePickerDialog, or null when none was picked.
 */
using System;
namespace ALVITIA.Framework
{
    public class DatePickerDialogEventArgs : EventArgs
    {
        public Date? Date { get; set; }

        public DatePickerDialogEventArgs(Date? date)
        {
            Date = date;
        }
    }
}
