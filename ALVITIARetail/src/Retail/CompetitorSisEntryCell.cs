using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a competitor's shop-in-shop: its name in bold, the current campaign and the comment.
    /// </summary>
    public sealed class CompetitorSisEntryCell : ItemLayout<CompetitorSisModel>
    {
        public CompetitorSisEntryCell(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = row.DisplayNameLong; }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddTextWithHeader(1, 0, "#competitor_sis_current_campaign: ", (it, o, row) => { o.Text = row.competitor_sis_current_campaign; });
            _builder.AddText(2, 0, 1, 2, (it, o, row) => { o.Text = row.competitor_sis_comment; }, only_if_not_empty: true);
        }
    }
}
