using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Edits one material of a shop: amount and port.
	/// </summary>
	[DefaultPagePermissions("material-appuser")]
	public sealed class MaterialEditPage : ModelFieldsEditPage<MaterialModel>
	{
		public MaterialEditPage(IWindowContext window_context, EditPageMode mode, MaterialModel material, bool can_pickup = true, bool can_deliver = true)
			: base(window_context, mode, "#material", material, nameof(MaterialModel.material_amount), nameof(MaterialModel.material_postool_port))
		{
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _row?.GetShop());
		}
	}
}
