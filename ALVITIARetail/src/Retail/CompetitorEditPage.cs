using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Edits one competitor of a shop: title, size (m²) and comment.
	/// </summary>
	[DefaultPagePermissions("competitor-appuser")]
	public sealed class CompetitorEditPage : RowEditPage<CompetitorModel>
	{
		public CompetitorEditPage(IWindowContext window_context, EditPageMode type, CompetitorModel competitor_model, bool exclude_default_home_brewery = false, bool is_from_survey_form = false, bool is_stack_item = false)
			: base(window_context, type, competitor_model, "#competitor")
		{
			AddField("#competitor_title", r => r.competitor_title, (r, v) => r.competitor_title = v);
			AddField("#competitor_size_sqm", r => r.competitor_size_sqm.ToString(), (r, v) => r.competitor_size_sqm = uint.TryParse(v, out var size) ? size : 0);
			AddField("#competitor_comment", r => r.competitor_comment, (r, v) => r.competitor_comment = v);
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _row?.GetShop());
		}
	}
}
