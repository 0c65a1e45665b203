/*
 * Event data carrying the option text chosen in a test select dialog, or null.
 */
using System;

namespace ALVITIA.Framework
{
    public class DK_TestSelectDialogEventArgs : EventArgs
    {
        public string SelectedString { get; set; }

        public DK_TestSelectDialogEventArgs(string selectedString)
        {
            this.SelectedString = selectedString;
        }
    }
}
