using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a visit: its shop in bold, planned date, check-in and check-out, the visitor and the reason.
    /// </summary>
    public sealed class VisitItemLayout : ItemLayout<VisitModel>
    {
        public VisitItemLayout(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = row.DisplayNameLong; }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddTextWithHeader(1, 0, "#visit_plan_date: ", (it, o, row) => { o.Text = row.visit_plan_date.FormatLocal(); });
            _builder.AddTextWithHeader(1, 1, "#visit_user_name: ", (it, o, row) => { o.Text = row.visit_user_name; });
            _builder.AddTextWithHeader(2, 0, "#visit_checkin_time: ", (it, o, row) => { o.Text = row.visit_checkin_time.FormatLocal(); });
            _builder.AddTextWithHeader(2, 1, "#visit_checkout_time: ", (it, o, row) => { o.Text = row.visit_checkout_time.FormatLocal(); });
            _builder.AddText(3, 0, 1, 2, (it, o, row) => { o.Text = row.visit_reason; }, only_if_not_empty: true);
        }
    }
}
