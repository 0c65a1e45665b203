using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Time record of type DRIVE.
    /// </summary>
    public sealed class TimeRecordPage_Drive : TimeRecordPage_Form
    {
        public TimeRecordPage_Drive(IWindowContext window_context, EditPageMode mode = EditPageMode.Edit, TimeRecordModel time_record = null)
            : base(window_context, mode, TimeRecordType.DRIVE, time_record, "#trip")
        {
        }
    }
}
