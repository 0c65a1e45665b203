using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Time record of type OTHER.
    /// </summary>
    public sealed class TimeRecordPage_Other : TimeRecordPage_Form
    {
        public TimeRecordPage_Other(IWindowContext window_context, EditPageMode mode = EditPageMode.Edit, TimeRecordModel time_record = null)
            : base(window_context, mode, TimeRecordType.OTHER, time_record, "#other")
        {
        }
    }
}
