using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of one event of the time journal (start, stop, break): what happened in bold, when, and the comment.
    /// </summary>
    public sealed class TimeVirtualRecordEntryCell : ItemLayout<TimeVirtualRecord>
    {
        public TimeVirtualRecordEntryCell(IWindowContext window_context) : base(window_context, false)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = ("#" + row.time_virtual_record_type.ToString().ToLowerInvariant()).Translate(); }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddText(0, 1, (it, o, row) => { o.Text = row.time_virtual_record_time.FormatLocal(); });
            _builder.AddText(1, 0, 1, 2, (it, o, row) => { o.Text = row.time_virtual_record_comment; }, only_if_not_empty: true);
        }
    }
}
