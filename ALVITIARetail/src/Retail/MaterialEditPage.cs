using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Edits one material of a shop: amount and port.
	/// </summary>
	[DefaultPagePermissions("material-appuser")]
	public sealed class MaterialEditPage : RowEditPage<MaterialModel>
	{
		public MaterialEditPage(IWindowContext window_context, EditPageMode mode, MaterialModel material, bool can_pickup = true, bool can_deliver = true)
			: base(window_context, mode, material, "#material")
		{
			AddField("#material_amount", r => r.material_amount.ToString(), (r, v) => r.material_amount = uint.TryParse(v, out var amount) ? amount : 0);
			AddField("#material_postool_port", r => r.material_postool_port, (r, v) => r.material_postool_port = v);
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _row?.GetShop());
		}
	}
}
