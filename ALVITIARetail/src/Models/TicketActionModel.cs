/*
 * Maps one row of the "ticket_action" table to a model, plus a table class that registers each
 * column's name and type with the schema layer. Each column property reads and writes the base
 * class's property store through a fixed PropertyNameHash key. The Get methods turn foreign-key
 * ids into related models. Load runs the base load and then Validate, which fills in the title and
 * command for the DRIVE, DONE and PHOTO types. OnSaving stamps coordinates, or asks for a single
 * geotracking fix when the location is not accurate. If SetTicket was called before the save,
 * OnSaving also stamps user and edit time and copies the action's status and a timestamp onto that
 * ticket, saving the ticket before base.OnSaving runs.
 */
using Newtonsoft.Json;
using System.Linq;
using ALVITIA;
using ALVITIA.Framework;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;

namespace ALVITIA.Models
{
	/// <summary>
	/// This table name must stay the same as the name passed to TicketActionTable's base
	/// constructor and the TableName sent in the geotracking request in OnSaving.
	/// </summary>
	[TableAttribute("ticket_action")]
    public sealed class TicketActionModel : ALVITIA.DatabaseSchema.Model<TicketActionTable>
    {
        /// <summary>
        /// Held only in memory: it is not serialized, not loaded from a column, and set only
        /// through SetTicket. While it is null, OnSaving skips the user, edit-time and ticket
        /// updates.
        /// </summary>
        [JsonIgnore]
        private TicketIssueModel _ticket;

