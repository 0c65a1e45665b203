using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a competitor's shelf share: its name in bold and the date it was counted.
    /// </summary>
    public sealed class CompetitorShelfshareEntryCell : ItemLayout<CompetitorShelfshareModel>
    {
        public CompetitorShelfshareEntryCell(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = row.DisplayNameLong; }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddTextWithHeader(1, 0, "#competitor_shelfshare_date: ", (it, o, row) => { o.Text = row.competitor_shelfshare_date.FormatLocal(); });
        }
    }
}
