/*
 * Binds a single-line text editor to one field of a form row. It starts from the row's stored
 * string and writes every text change back to the row. On completion it writes once more and asks
 * the view collection to re-apply the form rules.
 */
using System;
using ALVITIA;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Expressions;
using ALVITIA.AppFramework;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework.Rules.Functions;


namespace ALVITIA.Retail
{
	public class FormDataTextControl : TextEditControl, IPermissionsDisable
	{
		private readonly IFormEntity row;
		private readonly IFormData form_data;
		private readonly IField field;

		public FormDataTextControl(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, IFormRuleViewCollection view_collection) : base(window_context)
		{
			// set dependency injection
			this.row = row;
			this.form_data = form_data;
			this.field = field;
			StyleId = field.field_name;
			Text = row.GetString(field);
			TextChangedCommand = new Xamarin.Forms.Command<Xamarin.Forms.TextChangedEventArgs>(e =>
			{
				row.SetString(field, Text);
			});
			CompletedCommand = new Xamarin.Forms.Command(async () =>
			{
				row.SetString(field, Text);
				// Rules are re-applied only on completion, not on each text change.
				await view_collection.TriggerApplyRulesAsync();
			});
		}
	}
}
