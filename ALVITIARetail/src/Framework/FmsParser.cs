/*
 * Builds the on-screen controls of an FMS survey from its stored JSON and keeps them in sync with
 * a survey action record. The constructor deserializes the survey data and either loads the given
 * action or creates a new one. The caller then runs ParseAsync to create controls and LoadAsync to
 * fill them. After that, every value change runs display logic, then validation, then
 * serialization into the page state. SaveAsync collects the control values into the action,
 * attaches location and save time, stores it, and adds a user activity entry to the shop.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using ALVITIA.Standard;
using View = Xamarin.Forms.View;

namespace ALVITIA.Framework
{
	/// <summary>
	/// Analyzes and translates FMS jsons.
	/// </summary>
	public sealed class FmsParser
	{
		/// <summary>
		/// Called after every validation pass with the overall result, so the owner can react to
		/// whether all required fields pass.
		/// </summary>
		public Action<bool> HandleRequiredFieldsChecked;
		
		public IEnumerable<View> Views => this._controls.SelectMany(control => control.Views);
		
		/// <summary>
		/// Snapshot array of every top-level control plus its descendants, as returned by
		/// SelfAndChildren.
		/// </summary>
		public IEnumerable<FmsControl> AllFmsControls => this._controls.SelectMany(control => control.SelfAndChildren).ToArray();
		
		private readonly IWindowContext _window_context;
		private readonly Wrapper _wrapper;
		private readonly FmsSurveyModel _fms_survey;
		private readonly FmsSurveyActionModel _fms_survey_action;
		private readonly FmsJsonData _fms_survey_data;
		private readonly List<FmsControl> _controls = new List<FmsControl>();
		private readonly IReadOnlyDictionary<string, object> _reference_data;
		private readonly SerializableState _serializable_state;
		private readonly ImmutableArray<ValidationSubmitTextButton> _submit_buttons;
		
		/// <summary>
		/// The action is passed by ref because a new action created here is written back to the
		/// caller's variable. An existing action is loaded first. A null shop gives a zero shop id.
		/// </summary>
		public FmsParser(IWindowContext window_context, FmsSurveyModel fms_survey, ref FmsSurveyActionModel fms_survey_action, ShopModel shop, IReadOnlyDictionary<string, object> reference_data, SerializableState serializable_state, ImmutableArray<ValidationSubmitTextButton> submit_buttons)
		{
			this._window_context = window_context;
			this._wrapper = window_context.Wrapper;
			this._fms_survey = fms_survey;
			this._reference_data = reference_data;
			this._serializable_state = serializable_state;
			this._submit_buttons = submit_buttons;
			
			if (fms_survey_action != null)
			{
				fms_survey_action.Load();
				this._fms_survey_action = fms_survey_action;
			}
			else {
				this._fms_survey_action = fms_survey_action = new FmsSurveyActionModel(TableInstance.Create(this._wrapper, fms_survey.server_id))
				{
					guid = Guid.NewGuid().ToStringUpper(),
					fms_survey_id = fms_survey.id,
					user_id = this._wrapper.AuthenticationDetails.CurrentUser.user_ids[() => fms_survey.server_id],
					shop_id = shop?.id ?? RowIdentifier.Zero,
					fms_survey_action_frontend = "APP"
				};
			}
			
			// Only JsonSerializationException is caught here, so _fms_survey_data stays null and
			// the user gets a message box.
			try {
				// Deserialize json
				this._fms_survey_data = fms_survey.GetFmsSurveyData().FromJson<FmsJsonData>(ignore_max_depth: true);
			}
			catch (Newtonsoft.Json.JsonSerializationException e) {
				Log.Error(e);
				
				// Pulls the quoted value out of the serializer message. For example, Error
				// converting value "Foo" yields Foo, which is named in the message shown to the
				// user.
				var m = Regex.Match(e.Message, @"Error converting value ""(.+)""", RegexOptions.IgnoreCase);
				
				if (m.Success) {
					var value = m.Groups[1].Value;
					Dialogs.OpenMessageBox(_window_context, "Der Typ "+value+" kann keinem Benutzeroberflächenelement zugeordnet werden. Bitte aktualisieren Sie diese App.");
				}
				else {
					Dialogs.OpenMessageBox(_window_context, e.Message);
				}
			}
			
			// With no survey data, ParseAsync builds no controls, so the page stays empty.
			if (this._fms_survey_data == null) {
				Log.Fatal("Cannot deserialize FMS json: "+fms_survey.GetFmsSurveyData());
			}
		}
		
		/// <summary>
		/// Rebuilds the top-level control list from the survey data at depth 0. Task.Yield lets
		/// other queued work run between controls.
		/// </summary>
		public async Task ParseAsync()
		{
			if (this._fms_survey_data != null && this._fms_survey_action != null) {
				
				this._controls.Clear();
				
				foreach (var child in this._fms_survey_data.Data)
				{
					await Task.Yield();
					
					var c = child.GetControl(this._window_context, this._fms_survey_action, 0, this._reference_data);
					this._controls.Add(c);
				}
			}
		}
		
		/// <summary>
		/// Must follow ParseAsync. Each control first gets the full control list, then loads the
		/// action's data. Value-changed commands are attached only after loading, followed by a
		/// single Load pass.
		/// </summary>
		public async Task LoadAsync()
		{
			var all_controls = this._controls.SelectMany(control => control.SelfAndChildren).ToArray();
			
			foreach (var control in all_controls) {
				control.AllControls = all_controls;
			}
			
			if (this._fms_survey_action != null) {
				foreach (var control in all_controls) {
					await control.LoadAsync(this._fms_survey_action.ActionData);
				}
			}
			
			foreach (var control in all_controls) {
				control.ValueChangedCommand = new AsyncCommand<ValidationReason>(reason => this.OnValueChangedAsync(reason));
			}
			
			await this.OnValueChangedAsync(ValidationReason.Load);
		}
		
		/// <summary>
		/// Visibility is updated before validation, which skips controls whose IsVisible is false.
		/// </summary>
		public async Task OnValueChangedAsync(ValidationReason reason)
		{
			this._displayLogic();
			await this._performValidationAsync(reason);
			await this._updateSerializableStateAsync();
		}
		
		/// <summary>
		/// Stores each ActionDataJson key under a prefixed state key, plus a comma-joined key list.
		/// For example, keys a and b give fms_survey_action_data_a, fms_survey_action_data_b and
		/// fms_survey_action_data_keys set to "a,b".
		/// </summary>
		private async Task _updateSerializableStateAsync()
		{
			var controls = _controls.SelectMany(control => control.SelfAndChildren);
			var data = new ActionDataJson {
				is_saving      = false,
				is_serializing = true
			};
			
			foreach (var control in controls) {
				await control.SaveAsync(data);
			}
			
			foreach (var (key, value) in data.mValues) {
				_serializable_state.SetValue("fms_survey_action_data_"+key, value);
			}
			
			// Also save keys of the ActionDataJson instance
			_serializable_state.SetValue("fms_survey_action_data_keys", data.mValues.Keys.Join(","));
		}
		
		/// <summary>
		/// Reverses _updateSerializableStateAsync: it reads the key list, fills ActionDataJson from
		/// the prefixed values, loads every control, then reruns the Load pass.
		/// </summary>
		public async Task RestoreSerializedStateAsync(SerializedState state)
		{
			var controls = this._controls.SelectMany(control => control.SelfAndChildren).ToArray();
			var data = new ActionDataJson();
			
			var action_data_keys = state.GetValue("fms_survey_action_data_keys");
			
			foreach (var key in action_data_keys.Value.Split(',')) {
				var json_string = (string)state.GetValue("fms_survey_action_data_"+key);
				data.mValues[key] = json_string;
			}
			
			foreach (var control in controls) {
				await control.LoadAsync(data);
			}
			
			await OnValueChangedAsync(ValidationReason.Load);
		}
		
		/// <summary>
		/// For each control with a form term, finds the first control whose Id equals FormTermRefId
		/// and compares any of its values with FormTermValue.
		/// </summary>
		private void _displayLogic()
		{
			var controls = this._controls.SelectMany(control => control.SelfAndChildren).ToArray();
			
			foreach (var control in controls) {
				var json = control.Data;
				
				if (json.FormTerm != FmsFormTerm.NONE) {
					// If no control has the referenced Id, this control's visibility is left
					// untouched.
					var ref_control = controls.FirstOrDefault(c => c.Data.Id == json.FormTermRefId);
					
					if (ref_control != null) {
						var ref_values = ref_control.Values ?? new string[0];
						
						bool condition;
						switch (control.Data.FormTermOperator)
						{
						// Trimmed, case-insensitive equality. One matching value is enough.
						case "=":
							condition = ref_values.Any(refValue => refValue.ToLowerInvariant().Trim() == json.FormTermValue.ToLowerInvariant().Trim());
							break;
						case "<":
							// Numeric comparison of both sides after ToFloat.
							condition = ref_values.Any(refValue => refValue.Trim().ToFloat() < json.FormTermValue.Trim().ToFloat());
							break;
						case ">":
							condition = ref_values.Any(refValue => refValue.Trim().ToFloat() > json.FormTermValue.Trim().ToFloat());
							break;
						case "!=":
							// True if any value differs. For example, values a and b against term
							// a give true, because b differs.
							condition = ref_values.Any(refValue => refValue.ToLowerInvariant().Trim() != json.FormTermValue.ToLowerInvariant().Trim());
							break;
						case "CONTAINS":
							// The term value is split on ';' into a list that IsAny checks each
							// referenced value against.
							condition = ref_values.Any(refValue => refValue.ToLowerInvariant().Trim().IsAny(json.FormTermValue.ToLowerInvariant().Trim().Split(';')));
							break;
						default:
							// An unknown operator gives false, so ShowBlock hides the control and
							// HideBlock shows it.
							condition = false;
							break;
						}
						
						bool visible;
						if (json.FormTerm == FmsFormTerm.ShowBlock) {
							visible = condition;
						}
						else if (json.FormTerm == FmsFormTerm.HideBlock) {
							visible = !condition;
						}
						else {
							visible = true;
						}
						
						foreach (var view in control.Views) {
							// Visibility is set under a fixed scope name built from the class and
							// method names.
							view.SetIsVisibleScoped(nameof(FmsParser) + "_" + nameof(_displayLogic), visible);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Collects entries for all visible required controls, applies them to the submit buttons,
		/// and reports the overall result.
		/// </summary>
		private async Task _performValidationAsync(ValidationReason reason)
		{
			var result = new ViewValidationResult(this._window_context);
			
			foreach (var control in this._controls) {
				await this._performValidationOfControlAsync(result, control);
			}
			
			Log.Information($"FMS Validation Result: \n \n{result}");
			await result.ApplyToSubmitElementsAsync(this._submit_buttons);
			this.HandleRequiredFieldsChecked?.Invoke(result.Result);
		}
		
		private async Task _performValidationOfControlAsync(ViewValidationResult result, FmsControl control)
		{
			// Returning early also skips the children, so the descendants of an invisible or
			// non-required control are never validated.
			if (!control.IsVisible) {
				return;
			}
			
			if (control.Data.IsRequired == 0) {
				return;
			}
			
			bool valid = control.PerformValidation();
			
			foreach (var view in control.Views) {
				result.AddEntry(new ViewValidationResultEntry(view, ViewValidationResultEntryType.SubmitControl, valid));
			}
			
			foreach (var child in control.Children) {
				await this._performValidationOfControlAsync(result, child);
			}
		}
		
		/// <summary>
		/// Gathers the values of all controls with is_saving set. The model update, location lookup
		/// and save run inside Task.Run.
		/// </summary>
		public async Task<FmsSurveyActionModel> SaveAsync(bool? completed)
		{
			var controls = _controls.SelectMany(control => control.SelfAndChildren);
			var data = new ActionDataJson {
				is_saving = true,
				is_serializing = false
			};
			
			foreach (var control in controls) {
				await control.SaveAsync(data);
			}
			
			await Task.Run(async () => {
				// Only true marks the action completed. False or null leave the stored flag as it
				// was.
				if (completed.HasValue && completed == true) {
					this._fms_survey_action.fms_survey_action_is_completed = 1;
				}
				
				// GPS-Location
				var location = Geo.GetCurrentLocation(this._wrapper);
				
				// Coordinates are stored only for an accurate fix. Otherwise a one-off geotracking
				// request is made and the previous coordinates stay.
				if (location.IsAccurate()) {
					this._fms_survey_action.fms_survey_action_geo_lat = location.Latitude;
					this._fms_survey_action.fms_survey_action_geo_lng = location.Longitude;
				}
				else {
					this._wrapper.Get<GeotrackingService>().RequestSingleGeotracking(new GeotrackingReason {
						TableName = "fms_survey_action",
						ReasonText = "SAVE"
					});
				}
				
				this._fms_survey_action.fms_survey_action_time_save = UnixTimestamp.Now;
				this._fms_survey_action.ActionData = data;
				
				await _fms_survey_action.SaveAsync();
				await _createTimeRecordAsync(_window_context, _fms_survey_action);
			});
			
			return this._fms_survey_action;
		}
		
		/// <summary>
		/// Adds an entry for the saved action to its shop's user activity. Nothing happens if the
		/// row or its shop is missing.
		/// </summary>
		private static async Task _createTimeRecordAsync(IWindowContext window_context, FmsSurveyActionModel row)
		{
			if (row == null) {
				return;
			}
			
			var shop = row.GetShop();
			
			if (shop == null) {
				return;
			}
			
			await shop.AddUserActivityAsync(window_context, (json) => {
				json.fms_survey_actions.Add(
					new TimeRecordModel.JsonShop.FmsSurveyActionEntry {
						fms_survey_action_id = row.id,
						fms_survey_id = row.fms_survey_id,
						fms_survey_name = row.GetFmsSurvey()?.fms_survey_name
					}
				);
			});
		}
	}
}
