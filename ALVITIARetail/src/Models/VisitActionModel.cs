/*
 * Maps one row of the visit_action table to an object. Each column is a property whose value is
 * stored through the base class, and lookup methods turn the row's foreign identifiers into
 * related models. Validate fills in title and command text for the DRIVE, DONE and PHOTO action
 * types. On save, OnSavingAsync stamps the device location. If a parent visit was attached with
 * SetVisit beforehand, it also stamps the current user and edit time, copies the user, edit time
 * and done status onto that visit, and saves the visit when it is dirty. The column names and
 * types match the mappings in VisitActionTable.
 */
using System;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    /// <summary>
    /// The generic argument ties this model to VisitActionTable, which registers the same table
    /// name and points back to this type.
    /// </summary>
    [Table("visit_action")]
    public sealed class VisitActionModel : Model<VisitActionTable>
    {
        /// <summary>
        /// Parent visit attached by SetVisit. It is excluded from JSON, so a deserialized action
        /// has no parent until SetVisit is called, and until then OnSavingAsync skips every visit
        /// update.
        /// </summary>
        [JsonIgnore]
        private VisitModel _visit;

        /// <summary>
        /// Used when the caller supplies the creation mode and identifiers itself.
        /// </summary>
        public VisitActionModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Builds a blank action in New mode. It is private, so code outside the class goes through
        /// the public constructor.
        /// </summary>
        private VisitActionModel() : base(new ModelParameters { Mode = ModelCreationMode.New })
        {
        }

        /// <summary>
        /// Json.NET calls this when reading an action, so the object starts in Deserialized mode
        /// already carrying the server_id and id taken from the JSON.
        /// </summary>
        [JsonConstructor]
        private VisitActionModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.Deserialized, server_id = server_id, id = id })
        {
        }
        
        /// <summary>
        /// Each Get method below follows one pattern: it passes one identifier column to GetRelated
        /// and returns the first match. It returns null when GetRelated yields null or an empty
        /// sequence, so callers must handle a null result.
        /// </summary>
        public ListDivisionModel GetListDivision()
        {
            var result = GetRelated<ListDivisionModel>(visit_action_division_id);

            return result?.FirstOrDefault();
        }

        public ShopModel GetShop()
        {
            var result = GetRelated<ShopModel>(visit_action_shop_id);

            return result?.FirstOrDefault();
        }

        public UserModel GetUser()
        {
            var result = GetRelated<UserModel>(visit_action_user_id);

            return result?.FirstOrDefault();
        }

        /// <summary>
        /// Resolves the visit from visit_action_visit_id. This lookup is separate from the instance
        /// attached through SetVisit, and OnSavingAsync uses only the attached one.
        /// </summary>
        public VisitModel GetVisit()
        {
            var result = GetRelated<VisitModel>(visit_action_visit_id);

            return result?.FirstOrDefault();
        }

        public FmsSurveyModel GetFmsSurvey()
        {
            var result = GetRelated<FmsSurveyModel>(visit_action_fms_survey_id);

            return result?.FirstOrDefault();
        }

        public FmsSurveyActionModel GetFmsSurveyAction()
        {
            var result = GetRelated<FmsSurveyActionModel>(visit_action_fms_survey_action_id);

            return result?.FirstOrDefault();
        }

        public TicketIssueModel GetTicketIssue()
        {
            var result = GetRelated<TicketIssueModel>(visit_action_ticket_issue_id);

            return result?.FirstOrDefault();
        }

        public TicketListTypeIssueModel GetTicketListTypeIssue()
        {
            var result = GetRelated<TicketListTypeIssueModel>(visit_action_ticket_type_issue_id);

            return result?.FirstOrDefault();
        }

        public RequestListTypeIssueModel GetRequestListTypeIssue()
        {
            var result = GetRelated<RequestListTypeIssueModel>(visit_action_request_type_issue_id);

            return result?.FirstOrDefault();
        }

        public RequestIssueModel GetRequestIssue()
        {
            var result = GetRelated<RequestIssueModel>(visit_action_request_issue_id);

            return result?.FirstOrDefault();
        }

        public VisitConfigModel GetVisitConfig()
        {
            var result = GetRelated<VisitConfigModel>(visit_action_visit_config_id);

            return result?.FirstOrDefault();
        }
             
        /// <summary>
        /// The three ListType lookups read the visit_action_type_* identifier columns, not
        /// visit_action_type itself, which is a plain string read by Validate.
        /// </summary>
        public ListTypePostoolModel GetListTypePostool()
        {
            var result = GetRelated<ListTypePostoolModel>(visit_action_type_postool_id);

            return result?.FirstOrDefault();
        }

        public ListTypeProductModel GetListTypeProduct()
        {
            var result = GetRelated<ListTypeProductModel>(visit_action_type_product_id);

            return result?.FirstOrDefault();
        }

        public ListTypeMaterialModel GetListTypeMaterial()
        {
            var result = GetRelated<ListTypeMaterialModel>(visit_action_type_material_id);

            return result?.FirstOrDefault();
        }
        
        /// <summary>
        /// String getters turn a stored null into an empty string, so callers never see null.
        /// Validate still treats whitespace-only text as blank.
        /// </summary>
        [Column("visit_action_command")]
        [JsonProperty("visit_action_command")]
        public string visit_action_command { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

        [Column("visit_action_comment")]
        [JsonProperty("visit_action_comment")]
        public string visit_action_comment { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

        /// <summary>
        /// Flag kept as an unsigned integer rather than bool, with UnsignedIntConverter handling
        /// its JSON form. The other two *_is_required flags use the same pattern.
        /// </summary>
        [Column("visit_action_comment_is_required")]
        [JsonProperty("visit_action_comment_is_required")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint visit_action_comment_is_required { get => GetPropertyValue<uint>(); set => SetPropertyValue(value); }

        /// <summary>
        /// Marked [Indexed], as are the shop and visit identifiers. VisitActionTable passes true
        /// for exactly these three columns.
        /// </summary>
        [Column("visit_action_division_id")]
        [JsonProperty("visit_action_division_id")]
        [Indexed]
        public RowIdentifier visit_action_division_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

        [Column("visit_action_file_guids")]
        [JsonProperty("visit_action_file_guids")]
        public string visit_action_file_guids { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

        [Column("visit_action_fms_survey_action_id")]
        [JsonProperty("visit_action_fms_survey_action_id")]
        public RowIdentifier visit_action_fms_survey_action_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

        [Column("visit_action_fms_survey_id")]
        [JsonProperty("visit_action_fms_survey_id")]
        public RowIdentifier visit_action_fms_survey_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

        /// <summary>
        /// OnSavingAsync writes this, and the longitude below, only when the current location is
        /// accurate. Otherwise the earlier value stays.
        /// </summary>
        [Column("visit_action_geo_lat")]
        [JsonProperty("visit_action_geo_lat")]
        [JsonConverter(typeof(DoubleConverter))]
        public double visit_action_geo_lat { get => GetPropertyValue<double>(); set => SetPropertyValue(value); }

        [Column("visit_action_geo_lng")]
        [JsonProperty("visit_action_geo_lng")]
        [JsonConverter(typeof(DoubleConverter))]
        public double visit_action_geo_lng { get => GetPropertyValue<double>(); set => SetPropertyValue(value); }

        [Column("visit_action_group")]
        [JsonProperty("visit_action_group")]
        public string visit_action_group { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

        [Column("visit_action_is_required")]
        [JsonProperty("visit_action_is_required")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint visit_action_is_required { get => GetPropertyValue<uint>(); set => SetPropertyValue(value); }

        [Column("visit_action_photo_is_required")]
        [JsonProperty("visit_action_photo_is_required")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint visit_action_photo_is_required { get => GetPropertyValue<uint>(); set => SetPropertyValue(value); }

        [Column("visit_action_request_issue_id")]
        [JsonProperty("visit_action_request_issue_id")]
        public RowIdentifier visit_action_request_issue_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

        [Column("visit_action_request_type_issue_id")]
        [JsonProperty("visit_action_request_type_issue_id")]
        public RowIdentifier visit_action_request_type_issue_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

        [Column("visit_action_shop_id")]
        [JsonProperty("visit_action_shop_id")]
        [Indexed]
        public RowIdentifier visit_action_shop_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

        /// <summary>
        /// For DONE actions, OnSavingAsync copies this value onto the parent visit's
        /// _visit_status_done.
        /// </summary>
        [Column("visit_action_status")]
        [JsonProperty("visit_action_status")]
        public string visit_action_status { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

        /// <summary>
        /// This is a plain long rather than a RowIdentifier, and no Get method resolves it.
        /// </summary>
        [Column("visit_action_template_id")]
        [JsonProperty("visit_action_template_id")]
        [JsonConverter(typeof(LongConverter))]
        public long visit_action_template_id { get => GetPropertyValue<long>(); set => SetPropertyValue(value); }

        [Column("visit_action_ticket_issue_id")]
        [JsonProperty("visit_action_ticket_issue_id")]
        public RowIdentifier visit_action_ticket_issue_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

        [Column("visit_action_ticket_type_issue_id")]
        [JsonProperty("visit_action_ticket_type_issue_id")]
        public RowIdentifier visit_action_ticket_type_issue_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

        /// <summary>
        /// OnSavingAsync sets this to the current time whenever a parent visit is attached.
        /// UnixTimestampWrittenOutConverter handles its JSON form.
        /// </summary>
        [Column("visit_action_time_edit")]
        [JsonProperty("visit_action_time_edit")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp visit_action_time_edit { get => GetPropertyValue<UnixTimestamp>(); set => SetPropertyValue(value); }

        [Column("visit_action_title")]
        [JsonProperty("visit_action_title")]
        public string visit_action_title { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

        /// <summary>
        /// Drives the switch in Validate, which recognises only DRIVE, DONE and PHOTO. DONE also
        /// triggers the status copy in OnSavingAsync.
        /// </summary>
        [Column("visit_action_type")]
        [JsonProperty("visit_action_type")]
        public string visit_action_type { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

        [Column("visit_action_type_material_id")]
        [JsonProperty("visit_action_type_material_id")]
        public RowIdentifier visit_action_type_material_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

        [Column("visit_action_type_postool_id")]
        [JsonProperty("visit_action_type_postool_id")]
        public RowIdentifier visit_action_type_postool_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

        [Column("visit_action_type_product_id")]
        [JsonProperty("visit_action_type_product_id")]
        public RowIdentifier visit_action_type_product_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

        /// <summary>
        /// When a visit is attached, saving overwrites this with the current user's identifier for
        /// that visit's server.
        /// </summary>
        [Column("visit_action_user_id")]
        [JsonProperty("visit_action_user_id")]
        public RowIdentifier visit_action_user_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

        [Column("visit_action_user_name")]
        [JsonProperty("visit_action_user_name")]
        public string visit_action_user_name { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

        [Column("visit_action_visit_config_id")]
        [JsonProperty("visit_action_visit_config_id")]
        public RowIdentifier visit_action_visit_config_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

        [Column("visit_action_visit_id")]
        [JsonProperty("visit_action_visit_id")]
        [Indexed]
        public RowIdentifier visit_action_visit_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

        /// <summary>
        /// Must be called before saving for OnSavingAsync to stamp the user and update the visit.
        /// Passing null turns that step off.
        /// </summary>
        public void SetVisit(VisitModel v)
        {
            _visit = v;
        }

        /// <summary>
        /// Fills display text according to the action type. DRIVE and DONE always replace the title
        /// with translated text and fill the command only if it is blank. PHOTO fills each field
        /// only if it is blank. Any other type, including an empty one, changes nothing. Example: a
        /// PHOTO action with title "Shelf" and an empty command keeps "Shelf" and gets the
        /// translated photo text as its command.
        /// </summary>
        public void Validate()
        {
            switch (this.visit_action_type)
            {
                case "DRIVE":
                    this.visit_action_title = "#visit type drive".Translate();
                    if (string.IsNullOrWhiteSpace(this.visit_action_command))
                        this.visit_action_command = "#visit type drive".Translate();
                    break;
                case "DONE":
                    this.visit_action_title = "#visit type done".Translate();
                    if (string.IsNullOrWhiteSpace(this.visit_action_command))
                        this.visit_action_command = "#visit type done".Translate();
                    break;
                case "PHOTO":
                    if (string.IsNullOrWhiteSpace(this.visit_action_title))
                        this.visit_action_title = "#visit type photo".Translate();
                    if (string.IsNullOrWhiteSpace(this.visit_action_command))
                        this.visit_action_command = "#visit type photo".Translate();
                    break;
            }
        }

        /// <summary>
        /// Save hook with a fixed order: it records the location first, then stamps the user and
        /// time and updates the visit when one is attached, and it awaits the visit's save before
        /// handing over to the base hook.
        /// </summary>
        public override async Task OnSavingAsync()
        {

            // The location is read through the wrapper, and only an accurate fix is stored on the
            // row.
            var loc = Geo.GetCurrentLocation(this._wrapper);
            if (loc.IsAccurate())
            {
                visit_action_geo_lat = loc.Latitude;
                visit_action_geo_lng = loc.Longitude;
            }
            else
            {
                // Without an accurate fix, the coordinates keep their previous values and a single
                // geotracking request is made, tagged with this table name and the ON_SAVING
                // reason.
                Wrapper.Get<GeotrackingService>().RequestSingleGeotracking(new GeotrackingReason() { TableName = "visit_action", ReasonText = "ON_SAVING" });
            }
            
            // Everything in this block depends on SetVisit having been called. Without it, the
            // action's user, user name and edit time are left as they were.
            if (_visit != null)
            {
                // user_ids is indexed with a lambda that returns the visit's server_id, so the
                // chosen identifier is the one that belongs to that visit's server.
                this.visit_action_user_id = this._wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _visit.server_id];
                this.visit_action_user_name = this._wrapper.AuthenticationDetails.CurrentUser.user_name_default;
                this.visit_action_time_edit = UnixTimestamp.Now;

                // The same values are read again for the visit. Each visit field is assigned only
                // when it differs from its current value.
                var userId = this._wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _visit.server_id];
                var userName = this._wrapper.AuthenticationDetails.CurrentUser.user_name_default;
                if (_visit.visit_user_id != userId)
                    _visit.visit_user_id = userId;
                if (_visit.visit_user_name != userName)
                    _visit.visit_user_name = userName;

                // Refreshes the visit's edit time only when it is unset or more than one hour old.
                // Example: at 90 minutes old, TotalHours is 1.5 and the time is refreshed. At 30
                // minutes it is 0.5 and kept. At exactly 60 minutes it is also kept, because the
                // test is strictly greater.
                if (_visit._visit_time_edit == default(UnixTimestamp) ||
                    (UnixTimestamp.Now - _visit._visit_time_edit).TotalHours > 1)
                    _visit._visit_time_edit = UnixTimestamp.Now;

                // Only DONE actions copy their status onto the visit.
                if (this.visit_action_type == "DONE" && _visit._visit_status_done != this.visit_action_status)
                    _visit._visit_status_done = this.visit_action_status;

                // The visit is saved only when IsDirty is set, and the save is awaited before the
                // base hook runs.
                if (_visit.IsDirty) await _visit.SaveAsync();
            }

            // The base class's synchronous OnSaving hook runs last, after any visit save has
            // finished.
            base.OnSaving();
        }
    }
}
