/*
 * Maps one row of the fms_survey_action table to a model whose columns are read and written
 * through GetPropertyValue and SetPropertyValue under fixed hash keys. The raw JSON column
 * fms_survey_action_data is mirrored by the typed ActionData object. Load parses the column into
 * ActionData, and OnSaving writes ActionData back into the column before the base save runs. Edits
 * should go through ActionData, since whatever the column holds at save time is replaced. The
 * three getters follow the id columns to the related survey, shop and user rows.
 */
using System;
using System.Linq;
using ALVITIA.Code;
using ALVITIA.Code.Printing;
using ALVITIA.Code.Printing.Impl;
using ALVITIA.Localization;
using ALVITIA.Models;
using ALVITIA.Models.Strategies;
using ALVITIA.Modules.Retail;
using ALVITIA.Modules.Retail.Views;
using ALVITIA.Standard.Extensions;
using ALVITIA.Workflow;

using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.Enums;
using ALVITIA.DatabaseSchema;
using Import = ALVITIA.Standard.Attributes.ImportAttribute;

using Newtonsoft.Json;
using ALVITIA.Standard;
using ALVITIA.Standard.JsonConverters;
using static ALVITIA.Standard.Preferences;

namespace ALVITIA.Models {
    /// <summary>
    /// Binds the model to the fms_survey_action table; the generic argument ties it to
    /// FmsSurveyActionTable in the base Model.
    /// </summary>
    [Table("fms_survey_action")]
	public sealed class FmsSurveyActionModel : Model<FmsSurveyActionTable>, IFmsSurveyModel {
		/// <summary>
		/// Has no Column or JsonProperty attribute and is not stored through SetPropertyValue, so
		/// it is not one of the table columns below.
		/// </summary>
		public bool ShowShopInCell { get; set; }
		/// <summary>
		/// Checks the raw column, not ActionData, so it reflects the last loaded or last saved JSON
		/// and ignores unsaved changes to ActionData. The column getter turns null into
		/// string.Empty, so both cases count as no data.
		/// </summary>
		public bool HasActionData => !string.IsNullOrEmpty(fms_survey_action_data);
		/// <summary>
		/// Initialised so it is never null before Load runs; a new model starts with an empty
		/// mValues dictionary.
		/// </summary>
		public ActionDataJson ActionData { get; set; } = new ActionDataJson();


		#region => Model Lifecycle
		public override void Load() {
			// Runs before the parse so the column read on the next line sees whatever the base
			// load has set.
			base.Load();
			// An empty column gives a fresh ActionDataJson rather than calling FromJson. For
			// example, a row whose fms_survey_action_data is "" loads with ActionData.mValues
			// holding zero entries.
			ActionData = !string.IsNullOrEmpty(this.fms_survey_action_data) ? this.fms_survey_action_data.FromJson<ActionDataJson>() : new ActionDataJson();
		}

		public override void OnSaving() {
			// Overwrites the column with the serialized ActionData, so a value assigned straight
			// to fms_survey_action_data after Load is lost at save time.
			this.fms_survey_action_data = this.ActionData.ToJson();
			// Called after the column is refreshed so the base save sees the current ActionData
			// JSON.
			base.OnSaving();
		}
		#endregion

		#region => Constructor
		/// <summary>
		/// Passes the caller's creation parameters straight to the base model.
		/// </summary>
		public FmsSurveyActionModel(ModelParameters parameters) : base(parameters) { }
		/// <summary>
		/// The parameterless constructor always builds the model in LoadFromCache mode.
		/// </summary>
		private FmsSurveyActionModel() : base(new ModelParameters(){ Mode = ModelCreationMode.LoadFromCache }) { }
		#endregion

		/// <summary>
		/// Json.NET uses this private constructor, filling server_id and id from the JSON. The
		/// model is then built in DeserializeFromRemoteOrCache mode with those identifiers.
		/// </summary>
		[JsonConstructor]
		private FmsSurveyActionModel(
				[JsonProperty]
				ServerIdentifier server_id,
				[JsonProperty]
				RowIdentifier id) : base(new ModelParameters() { Mode = ModelCreationMode.DeserializeFromRemoteOrCache, server_id = server_id, id = id }) { }

		/// <summary>
		/// Looks up related FmsSurveyModel rows by the fms_survey_id column and keeps only the
		/// first. The result is null when GetRelated returns null or finds no rows.
		/// </summary>
		public FmsSurveyModel GetFmsSurvey() => this.GetRelated<FmsSurveyModel>(this.fms_survey_id)?.FirstOrDefault();
		/// <summary>
		/// Same pattern keyed on shop_id; null when no ShopModel matches.
		/// </summary>
		public ShopModel GetShop() => this.GetRelated<ShopModel>(this.shop_id)?.FirstOrDefault();
		/// <summary>
		/// Same pattern keyed on user_id; null when no UserModel matches.
		/// </summary>
		public UserModel GetUser() => this.GetRelated<UserModel>(this.user_id)?.FirstOrDefault();



		#region => Columns
		/// <summary>
		/// fms_survey_action_check_comment
		/// </summary>
		[Column(nameof(fms_survey_action_check_comment))]
		[JsonProperty(nameof(fms_survey_action_check_comment))]
		public System.String fms_survey_action_check_comment { get { return GetPropertyValue<System.String>((PropertyNameHash)7734090768978948461L) ?? string.Empty; } set { SetPropertyValue<System.String>((PropertyNameHash)7734090768978948461L, value); } }