        /// <summary>
        /// Passes the caller's creation parameters unchanged to the base model.
        /// </summary>
        public TicketActionModel(ALVITIA.DatabaseSchema.ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Builds the base with ModelCreationMode.Normal and no server or row id.
        /// </summary>
        private TicketActionModel() : base(new ALVITIA.DatabaseSchema.ModelParameters { Mode = ALVITIA.DatabaseSchema.ModelCreationMode.Normal })
        {
        }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing. It binds the server_id and id
        /// JSON properties to these parameters by name, then builds the base in ServerId mode with
        /// both values, so renaming a parameter breaks binding.
        /// </summary>
        [JsonConstructor]
        private TicketActionModel([JsonProperty] ALVITIA.Standard.ServerIdentifier server_id, [JsonProperty] ALVITIA.Standard.RowIdentifier id) : base(new ALVITIA.DatabaseSchema.ModelParameters { Mode = ALVITIA.DatabaseSchema.ModelCreationMode.ServerId, server_id = server_id, id = id })
        {
        }

        /// <summary>
        /// Resolves the shop through ticket_action_shop_id. A null from GetRelated and an empty
        /// result both yield null, and with several matches only the first is returned. The Get
        /// methods below follow the same pattern, each with its own id column.
        /// </summary>
        public ShopModel GetShop()
        {
            var models = GetRelated<ShopModel>(this.ticket_action_shop_id);

            if (models == null)
                return null;

            return models.FirstOrDefault();
        }

        public UserModel GetUser()
        {
            var models = GetRelated<UserModel>(this.ticket_action_user_id);

            if (models == null)
                return null;

            return models.FirstOrDefault();
        }

        public TicketIssueModel GetTicketIssue()
        {
            var models = GetRelated<TicketIssueModel>(this.ticket_action_ticket_issue_id);

            if (models == null)
                return null;

            return models.FirstOrDefault();
        }

        public FmsSurveyModel GetFmsSurvey()
        {
            var models = GetRelated<FmsSurveyModel>(this.ticket_action_fms_survey_id);

            if (models == null)
                return null;

            return models.FirstOrDefault();
        }

        public FmsSurveyActionModel GetFmsSurveyAction()
        {
            var models = GetRelated<FmsSurveyActionModel>(this.ticket_action_fms_survey_action_id);

            if (models == null)
                return null;

            return models.FirstOrDefault();
        }

        public ListTypePostoolModel GetListTypePostool()
        {
            // The id column here is ticket_action_type_postool_id, which differs in wording from
            // the method's name.
            var models = GetRelated<ListTypePostoolModel>(this.ticket_action_type_postool_id);

            if (models == null)
                return null;

            return models.FirstOrDefault();
        }

        public ListTypeProductModel GetListTypeProduct()
        {
            var models = GetRelated<ListTypeProductModel>(this.ticket_action_type_product_id);

            if (models == null)
                return null;

            return models.FirstOrDefault();
        }

        public ListTypeMaterialModel GetListTypeMaterial()
        {
            var models = GetRelated<ListTypeMaterialModel>(this.ticket_action_type_material_id);

            if (models == null)
                return null;

            return models.FirstOrDefault();
        }

        public TicketListTypeIssueModel GetTicketListTypeIssue()
        {
            // Uses ticket_action_ticket_type_issue_id, not ticket_action_ticket_issue_id; the
            // latter serves GetTicketIssue.
            var models = GetRelated<TicketListTypeIssueModel>(this.ticket_action_ticket_type_issue_id);

            if (models == null)
                return null;

            return models.FirstOrDefault();
        }

        /// <summary>
        /// Getter and setter must use the same PropertyNameHash constant. If one is changed alone,
        /// the property writes to a slot that it never reads back.
        /// </summary>
        [Column("ticket_action_attempt")]
        [JsonProperty("ticket_action_attempt"), JsonConverter(typeof(IntConverter))]
        public int ticket_action_attempt
        {
            get => GetPropertyValue<int>(unchecked((PropertyNameHash)(-8718938915877918633L)));
            set => SetPropertyValue<int>(unchecked((PropertyNameHash)(-8718938915877918633L)), value);
        }

        [Column("ticket_action_command")]
        [JsonProperty("ticket_action_command")]
        public string ticket_action_command
        {
            // A stored null is read back as string.Empty, so callers never see null here, though
            // assigning null still stores null. The other string columns below behave the same
            // way.
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-3752316828859435421L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-3752316828859435421L)), value);
        }

        [Column("ticket_action_comment")]
        [JsonProperty("ticket_action_comment")]
        public string ticket_action_comment
        {
            get => GetPropertyValue<string>((PropertyNameHash)1220775109360105145L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)1220775109360105145L, value);
        }

        /// <summary>
        /// Stored as an unsigned integer and serialized through UnsignedIntConverter, like the
        /// other is_required columns.
        /// </summary>
        [Column("ticket_action_comment_is_required")]
        [JsonProperty("ticket_action_comment_is_required"), JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_action_comment_is_required
        {
            get => GetPropertyValue<uint>(unchecked((PropertyNameHash)(-168481425685300031L)));
            set => SetPropertyValue<uint>(unchecked((PropertyNameHash)(-168481425685300031L)), value);
        }

        [Column("ticket_action_file_guid")]
        [JsonProperty("ticket_action_file_guid")]
        public string ticket_action_file_guid
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-4700407664589340073L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-4700407664589340073L)), value);
        }

        [Column("ticket_action_file_guids")]
        [JsonProperty("ticket_action_file_guids")]
        public string ticket_action_file_guids
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-9017707904969783364L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-9017707904969783364L)), value);
        }

        [Column("ticket_action_fms_survey_action_id")]
        [JsonProperty("ticket_action_fms_survey_action_id")]
        public ALVITIA.Standard.RowIdentifier ticket_action_fms_survey_action_id
        {
            get => GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)181978558169077666L);
            set => SetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)181978558169077666L, value);
        }

        [Column("ticket_action_fms_survey_id")]
        [JsonProperty("ticket_action_fms_survey_id")]
        public ALVITIA.Standard.RowIdentifier ticket_action_fms_survey_id
        {
            get => GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)1917306321636240669L);
            set => SetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)1917306321636240669L, value);
        }

        /// <summary>
        /// Written only in OnSaving, and only when the current location reports itself accurate.
        /// Otherwise the value from before the save stays in place.
        /// </summary>
        [Column("ticket_action_geo_lat")]
        [JsonProperty("ticket_action_geo_lat"), JsonConverter(typeof(DoubleConverter))]
        public double ticket_action_geo_lat
        {
            get => GetPropertyValue<double>(unchecked((PropertyNameHash)(-2982532263782102387L)));
            set => SetPropertyValue<double>(unchecked((PropertyNameHash)(-2982532263782102387L)), value);
        }

        [Column("ticket_action_geo_lng")]
        [JsonProperty("ticket_action_geo_lng"), JsonConverter(typeof(DoubleConverter))]
        public double ticket_action_geo_lng
        {
            get => GetPropertyValue<double>(unchecked((PropertyNameHash)(-6186363871239319649L)));
            set => SetPropertyValue<double>(unchecked((PropertyNameHash)(-6186363871239319649L)), value);
        }

        [Column("ticket_action_group")]
        [JsonProperty("ticket_action_group")]
        public string ticket_action_group
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-5623399064986846077L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-5623399064986846077L)), value);
        }

        [Column("ticket_action_index")]
        [JsonProperty("ticket_action_index"), JsonConverter(typeof(IntConverter))]
        public int ticket_action_index
        {
            get => GetPropertyValue<int>((PropertyNameHash)1156905624901138758L);
            set => SetPropertyValue<int>((PropertyNameHash)1156905624901138758L, value);
        }

        [Column("ticket_action_is_required")]
        [JsonProperty("ticket_action_is_required"), JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_action_is_required
        {
            get => GetPropertyValue<uint>((PropertyNameHash)60249129033653401L);
            set => SetPropertyValue<uint>((PropertyNameHash)60249129033653401L, value);
        }

        [Column("ticket_action_photo_is_required")]
        [JsonProperty("ticket_action_photo_is_required"), JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_action_photo_is_required
        {
            get => GetPropertyValue<uint>((PropertyNameHash)4666660842692480337L);
            set => SetPropertyValue<uint>((PropertyNameHash)4666660842692480337L, value);
        }

        /// <summary>
        /// Copied into the ticket's status id by _updateTicket only when ticket_action_status is
        /// exactly "NOT OK" and this id is greater than zero.
        /// </summary>
        [Column("ticket_action_set_ticket_status_id_if_notok")]
        [JsonProperty("ticket_action_set_ticket_status_id_if_notok")]
        public ALVITIA.Standard.RowIdentifier ticket_action_set_ticket_status_id_if_notok
        {
            get => GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)3716680373819169606L);
            set => SetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)3716680373819169606L, value);
        }

        /// <summary>
        /// Copied into the ticket's status id by _updateTicket only when ticket_action_status is
        /// exactly "OK" and this id is greater than zero.
        /// </summary>
        [Column("ticket_action_set_ticket_status_id_if_ok")]
        [JsonProperty("ticket_action_set_ticket_status_id_if_ok")]
        public ALVITIA.Standard.RowIdentifier ticket_action_set_ticket_status_id_if_ok
        {
            get => GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)5194773026072277355L);
            set => SetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)5194773026072277355L, value);
        }

        /// <summary>
        /// This is the only column marked Indexed, matching the true flag passed for the same
        /// column in TicketActionTable.
        /// </summary>
        [Column("ticket_action_shop_id")]
        [JsonProperty("ticket_action_shop_id"), Indexed]
        public ALVITIA.Standard.RowIdentifier ticket_action_shop_id
        {
            get => GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)5433952770171084679L);
            set => SetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)5433952770171084679L, value);
        }

        /// <summary>
        /// Compared case-sensitively with "OK" and "NOT OK" in _updateTicket and copied unchanged
        /// into the ticket's matching status column.
        /// </summary>
        [Column("ticket_action_status")]
        [JsonProperty("ticket_action_status")]
        public string ticket_action_status
        {
            get => GetPropertyValue<string>((PropertyNameHash)1658416884306688189L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)1658416884306688189L, value);
        }

        [Column("ticket_action_ticket_issue_id")]
        [JsonProperty("ticket_action_ticket_issue_id")]
        public ALVITIA.Standard.RowIdentifier ticket_action_ticket_issue_id
        {
            get => GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-2742926439936942078L)));
            set => SetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-2742926439936942078L)), value);
        }

        [Column("ticket_action_ticket_type_issue_id")]
        [JsonProperty("ticket_action_ticket_type_issue_id")]
        public ALVITIA.Standard.RowIdentifier ticket_action_ticket_type_issue_id
        {
            get => GetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)4833748746054860505L);
            set => SetPropertyValue<ALVITIA.Standard.RowIdentifier>((PropertyNameHash)4833748746054860505L, value);
        }

        /// <summary>
        /// Set to the current time in OnSaving, but only when a ticket was attached through
        /// SetTicket.
        /// </summary>
        [Column("ticket_action_time_edit")]
        [JsonProperty("ticket_action_time_edit"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp ticket_action_time_edit
        {
            get => GetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-6907383360022757660L)));
            set => SetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-6907383360022757660L)), value);
        }

        [Column("ticket_action_title")]
        [JsonProperty("ticket_action_title")]
        public string ticket_action_title
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-7347152834306076131L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-7347152834306076131L)), value);
        }

        /// <summary>
        /// Selects the branch in Validate and forms the suffix of the ticket column names written
        /// by _updateTicket, so changing a type value changes which ticket columns get written.
        /// </summary>
        [Column("ticket_action_type")]
        [JsonProperty("ticket_action_type")]
        public string ticket_action_type
        {
            get => GetPropertyValue<string>((PropertyNameHash)6542260764086376162L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)6542260764086376162L, value);
        }

        [Column("ticket_action_type_material_id")]
        [JsonProperty("ticket_action_type_material_id")]
        public ALVITIA.Standard.RowIdentifier ticket_action_type_material_id
        {
            get => GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-5242665443780944464L)));
            set => SetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-5242665443780944464L)), value);
        }

        [Column("ticket_action_type_postool_id")]
        [JsonProperty("ticket_action_type_postool_id")]
        public ALVITIA.Standard.RowIdentifier ticket_action_type_postool_id
        {
            get => GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-2867157169223809404L)));
            set => SetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-2867157169223809404L)), value);
        }

        [Column("ticket_action_type_product_id")]
        [JsonProperty("ticket_action_type_product_id")]
        public ALVITIA.Standard.RowIdentifier ticket_action_type_product_id
        {
            get => GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-1600695965195352467L)));
            set => SetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-1600695965195352467L)), value);
        }

        [Column("ticket_action_user_id")]
        [JsonProperty("ticket_action_user_id")]
        public ALVITIA.Standard.RowIdentifier ticket_action_user_id
        {
            get => GetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-6766399082977787898L)));
            set => SetPropertyValue<ALVITIA.Standard.RowIdentifier>(unchecked((PropertyNameHash)(-6766399082977787898L)), value);
        }

        [Column("ticket_action_user_name")]
        [JsonProperty("ticket_action_user_name")]
        public string ticket_action_user_name
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-8371336374594213745L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-8371336374594213745L)), value);
        }

        /// <summary>
        /// Nothing here checks that the ticket passed in is the one named by
        /// ticket_action_ticket_issue_id. Passing null switches off the ticket-side updates in
        /// OnSaving.
        /// </summary>
        public void SetTicket(TicketIssueModel v)
        {
            _ticket = v;
        }

		/// <summary>
		/// The base load runs first so that Validate sees the loaded column values. Any default
		/// title or command it fills in changes the model in memory right after every load.
		/// </summary>
		public override void Load()
		{
			base.Load();
			this.Validate();
		}

		/// <summary>
		/// All type comparisons are exact and case-sensitive, so "drive" matches no branch and
		/// leaves the model unchanged. DRIVE and DONE always overwrite the title; for example,
		/// title "Shelf" with type DRIVE becomes the translated drive text. PHOTO only fills a
		/// blank title, so "Shelf" is kept. Every branch fills the command only when it is null,
		/// empty or whitespace.
		/// </summary>
		public void Validate()
		{
            if (this.ticket_action_type == "DRIVE")
            {
                this.ticket_action_title = "#ticket_issue type drive".Translate();
                if (string.IsNullOrWhiteSpace(this.ticket_action_command))
                    this.ticket_action_command = "#ticket_issue type drive".Translate();
            }
            else if (this.ticket_action_type == "DONE")
            {
                this.ticket_action_title = "#ticket_issue type done".Translate();
                if (string.IsNullOrWhiteSpace(this.ticket_action_command))
                    this.ticket_action_command = "#ticket_issue type done".Translate();
            }
            else if (this.ticket_action_type == "PHOTO")
            {
                if (string.IsNullOrWhiteSpace(this.ticket_action_title))
                    this.ticket_action_title = "#ticket_issue type photo".Translate();
                if (string.IsNullOrWhiteSpace(this.ticket_action_command))
                    this.ticket_action_command = "#ticket_issue type photo".Translate();
            }
        }

        public override void OnSaving()
        {
            // Reads the current location through the model's wrapper each time a save begins.
            var location = Geo.GetCurrentLocation(this._wrapper);

            // With an inaccurate fix the coordinates are left untouched and only a single
            // geotracking request is queued, tagged with this table and "ON_SAVING"; the save goes
            // on without waiting for it.
            if (location.IsAccurate())
            {
                this.ticket_action_geo_lat = location.Latitude;
                this.ticket_action_geo_lng = location.Longitude;
            }
            else
            {
                base.Wrapper.Get<ALVITIA.Framework.GeotrackingService>().RequestSingleGeotracking(new ALVITIA.Framework.GeotrackingReason
                {
                    TableName = "ticket_action",
                    ReasonText = "ON_SAVING"
                });
            }

            // The user, time and ticket updates happen only after SetTicket has supplied a ticket.
            if (this._ticket != null)
            {
                // Picks the current user's id from user_ids through a lambda that returns the
                // ticket's server_id, so the stored user id belongs to the ticket's server.
                this.ticket_action_user_id = this._wrapper.AuthenticationDetails.CurrentUser.user_ids[() => this._ticket.server_id];
                this.ticket_action_user_name = this._wrapper.AuthenticationDetails.CurrentUser.user_name_default;
                this.ticket_action_time_edit = UnixTimestamp.Now;
                // This runs before base.OnSaving, so the ticket's saves happen first, and a
                // failure there stops this method before the base hook is reached.
                this._updateTicket();
            }

            // Called last so the base hook sees the final coordinates, user, time and any values
            // changed above.
            base.OnSaving();
        }

        /// <summary>
        /// Saves the ticket up to twice: once after a status change and once after the action
        /// columns are written. For example, status "OK" with if_ok id 5 sets the ticket's status
        /// id to 5 and saves, then writes the two action columns and saves again. Status "" or any
        /// other text skips straight to the second save.
        /// </summary>
        private void _updateTicket()
        {
            switch (this.ticket_action_status)
            {
                case "OK":
                    // An id of zero or less means no status change, and the ticket keeps its
                    // current status id.
                    if (this.ticket_action_set_ticket_status_id_if_ok > 0)
                    {
                        this._ticket.ticket_issue_ticket_status_id = this.ticket_action_set_ticket_status_id_if_ok;
                        this._ticket.Save();
                    }
                    break;
                case "NOT OK":
                    // Same rule as the OK case, but it uses the NOT OK target id.
                    if (this.ticket_action_set_ticket_status_id_if_notok > 0)
                    {
                        this._ticket.ticket_issue_ticket_status_id = this.ticket_action_set_ticket_status_id_if_notok;
                        this._ticket.Save();
                    }
                    break;
                // Any other status, including an empty string, changes no ticket status but still
                // reaches the column writes below.
                default:
                    break;
            }
            // The ticket column name is built from the action type: lower-cased with "-" turned
            // into "_", so type "PHOTO-AFTER" writes "ticket_issue_action_time_photo_after". A type with
            // no matching column on the ticket is not checked here, so every type value needs a
            // counterpart there.
            this._ticket.SetPropertyValue<UnixTimestamp>("ticket_issue_action_time_" + this.ticket_action_type.Replace("-", "_").ToLower(), UnixTimestamp.Now);
            // The status column follows the same rule with the action type, so type "PHOTO-AFTER"
            // writes "ticket_issue_action_status_photo_after". The value stored is the unmodified status
            // string.
            this._ticket.SetPropertyValue<string>("ticket_issue_action_status_" + this.ticket_action_type.Replace("-", "_").ToLower(), this.ticket_action_status);
            // This save always runs, whatever the status, so every action save with a ticket
            // writes the ticket at least once.
            this._ticket.Save();
        }
    }

    /// <summary>
    /// Registers the table name and model type, then one mapping per column. Each name and type
    /// must match the Column attribute and property type on TicketActionModel, or loading and
    /// saving would disagree with the model.
    /// </summary>
    public sealed class TicketActionTable : ALVITIA.DatabaseSchema.Table
    {
        public TicketActionTable() : base("ticket_action", typeof(TicketActionModel))
        {
            base.AddMapping("ticket_action_attempt", typeof(int));
            base.AddMapping("ticket_action_command", typeof(string));
            base.AddMapping("ticket_action_comment", typeof(string));
            base.AddMapping("ticket_action_comment_is_required", typeof(uint));
            base.AddMapping("ticket_action_file_guid", typeof(string));
            base.AddMapping("ticket_action_file_guids", typeof(string));
            base.AddMapping("ticket_action_fms_survey_action_id", typeof(ALVITIA.Standard.RowIdentifier));
            base.AddMapping("ticket_action_fms_survey_id", typeof(ALVITIA.Standard.RowIdentifier));
            base.AddMapping("ticket_action_geo_lat", typeof(double));
            base.AddMapping("ticket_action_geo_lng", typeof(double));
            base.AddMapping("ticket_action_group", typeof(string));
            base.AddMapping("ticket_action_index", typeof(int));
            base.AddMapping("ticket_action_is_required", typeof(uint));
            base.AddMapping("ticket_action_photo_is_required", typeof(uint));
            base.AddMapping("ticket_action_set_ticket_status_id_if_notok", typeof(ALVITIA.Standard.RowIdentifier));
            base.AddMapping("ticket_action_set_ticket_status_id_if_ok", typeof(ALVITIA.Standard.RowIdentifier));
            // The third argument is true only for this column, matching the Indexed attribute on
            // ticket_action_shop_id.
            base.AddMapping("ticket_action_shop_id", typeof(ALVITIA.Standard.RowIdentifier), true);
            base.AddMapping("ticket_action_status", typeof(string));
            base.AddMapping("ticket_action_ticket_issue_id", typeof(ALVITIA.Standard.RowIdentifier));
            base.AddMapping("ticket_action_ticket_type_issue_id", typeof(ALVITIA.Standard.RowIdentifier));
            base.AddMapping("ticket_action_time_edit", typeof(UnixTimestamp));
            base.AddMapping("ticket_action_title", typeof(string));
            // This type column supplies the suffix that _updateTicket uses to build ticket column
            // names, so its values must match columns that exist on the ticket.
            base.AddMapping("ticket_action_type", typeof(string));
            base.AddMapping("ticket_action_type_material_id", typeof(ALVITIA.Standard.RowIdentifier));
            base.AddMapping("ticket_action_type_postool_id", typeof(ALVITIA.Standard.RowIdentifier));
            base.AddMapping("ticket_action_type_product_id", typeof(ALVITIA.Standard.RowIdentifier));
            base.AddMapping("ticket_action_user_id", typeof(ALVITIA.Standard.RowIdentifier));
            base.AddMapping("ticket_action_user_name", typeof(string));
        }
    }
}
