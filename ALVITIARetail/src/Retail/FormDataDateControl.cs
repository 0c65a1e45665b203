/*
 * Date picker bound to one row field stored as an international date string. Each selection writes
 * the date back and awaits rule reapplication through the view collection. RenderInListCellAsync
 * gives list cells the form title and the date in local format.
 */
using System.Threading.Tasks;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	public class FormDataDateControl : DateControl, IPermissionsDisable
	{
		readonly IFormEntity row;
		readonly IFormData form_data;
		readonly IField field;

		public FormDataDateControl(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, Expressions.IFormRuleViewCollection view_collection)
		: base(window_context)
		{
			this.row = row;
			this.form_data = form_data;
			this.field = field;

			StyleId = field.field_name;

			// Reads the stored string once at construction; later changes to the row are not
			// picked up here.
			this.Date = Date.ParseInternational(row.GetString(field));
			DateSelected += async (s, e) =>
			{
				row.SetString(field, this.Date.FormatInternational());
				await view_collection.TriggerApplyRulesAsync();
			};
		}

		public static async Task<(string leftText, string rightText)> RenderInListCellAsync(IFormEntity row, IFormData form_data, IField field, IFormRuleExecutor executor)
		{
			string headerText = form_data.form_data_title;

			// Parses the same international string the control writes, then formats it locally for
			// display.
			var date = Date.ParseInternational(row.GetString(field));
			string detailText = date.FormatLocal();
			return (headerText, detailText);
		}
	}
}
