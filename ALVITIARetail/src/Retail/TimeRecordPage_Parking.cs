using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Time record of type PARKING.
    /// </summary>
    public sealed class TimeRecordPage_Parking : TimeRecordPage_Form
    {
        public TimeRecordPage_Parking(IWindowContext window_context, EditPageMode mode = EditPageMode.Edit, TimeRecordModel time_record = null)
            : base(window_context, mode, TimeRecordType.PARKING, time_record, "#parking")
        {
        }
    }
}
