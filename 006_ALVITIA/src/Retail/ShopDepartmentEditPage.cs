using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Edits one shop department: title, phone, size and comment.
	/// </summary>
	[DefaultPagePermissions("shop-appuser")]
	public sealed class ShopDepartmentEditPage : ModelFieldsEditPage<ShopDepartmentModel>
	{
		public ShopDepartmentEditPage(IWindowContext window_context, EditPageMode type, ShopDepartmentModel model)
			: base(window_context, type, "#shop_department", model, nameof(ShopDepartmentModel.shop_department_title), nameof(ShopDepartmentModel.shop_department_phone1), nameof(ShopDepartmentModel.shop_department_size_sqm), nameof(ShopDepartmentModel.shop_department_comment))
		{
		}
	}
}
