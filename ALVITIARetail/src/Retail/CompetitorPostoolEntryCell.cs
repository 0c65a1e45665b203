using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a competitor's postool: its name in bold, delivery and pick-up times, location score and comment.
    /// </summary>
    public sealed class CompetitorPostoolEntryCell : ItemLayout<CompetitorPostoolModel>
    {
        public CompetitorPostoolEntryCell(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = row.DisplayNameLong; }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddTextWithHeader(1, 0, "#competitor_postool_time_delivery: ", (it, o, row) => { o.Text = row.competitor_postool_time_delivery.FormatLocal(); });
            _builder.AddTextWithHeader(1, 1, "#competitor_postool_time_pickup: ", (it, o, row) => { o.Text = row.competitor_postool_time_pickup.FormatLocal(); });
            _builder.AddTextWithHeader(2, 0, "#competitor_postool_location_score: ", (it, o, row) => { o.Text = row.competitor_postool_location_score; });
            _builder.AddText(3, 0, 1, 2, (it, o, row) => { o.Text = row.competitor_postool_comment; }, only_if_not_empty: true);
        }
    }
}
