using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Edits one competitor of a shop: title, size and comment. Opened from a survey form it is a
	/// dialog.
	/// </summary>
	[DefaultPagePermissions("competitor-appuser")]
	public sealed class CompetitorEditPage : ModelFieldsEditPage<CompetitorModel>
	{
		public CompetitorEditPage(IWindowContext window_context, EditPageMode type, CompetitorModel competitor_model, bool exclude_default_home_brewery = false, bool is_from_survey_form = false, bool is_stack_item = false)
			: base(window_context, type, "#competitor", competitor_model, nameof(CompetitorModel.competitor_title), nameof(CompetitorModel.competitor_size_sqm), nameof(CompetitorModel.competitor_comment))
		{
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _row?.GetShop());
		}
	}
}
