/*
 * Maps rows of the action table to typed properties and links each row to related records through
 * its id columns. ActionModel keeps every column value in the base Model's property store, reading
 * and writing it under a fixed PropertyNameHash key. ActionTable registers the same column names
 * with their types and marks four of them as indexed. Relation getters such as GetUser pass a
 * stored RowIdentifier to GetRelated and return the first match. Load upper-cases action_type
 * after the base class has filled in the values, and the search label joins five text fields.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using Newtonsoft.Json;
using ALVITIA.Standard.JsonConverters;

namespace ALVITIA.Models
{
	/// <summary>
	/// The table name here matches the name ActionTable passes to its base constructor, so the two
	/// must change together.
	/// </summary>
	[Table("action")]
	public sealed class ActionModel : Model<ActionTable>
    {
        /// <summary>
        /// A plain field rather than a stored property, so it has no column mapping; JsonIgnore
        /// keeps Newtonsoft.Json from writing or reading it.
        /// </summary>
        [JsonIgnore]
        public Action _OnClick;

		/// <summary>
		/// Used by code that builds the model with explicit creation parameters; all setup is left
		/// to the base Model.
		/// </summary>
		public ActionModel(ModelParameters parameters)
			: base(parameters)
		{
		}

		/// <summary>
		/// This private parameterless constructor builds the model in Default creation mode with no
		/// server or row id.
		/// </summary>
		private ActionModel()
			: base(new ModelParameters { Mode = ModelCreationMode.Default })
		{
		}

		/// <summary>
		/// Newtonsoft.Json calls this when deserializing, matching server_id and id from the JSON
		/// by parameter name and creating the model in Peeked mode with those identifiers; the
		/// other JSON properties are then assigned through their setters.
		/// </summary>
		[JsonConstructor]
		private ActionModel(
			[JsonProperty] ServerIdentifier server_id,
			[JsonProperty] RowIdentifier id
		) : base(new ModelParameters { Mode = ModelCreationMode.Peeked, server_id = server_id, id = id })
		{
		}

        /// <summary>
        /// Looks up the related survey action by fms_survey_action_id. A null result from
        /// GetRelated gives null, and an empty one gives null through FirstOrDefault. When several
        /// rows match, only the first is returned, so two matches [A, B] yield A.
        /// </summary>
        public FmsSurveyActionModel GetFmsSurveyAction()
        {
            var _FmsSurveyAction = GetRelated<FmsSurveyActionModel>(fms_survey_action_id);
            if (_FmsSurveyAction == null) return null;
            return _FmsSurveyAction.FirstOrDefault();
        }

        /// <summary>
        /// Uses the same lookup pattern as GetFmsSurveyAction, keyed by action_operation_shop_id,
        /// one of the indexed columns.
        /// </summary>
        public OperationShopModel GetOperationShop()
        {
            var _OperationShop = GetRelated<OperationShopModel>(action_operation_shop_id);
            if (_OperationShop == null) return null;
            return _OperationShop.FirstOrDefault();
        }

        /// <summary>
        /// Keyed by action_user_id, which is also indexed in ActionTable; returns null when no user
        /// is related.
        /// </summary>
        public UserModel GetUser()
        {
            var _User = GetRelated<UserModel>(action_user_id);
            if (_User == null) return null;
            return _User.FirstOrDefault();
        }

        /// <summary>
        /// Resolved from action_ticket_type_issue_id with the same null and first-match handling.
        /// </summary>
        public TicketListTypeIssueModel GetTicketListTypeIssue()
        {
            var _TicketListTypeIssue = GetRelated<TicketListTypeIssueModel>(action_ticket_type_issue_id);
            if (_TicketListTypeIssue == null) return null;
            return _TicketListTypeIssue.FirstOrDefault();
        }

        public TicketIssueModel GetTicketIssue()
        {
            var _TicketIssue = GetRelated<TicketIssueModel>(action_ticket_issue_id);
            if (_TicketIssue == null) return null;
            return _TicketIssue.FirstOrDefault();
        }

        /// <summary>
        /// Resolved from action_request_type_issue_id; like the other getters it yields at most one
        /// model.
        /// </summary>
        public RequestListTypeIssueModel GetRequestListTypeIssue()
        {
            var _RequestListTypeIssue = GetRelated<RequestListTypeIssueModel>(action_request_type_issue_id);
            if (_RequestListTypeIssue == null) return null;
            return _RequestListTypeIssue.FirstOrDefault();
        }

        public RequestIssueModel GetRequestIssue()
        {
            var _RequestIssue = GetRelated<RequestIssueModel>(action_request_issue_id);
            if (_RequestIssue == null) return null;
            return _RequestIssue.FirstOrDefault();
        }


        /// <summary>
        /// Each column property reads and writes the base property store under its own
        /// PropertyNameHash constant. Getter and setter must use the same constant, and reusing a
        /// constant in another property would make the two share one value. String getters turn a
        /// missing or null value into string.Empty.
        /// </summary>
        [Column("action_command")]
        [JsonProperty("action_command")]
		public string action_command {
			get { return GetPropertyValue<string>((PropertyNameHash)8085447378754183559) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)8085447378754183559, value); }
		}
		[Column("action_comment")]
        [JsonProperty("action_comment")]
		public string action_comment {
			get { return GetPropertyValue<string>((PropertyNameHash)6621433117977101752) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)6621433117977101752, value); }
		}
		/// <summary>
		/// Stored as uint, and its JSON form is handled by UnsignedIntConverter.
		/// </summary>
		[Column("action_comment_param")]
        [JsonProperty("action_comment_param")]
        [JsonConverter(typeof(UnsignedIntConverter))]
		public uint action_comment_param {
			get { return GetPropertyValue<uint>((PropertyNameHash)7178669342718308160); }
			set { SetPropertyValue((PropertyNameHash)7178669342718308160, value); }
		}
		[Column("action_file_guids")]
        [JsonProperty("action_file_guids")]
		public string action_file_guids {
			get { return GetPropertyValue<string>((PropertyNameHash)(-381243447240947554)) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)(-381243447240947554), value); }
		}
		/// <summary>
		/// Latitude and longitude are separate double columns whose JSON form is handled by
		/// DoubleConverter.
		/// </summary>
		[Column("action_geo_lat")]
        [JsonProperty("action_geo_lat")]
        [JsonConverter(typeof(DoubleConverter))]
		public double action_geo_lat {
			get { return GetPropertyValue<double>((PropertyNameHash)(-7392429701054305569)); }
			set { SetPropertyValue((PropertyNameHash)(-7392429701054305569), value); }
		}
		[Column("action_geo_lng")]
        [JsonProperty("action_geo_lng")]
        [JsonConverter(typeof(DoubleConverter))]
		public double action_geo_lng {
			get { return GetPropertyValue<double>((PropertyNameHash)7034055708931363008); }
			set { SetPropertyValue((PropertyNameHash)7034055708931363008, value); }
		}
		[Column("action_group")]
        [JsonProperty("action_group")]
		public string action_group {
			get { return GetPropertyValue<string>((PropertyNameHash)3146718789374389632) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)3146718789374389632, value); }
		}
		[Column("action_is_required")]
        [JsonProperty("action_is_required")]
        [JsonConverter(typeof(UnsignedIntConverter))]
		public uint action_is_required {
			get { return GetPropertyValue<uint>((PropertyNameHash)(-1829852920101674086)); }
			set { SetPropertyValue((PropertyNameHash)(-1829852920101674086), value); }
		}
		/// <summary>
		/// Marked Indexed here and passed true in ActionTable's mapping. The four indexed columns
		/// (operation shop, params, status, user) are flagged in both places, so adding an index
		/// takes both edits.
		/// </summary>
		[Column("action_operation_shop_id")]
        [JsonProperty("action_operation_shop_id")]
        [Indexed]
		public RowIdentifier action_operation_shop_id {
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)(-8132946809206486027)); }
			set { SetPropertyValue((PropertyNameHash)(-8132946809206486027), value); }
		}
		[Column("action_params")]
        [JsonProperty("action_params")]
        [Indexed]
		public string action_params {
			get { return GetPropertyValue<string>((PropertyNameHash)(-381775897855049469)) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)(-381775897855049469), value); }
		}
		[Column("action_photo_param")]
        [JsonProperty("action_photo_param")]
        [JsonConverter(typeof(UnsignedIntConverter))]
		public uint action_photo_param {
			get { return GetPropertyValue<uint>((PropertyNameHash)6909476444645209965); }
			set { SetPropertyValue((PropertyNameHash)6909476444645209965, value); }
		}
		[Column("action_request_issue_id")]
        [JsonProperty("action_request_issue_id")]
		public RowIdentifier action_request_issue_id {
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)7626965468623546780); }
			set { SetPropertyValue((PropertyNameHash)7626965468623546780, value); }
		}
		[Column("action_request_type_issue_id")]
        [JsonProperty("action_request_type_issue_id")]
		public RowIdentifier action_request_type_issue_id {
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)4641675516789187973); }
			set { SetPropertyValue((PropertyNameHash)4641675516789187973, value); }
		}
		[Column("action_status")]
        [JsonProperty("action_status")]
        [Indexed]
		public string action_status {
			get { return GetPropertyValue<string>((PropertyNameHash)(-8104686121650194920)) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)(-8104686121650194920), value); }
		}
		[Column("action_ticket_issue_id")]
        [JsonProperty("action_ticket_issue_id")]
		public RowIdentifier action_ticket_issue_id {
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)(-7870034783725330622)); }
			set { SetPropertyValue((PropertyNameHash)(-7870034783725330622), value); }
		}
		[Column("action_ticket_type_issue_id")]
        [JsonProperty("action_ticket_type_issue_id")]
		public RowIdentifier action_ticket_type_issue_id {
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)(-3621993043948844859)); }
			set { SetPropertyValue((PropertyNameHash)(-3621993043948844859), value); }
		}
		/// <summary>
		/// Timestamps are UnixTimestamp values in the store, and UnixTimestampWrittenOutConverter
		/// handles their JSON form.
		/// </summary>
		[Column("action_time_end")]
        [JsonProperty("action_time_end")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp action_time_end {
			get { return GetPropertyValue<UnixTimestamp>((PropertyNameHash)2715120737881495850); }
			set { SetPropertyValue((PropertyNameHash)2715120737881495850, value); }
		}
		[Column("action_time_start")]
        [JsonProperty("action_time_start")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp action_time_start {
			get { return GetPropertyValue<UnixTimestamp>((PropertyNameHash)4448501169751440890); }
			set { SetPropertyValue((PropertyNameHash)4448501169751440890, value); }
		}
		[Column("action_title")]
        [JsonProperty("action_title")]
		public string action_title {
			get { return GetPropertyValue<string>((PropertyNameHash)4191936189166635059) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)4191936189166635059, value); }
		}
		[Column("action_type")]
        [JsonProperty("action_type")]
		public string action_type {
			get { return GetPropertyValue<string>((PropertyNameHash)8290748416122092200) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)8290748416122092200, value); }
		}
		[Column("action_user_id")]
        [JsonProperty("action_user_id")]
        [Indexed]
		public RowIdentifier action_user_id {
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)(-6965264400231230166)); }
			set { SetPropertyValue((PropertyNameHash)(-6965264400231230166), value); }
		}
		[Column("fms_survey_action_id")]
        [JsonProperty("fms_survey_action_id")]
		public RowIdentifier fms_survey_action_id {
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)8607582758803078867); }
			set { SetPropertyValue((PropertyNameHash)8607582758803078867, value); }
		}
		/// <summary>
		/// Unlike the other string columns, this property and the two type_ properties below have
		/// no string.Empty fallback, so their getters can return null.
		/// </summary>
		[Column("type_material_id")]
        [JsonProperty("type_material_id")]
		public string type_material_id {
			get { return GetPropertyValue<string>((PropertyNameHash)(-2034684320636605765)); }
			set { SetPropertyValue((PropertyNameHash)(-2034684320636605765), value); }
		}
		[Column("type_postool_id")]
        [JsonProperty("type_postool_id")]
		public string type_postool_id {
			get { return GetPropertyValue<string>((PropertyNameHash)(-1579078710655899449)); }
			set { SetPropertyValue((PropertyNameHash)(-1579078710655899449), value); }
		}
		[Column("type_product_id")]
        [JsonProperty("type_product_id")]
		public string type_product_id {
			get { return GetPropertyValue<string>((PropertyNameHash)(-6773984717925935434)); }
			set { SetPropertyValue((PropertyNameHash)(-6773984717925935434), value); }
		}

		/// <summary>
		/// Concatenates command, comment, title, type and status with no separator. Each getter
		/// returns string.Empty for null, so a row with only type "VISIT" and status "DONE" gives
		/// "VISITDONE". Field boundaries cannot be recovered from the result.
		/// </summary>
		protected override string _getSearchLabel()
		{
			return action_command + action_comment + action_title + action_type + action_status;
		}

		/// <summary>
		/// Runs the base load first, so the stored values are in place before action_type is
		/// normalised.
		/// </summary>
		public override void Load()
		{
			base.Load();

			// ToUpper uses the current culture, so "photo" becomes "PHOTO". The setter then stores
			// the upper-case form in place of the loaded one.
			action_type = (action_type ?? string.Empty).ToUpper();
		}

		public override void OnSaving()
		{
			base.OnSaving();
		}
	}

	/// <summary>
	/// Declares the column schema for ActionModel. The table name and model type go to the base
	/// Table, and each AddMapping registers one column name with its CLR type.
	/// </summary>
	public sealed class ActionTable : Table
	{
		public ActionTable()
			: base("action", typeof(ActionModel))
		{
			// Each name and type must agree with the ActionModel property carrying the same Column
			// attribute; for example, action_comment_param is uint in both.
			AddMapping("action_command", typeof(string));
			AddMapping("action_comment", typeof(string));
			AddMapping("action_comment_param", typeof(uint));
			AddMapping("action_file_guids", typeof(string));
			AddMapping("action_geo_lat", typeof(double));
			AddMapping("action_geo_lng", typeof(double));
			AddMapping("action_group", typeof(string));
			AddMapping("action_is_required", typeof(uint));
			// The third argument true flags an indexed column, matching the Indexed attribute on
			// the model property.
			AddMapping("action_operation_shop_id", typeof(RowIdentifier), true);
			AddMapping("action_params", typeof(string), true);
			AddMapping("action_photo_param", typeof(uint));
			AddMapping("action_request_issue_id", typeof(RowIdentifier));
			AddMapping("action_request_type_issue_id", typeof(RowIdentifier));
			AddMapping("action_status", typeof(string), true);
			AddMapping("action_ticket_issue_id", typeof(RowIdentifier));
			AddMapping("action_ticket_type_issue_id", typeof(RowIdentifier));
			AddMapping("action_time_end", typeof(UnixTimestamp));
			AddMapping("action_time_start", typeof(UnixTimestamp));
			AddMapping("action_title", typeof(string));
			AddMapping("action_type", typeof(string));
			AddMapping("action_user_id", typeof(RowIdentifier), true);
			AddMapping("fms_survey_action_id", typeof(RowIdentifier));
			AddMapping("type_material_id", typeof(string));
			AddMapping("type_postool_id", typeof(string));
			AddMapping("type_product_id", typeof(string));
		}
	}
}
