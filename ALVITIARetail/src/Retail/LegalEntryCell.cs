using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a legal text (terms, privacy notice): its type in bold and the version.
    /// </summary>
    public sealed class LegalEntryCell : ItemLayout<LegalModel>
    {
        public LegalEntryCell(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = row.legal_type; }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddTextWithHeader(1, 0, "#version: ", (it, o, row) => { o.Text = row.legal_version_name; });
        }
    }
}
