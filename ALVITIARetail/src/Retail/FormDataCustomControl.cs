/*
 * Shows content produced by an expression stored in the field's field_source. The constructor
 * parses the expression once, leaving _rule null when field_source is empty. LoadAsync and
 * AfterAppliedRulesAsync both rerun it on the main thread through the rule view collection,
 * exposing this view to the script as the variable "contentview". Any exception thrown while
 * running it replaces the content with the exception text.
 */
using System;
using System.Threading.Tasks;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	public class FormDataCustomControl : ContentView, IPermissionsDisable, IFormDataControl
	{
		readonly IWindowContext _window_context;
		readonly Wrapper _wrapper;
		readonly IFormEntity _row;
		readonly IFormData _form_data;
		readonly IField _field;
		readonly IExpression _rule;
		readonly IFormRuleViewCollection _view_collection;

		public FormDataCustomControl(IWindowContext window_context, IFormEntity row, IFormData form_data, IField field, IFormRuleViewCollection view_collection)
		{
			_window_context = window_context;
			_wrapper = window_context.Wrapper;

			_row = row;
			_form_data = form_data;
			_field = field;
			// The ExpressionSource records table, column and field id so parse results are tied
			// back to this field.
			_rule = ExpressionParser.IsNotEmpty(_field.field_source, out var expression) ? _form_data.ParseCode(expression, new ExpressionSource { WindowContext = _window_context, CodeTableName = _field.Table?.TableName, CodeColumnName = "field_source", CodeEntityId = _field.field_id, ClassName = GetType().Name }) : null;
			_view_collection = view_collection;

			StyleId = field.field_name;
		}

		async Task IFormDataControl.AfterAppliedRulesAsync()
		{
			await _updateControlsAsync();
		}

		/// <summary>
		/// Nothing here changes this value, so GetDataCellWidth always reports 100.
		/// </summary>
		int _cell_width = 100;

		async Task _updateControlsAsync()
		{
			await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () =>
			{
				try
				{
					await _view_collection.ExecuteRuleAsync(_rule, string.Empty,
					new ExpressionSource
					{
						WindowContext = _window_context,
						CodeTableName = _field.Table?.TableName,
						CodeColumnName = "field_source",
						CodeEntityId = _field.field_id,
						ClassName = GetType().Name,
						FormElementName = "FormDataRuleResultControl",
						FormEventName = nameof(_updateControlsAsync)
					},
					context =>
					{
						// The variable is registered with AccessibleAnywhere scope, so the script
						// can reach this view from any scope.
						context.SetVariable("contentview", this, VariableScope.AccessibleAnywhere);
					});
				}
				catch (Exception ex)
				{
					// Errors are shown in place of the content as wrapped text.
					this.Content = new TextControl(_window_context) { Text = ex.ToString(), LineBreakMode = LineBreakMode.WordWrap };
				}
			});
		}

		int? IFormDataControl.GetDataCellWidth() => _cell_width;

		/// <summary>
		/// No setup is done here; all the work happens in LoadAsync.
		/// </summary>
		Task IFormDataControl.InitializeAsync()
		{
			return Task.CompletedTask;
		}

		async Task IFormDataControl.LoadAsync()
		{
			// Yields first so the caller resumes before the expression runs.
			await Task.Yield();

			await _updateControlsAsync();
		}
	}
}
