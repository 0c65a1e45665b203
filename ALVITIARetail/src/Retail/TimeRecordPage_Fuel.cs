using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Time record of type FUEL.
    /// </summary>
    public sealed class TimeRecordPage_Fuel : TimeRecordPage_Form
    {
        public TimeRecordPage_Fuel(IWindowContext window_context, EditPageMode mode = EditPageMode.Edit, TimeRecordModel time_record = null)
            : base(window_context, mode, TimeRecordType.FUEL, time_record, "#fuel")
        {
        }
    }
}
