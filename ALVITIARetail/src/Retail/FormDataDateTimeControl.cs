/*
 * Date-time picker bound to one row field stored as a Unix timestamp. Each selection writes the
 * picked timestamp back to the row and awaits rule reapplication. RenderInListCellAsync returns
 * the form title and the timestamp in local format.
 */
using System.Threading.Tasks;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{

	public class FormDataDateTimeControl : DateTimeControl, IPermissionsDisable
	{
		readonly IFormEntity row;
		readonly IFormData form_data;
		readonly IField field;

		public FormDataDateTimeControl(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, Expressions.IFormRuleViewCollection view_collection) : base(window_context)
		{
			this.row = row;
			this.form_data = form_data;
			this.field = field;

			StyleId = field.field_name;

			this.UnixTimestamp = row.GetTimestamp(field);
			// The command writes this.UnixTimestamp, not a value from the event arguments, before
			// the rules run again.
			this.UnixTimestampSelectedCommand = new Command<UnixTimestampChangedEventArgs>(async e =>
			{
				row.SetTimestamp(field, this.UnixTimestamp);
				await view_collection.TriggerApplyRulesAsync();
			});
		}

		public static async Task<(string leftText, string rightText)> RenderInListCellAsync(IFormEntity row, IFormData form_data, IField field, IFormRuleExecutor executor)
		{
			string headerText = form_data.form_data_title;

			// Reads the raw stored timestamp and formats it locally for the list cell.
			var timestamp = row.GetTimestamp(field);
			string detailText = timestamp.FormatLocal();
			return (headerText, detailText);
		}
	}
}
