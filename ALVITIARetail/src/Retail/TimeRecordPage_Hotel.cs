using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Time record of type HOTEL.
    /// </summary>
    public sealed class TimeRecordPage_Hotel : TimeRecordPage_Form
    {
        public TimeRecordPage_Hotel(IWindowContext window_context, EditPageMode mode = EditPageMode.Edit, TimeRecordModel time_record = null)
            : base(window_context, mode, TimeRecordType.HOTEL, time_record, "#hotel")
        {
        }
    }
}
