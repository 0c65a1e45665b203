using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a competitor in a shop: title in bold, its size and the comment.
    /// </summary>
    public sealed class CompetitorEntryCell : ItemLayout<CompetitorModel>
    {
        public CompetitorEntryCell(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = row.competitor_title; }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddTextWithHeader(1, 0, "#competitor_size_sqm: ", (it, o, row) => { o.Text = row.competitor_size_sqm == 0 ? string.Empty : row.competitor_size_sqm.ToString(); });
            _builder.AddText(2, 0, 1, 2, (it, o, row) => { o.Text = row.competitor_comment; }, only_if_not_empty: true);
        }
    }
}
