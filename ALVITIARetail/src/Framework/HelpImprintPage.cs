using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The imprint: the legal documents of type imprint.
    /// </summary>
    public sealed class HelpImprintPage : LegalListPage
    {
        public HelpImprintPage(IWindowContext window_context) : base(window_context, LegalType.IMPRINT)
        {
        }
    }
}
