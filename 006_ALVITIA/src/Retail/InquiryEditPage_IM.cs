using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Edits one inquiry of a shop: its type, desired date, required material and comment.
	/// </summary>
	[DefaultPagePermissions("inquiry-appuser")]
	public sealed class InquiryEditPage_IM : ModelFieldsEditPage<InquiryModel>
	{
		public InquiryEditPage_IM(IWindowContext window_context, EditPageMode mode, InquiryModel inquiry)
			: base(window_context, mode, "#inquiry", inquiry, nameof(InquiryModel.inquiry_type), nameof(InquiryModel.inquiry_desired_date), nameof(InquiryModel.inquiry_material_required), nameof(InquiryModel.inquiry_comment))
		{
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _row?.GetShop());
		}
	}
}
