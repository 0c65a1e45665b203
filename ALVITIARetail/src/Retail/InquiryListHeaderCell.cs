/*
 * Shows a list header's title text, one for open requests and another for closed ones, based on
 * the header item it is bound to.
 */
using ALVITIA.Forms;
using ALVITIA.Framework;

namespace ALVITIA.Retail
{
    public class InquiryListHeaderCell : SimpleHeaderLayout
    {
        public InquiryListHeaderCell(IWindowContext window_context) : base(window_context)
        {
        }

        protected override void _handleBindingContextChanged(object binding_context)
        {
            // Any other binding context, or a payload of another type, leaves the title unchanged.
            if (binding_context is HeaderItem<InquiryListHeader> header_item &&
                header_item.Payload is InquiryListHeader header_type)
            {
                _title.Text = header_type == InquiryListHeader.Offen ? "Offene Anträge" : "Abgeschlossene Anträge";
            }
        }
    }
}
