/*
 * Binds a multiline text editor to one field of a form row. It starts from the row's stored string
 * and writes each change back to the row. On completion it writes again and triggers the form
 * rules. The editor gets a fixed requested height.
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
	public class FormDataTextMultilineControl : TextEditMultilineControl, IPermissionsDisable
	{
		private readonly IFormEntity row;
		private readonly IFormData form_data;
		private readonly IField field;

		public FormDataTextMultilineControl(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, IFormRuleViewCollection view_collection) : base(window_context)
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
				// Completion is the only point where rules run, so typing alone updates the row
				// without re-applying rules.
				await view_collection.TriggerApplyRulesAsync();
			});
			// A fixed requested height of 100 keeps the editor from sizing to its text.
			HeightRequest = 100;
		}
	}
}
