using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a time record: its type in bold, start and stop with their towns, and the comment.
    /// </summary>
    public sealed class TimeRecordEntryCell : ItemLayout<TimeRecordModel>
    {
        public TimeRecordEntryCell(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = row.time_record_type; }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddTextWithHeader(1, 0, "#time_record_time_start: ", (it, o, row) => { o.Text = row.time_record_time_start.FormatLocal(); });
            _builder.AddText(1, 1, (it, o, row) => { o.Text = (row.time_record_addr_start_zip + " " + row.time_record_addr_start_city).Trim(); }, only_if_not_empty: true);
            _builder.AddTextWithHeader(2, 0, "#time_record_time_stop: ", (it, o, row) => { o.Text = row.time_record_time_stop.FormatLocal(); });
            _builder.AddText(2, 1, (it, o, row) => { o.Text = (row.time_record_addr_stop_zip + " " + row.time_record_addr_stop_city).Trim(); }, only_if_not_empty: true);
            _builder.AddText(3, 0, 1, 2, (it, o, row) => { o.Text = row.time_record_comment; }, only_if_not_empty: true);
        }
    }
}
