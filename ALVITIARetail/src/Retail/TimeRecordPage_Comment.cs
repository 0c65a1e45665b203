using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Time record of type COMMENT.
    /// </summary>
    public sealed class TimeRecordPage_Comment : TimeRecordPage_Form
    {
        public TimeRecordPage_Comment(IWindowContext window_context, EditPageMode mode = EditPageMode.Edit, TimeRecordModel time_record = null)
            : base(window_context, mode, TimeRecordType.COMMENT, time_record, "#comment")
        {
        }
    }
}
