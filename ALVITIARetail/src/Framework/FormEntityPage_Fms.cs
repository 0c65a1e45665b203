/*
 * Page that hosts an FMS survey action control for one field of a parent form entity, inside a
 * scroll view. Whenever the control saves its action model, the saved action's id is written into
 * that field and the view collection's rules are reapplied.
 */
using System.Collections.Generic;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;

using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	/// <summary>
	/// FmsSurveyAction page for usage with elements, like Pricetags, Oostock.
	/// </summary>
	public sealed class FormEntityPage_Fms: PageControl
	{
		private readonly FmsSurveyActionControl _survey_action_control;
		
		// Parent element
		private readonly IFormEntity _row;
		private readonly IField      _field;
		private readonly ShopModel   _shop;
		private readonly IFormRuleViewCollection _view_collection;
		private readonly IReadOnlyDictionary<string, object> _reference_data;
		
		#region constructor
		/// <summary>
		/// The page title is the survey name.
		/// </summary>
		public FormEntityPage_Fms(IWindowContext window_context, ShopModel shop, IFormEntity row, IField field, FmsSurveyModel fms_survey, FmsSurveyActionModel fms_survey_action_for_load, IFormRuleViewCollection view_collection, IReadOnlyDictionary<string, object> reference_data) : base(window_context, fms_survey.fms_survey_name)
		{
			this._shop = shop;
			this._row = row;
			this._field = field;
			
			this._survey_action_control = new FmsSurveyActionControl(
				window_context,
				fms_survey,
				fms_survey_action_for_load,
				shop,
				reference_data
			);
			
			this._view_collection = view_collection;
			this._reference_data = reference_data;
			
			// Links the parent row to the saved action. For example, id 42 is stored as the string
			// "42", then the rules are re-evaluated so that dependent fields see the new value.
			_survey_action_control.AfterModelSaved += async (fms_survey_action_saved) => {
				row.SetString(field, fms_survey_action_saved.id.ToString());
				await _view_collection.TriggerApplyRulesAsync();
			};
			
			BackgroundColor = AppStyle.FmsBackgroundColor;

			Content = new ScrollView {
				Content = _survey_action_control
			};
		}
		#endregion

		#region ShouldSaveInHistory
		/// <summary>
		/// False keeps this page out of the page history.
		/// </summary>
		public override bool ShouldSaveInHistory()
		{
			return false;
		}
		#endregion
	}
}