		/// <summary>
		/// fms_survey_action_check_datetime
		/// </summary>
		[Column(nameof(fms_survey_action_check_datetime))]
		[JsonProperty(nameof(fms_survey_action_check_datetime))]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp fms_survey_action_check_datetime { get { return GetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-3157236581727723007L))); } set { SetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-3157236581727723007L)), value); } }

		/// <summary>
		/// fms_survey_action_check_user_name
		/// </summary>
		[Column(nameof(fms_survey_action_check_user_name))]
		[JsonProperty(nameof(fms_survey_action_check_user_name))]
		public System.String fms_survey_action_check_user_name { get { return GetPropertyValue<System.String>((PropertyNameHash)549997978839414596L) ?? string.Empty; } set { SetPropertyValue<System.String>((PropertyNameHash)549997978839414596L, value); } }

		/// <summary>
		/// fms_survey_action_ctime_cw
		/// </summary>
		[Column(nameof(fms_survey_action_ctime_cw))]
		[JsonProperty(nameof(fms_survey_action_ctime_cw))]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public System.UInt32 fms_survey_action_ctime_cw { get { return GetPropertyValue<System.UInt32>((PropertyNameHash)5277421480983235046L); } set { SetPropertyValue<System.UInt32>((PropertyNameHash)5277421480983235046L, value); } }

		/// <summary>
		/// fms_survey_action_data
		/// </summary>
		[Column(nameof(fms_survey_action_data))]
		[JsonProperty(nameof(fms_survey_action_data))]
		public System.String fms_survey_action_data { get { return GetPropertyValue<System.String>(unchecked((PropertyNameHash)(-4698163564982789983L))) ?? string.Empty; } set { SetPropertyValue<System.String>(unchecked((PropertyNameHash)(-4698163564982789983L)), value); } }

		/// <summary>
		/// fms_survey_action_frontend
		/// </summary>
		[Column(nameof(fms_survey_action_frontend))]
		[JsonProperty(nameof(fms_survey_action_frontend))]
		public System.String fms_survey_action_frontend { get { return GetPropertyValue<System.String>(unchecked((PropertyNameHash)(-1455693263403289418L))) ?? string.Empty; } set { SetPropertyValue<System.String>(unchecked((PropertyNameHash)(-1455693263403289418L)), value); } }

		/// <summary>
		/// fms_survey_action_geo_lat
		/// </summary>
		[Column(nameof(fms_survey_action_geo_lat))]
		[JsonProperty(nameof(fms_survey_action_geo_lat))]
		[JsonConverter(typeof(DoubleConverter))]
		public System.Double fms_survey_action_geo_lat { get { return GetPropertyValue<System.Double>(unchecked((PropertyNameHash)(-3630275974302679606L))); } set { SetPropertyValue<System.Double>(unchecked((PropertyNameHash)(-3630275974302679606L)), value); } }

		/// <summary>
		/// fms_survey_action_geo_lng
		/// </summary>
		[Column(nameof(fms_survey_action_geo_lng))]
		[JsonProperty(nameof(fms_survey_action_geo_lng))]
		[JsonConverter(typeof(DoubleConverter))]
		public System.Double fms_survey_action_geo_lng { get { return GetPropertyValue<System.Double>((PropertyNameHash)751607506749015159L); } set { SetPropertyValue<System.Double>((PropertyNameHash)751607506749015159L, value); } }

		/// <summary>
		/// fms_survey_action_is_completed
		/// </summary>
		[Column(nameof(fms_survey_action_is_completed))]
		[JsonProperty(nameof(fms_survey_action_is_completed))]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public System.UInt32 fms_survey_action_is_completed { get { return GetPropertyValue<System.UInt32>(unchecked((PropertyNameHash)(-8558827218946941956L))); } set { SetPropertyValue<System.UInt32>(unchecked((PropertyNameHash)(-8558827218946941956L)), value); } }

		/// <summary>
		/// fms_survey_action_time_save
		/// </summary>
		[Column(nameof(fms_survey_action_time_save))]
		[JsonProperty(nameof(fms_survey_action_time_save))]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp fms_survey_action_time_save { get { return GetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-6449501803234921697L))); } set { SetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-6449501803234921697L)), value); } }

		/// <summary>
		/// fms_survey_id
		/// </summary>
		[Column(nameof(fms_survey_id))]
		[JsonProperty(nameof(fms_survey_id))]
		[Indexed]
		public RowIdentifier fms_survey_id { get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-1546461891524114632L))); } set { SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-1546461891524114632L)), value); } }

		/// <summary>
		/// shop_id
		/// </summary>
		[Column(nameof(shop_id))]
		[JsonProperty(nameof(shop_id))]
		[Indexed]
		public RowIdentifier shop_id { get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-4296231602623516905L))); } set { SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-4296231602623516905L)), value); } }

		/// <summary>
		/// user_id
		/// </summary>
		[Column(nameof(user_id))]
		[JsonProperty(nameof(user_id))]
		public RowIdentifier user_id { get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)4697893641688686072L); } set { SetPropertyValue<RowIdentifier>((PropertyNameHash)4697893641688686072L, value); } }

		#endregion Columns
	}
}
