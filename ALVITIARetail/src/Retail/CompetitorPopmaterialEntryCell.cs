using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a competitor's POP material: title in bold, delivery and pick-up times and the comment.
    /// </summary>
    public sealed class CompetitorPopmaterialEntryCell : ItemLayout<CompetitorPopmaterialModel>
    {
        public CompetitorPopmaterialEntryCell(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = row.competitor_popmaterial_title; }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddTextWithHeader(1, 0, "#competitor_popmaterial_time_delivery: ", (it, o, row) => { o.Text = row.competitor_popmaterial_time_delivery.FormatLocal(); });
            _builder.AddTextWithHeader(1, 1, "#competitor_popmaterial_time_pickup: ", (it, o, row) => { o.Text = row.competitor_popmaterial_time_pickup.FormatLocal(); });
            _builder.AddText(2, 0, 1, 2, (it, o, row) => { o.Text = row.competitor_popmaterial_comment; }, only_if_not_empty: true);
        }
    }
}
