using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of an inquiry: the requested action in bold, created and finished dates, to whom it is assigned and the comment.
    /// </summary>
    public sealed class InquiryEntryCell : ItemLayout<InquiryModel>
    {
        public InquiryEntryCell(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = row.inquiry_action; }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddTextWithHeader(1, 0, "#inquiry_date_created: ", (it, o, row) => { o.Text = row.inquiry_date_created.FormatLocal(); });
            _builder.AddTextWithHeader(1, 1, "#inquiry_date_finished: ", (it, o, row) => { o.Text = row.inquiry_date_finished.FormatLocal(); });
            _builder.AddTextWithHeader(2, 0, "#inquiry_assigned_to: ", (it, o, row) => { o.Text = row.inquiry_assigned_to; });
            _builder.AddText(3, 0, 1, 2, (it, o, row) => { o.Text = row.inquiry_comment; }, only_if_not_empty: true);
        }
    }
}
