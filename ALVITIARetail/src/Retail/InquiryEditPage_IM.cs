using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Edits one inquiry of a shop: its type, desired date, required material and comment.
	/// </summary>
	[DefaultPagePermissions("inquiry-appuser")]
	public sealed class InquiryEditPage_IM : RowEditPage<InquiryModel>
	{
		public InquiryEditPage_IM(IWindowContext window_context, EditPageMode mode, InquiryModel inquiry)
			: base(window_context, mode, inquiry, "#inquiry")
		{
			AddField("#inquiry_type", r => r.inquiry_type, (r, v) => r.inquiry_type = v);
			AddField("#inquiry_desired_date", r => r.inquiry_desired_date, (r, v) => r.inquiry_desired_date = v);
			AddField("#inquiry_material_required", r => r.inquiry_material_required, (r, v) => r.inquiry_material_required = v);
			AddField("#inquiry_comment", r => r.inquiry_comment, (r, v) => r.inquiry_comment = v);
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _row?.GetShop());
		}
	}
}
