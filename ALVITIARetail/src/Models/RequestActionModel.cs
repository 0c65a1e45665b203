/*
 * Models one action step of a request issue in the "request_action" table: its type, status,
 * title, command, required flags, location, editing user and links to shops, users, surveys, type
 * lists and tickets. Load runs Validate after the base load, so DRIVE, DONE and PHOTO actions get
 * translated titles and commands. OnSaving first stores the current location or requests a
 * geotracking reading. If SetRequest has given it a request issue, it then stamps the user, user
 * name and edit time and pushes the result to that issue through _updateRequest. A request issue
 * is only updated when SetRequest is called before the save, since _request is never filled from
 * the stored request_action_request_issue_id. RequestActionTable registers every column and its
 * type with the base Table.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Extensions;
using ALVITIA.Framework;
using ALVITIA.Json;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    [Table("request_action")]
    public sealed class RequestActionModel : Model<RequestActionTable>
    {
        /// <summary>
        /// This holds the request issue that OnSaving stamps and updates. Only SetRequest assigns
        /// it, and JsonIgnore keeps it out of serialization. While it is null, saving skips the
        /// user stamping and every write to the request.
        /// </summary>
        [JsonIgnore]
        private RequestIssueModel _request;

        public RequestActionModel(ModelParameters parameters) : base(parameters) { }

        /// <summary>
        /// The parameterless constructor builds a temporary model, not one bound to a server row.
        /// </summary>
        private RequestActionModel() : base(new ModelParameters() { Mode = ModelCreationMode.CreateTemporary }) { }

        /// <summary>
        /// Newtonsoft uses this constructor when deserializing, so a JSON object with server_id and
        /// id yields a model in CreateFromServer mode for that row.
        /// </summary>
        [JsonConstructor]
        private RequestActionModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters() { Mode = ModelCreationMode.CreateFromServer, server_id = server_id, id = id }) { }

        /// <summary>
        /// Each Get method below passes one foreign-key column to GetRelated. A null list gives
        /// null, and an empty list gives null through FirstOrDefault, so callers must check the
        /// result.
        /// </summary>
        public ShopModel GetShop()
        {
            IReadOnlyList<ShopModel> related = GetRelated<ShopModel>(request_action_shop_id);
            if (related is null) return null;
            return related.FirstOrDefault();
        }

        public UserModel GetUser()
        {
            IReadOnlyList<UserModel> related = GetRelated<UserModel>(request_action_user_id);
            if (related is null) return null;
            return related.FirstOrDefault();
        }

        /// <summary>
        /// This follows the stored request issue id. The result is separate from _request, and
        /// OnSaving never uses it.
        /// </summary>
        public RequestIssueModel GetRequestIssue()
        {
            IReadOnlyList<RequestIssueModel> related = GetRelated<RequestIssueModel>(request_action_request_issue_id);
            if (related is null) return null;
            return related.FirstOrDefault();
        }

        public FmsSurveyModel GetFmsSurvey()
        {
            IReadOnlyList<FmsSurveyModel> related = GetRelated<FmsSurveyModel>(request_action_fms_survey_id);
            if (related is null) return null;
            return related.FirstOrDefault();
        }

        public FmsSurveyActionModel GetFmsSurveyAction()
        {
            IReadOnlyList<FmsSurveyActionModel> related = GetRelated<FmsSurveyActionModel>(request_action_fms_survey_action_id);
            if (related is null) return null;
            return related.FirstOrDefault();
        }

        /// <summary>
        /// The postool, product and material lookups use the request_action_type_*_id columns.
        /// These are distinct from request_action_type, the string that drives Validate.
        /// </summary>
        public ListTypePostoolModel GetListTypePostool()
        {
            IReadOnlyList<ListTypePostoolModel> related = GetRelated<ListTypePostoolModel>(request_action_type_postool_id);
            if (related is null) return null;
            return related.FirstOrDefault();
        }

        public ListTypeProductModel GetListTypeProduct()
        {
            IReadOnlyList<ListTypeProductModel> related = GetRelated<ListTypeProductModel>(request_action_type_product_id);
            if (related is null) return null;
            return related.FirstOrDefault();
        }

        public ListTypeMaterialModel GetListTypeMaterial()
        {
            IReadOnlyList<ListTypeMaterialModel> related = GetRelated<ListTypeMaterialModel>(request_action_type_material_id);
            if (related is null) return null;
            return related.FirstOrDefault();
        }

        public TicketListTypeIssueModel GetTicketListTypeIssue()
        {
            IReadOnlyList<TicketListTypeIssueModel> related = GetRelated<TicketListTypeIssueModel>(request_action_ticket_type_issue_id);
            if (related is null) return null;
            return related.FirstOrDefault();
        }

        public TicketIssueModel GetTicketIssue()
        {
            IReadOnlyList<TicketIssueModel> related = GetRelated<TicketIssueModel>(request_action_ticket_issue_id);
            if (related is null) return null;
            return related.FirstOrDefault();
        }

        /// <summary>
        /// The attempt count is stored as an int and written to JSON through IntConverter.
        /// </summary>
        [Column("request_action_attempt"), JsonProperty("request_action_attempt"), JsonConverter(typeof(IntConverter))]
        public int request_action_attempt
        {
            get => GetPropertyValue<int>(unchecked((PropertyNameHash)(-6846073013850871248L)));
            set => SetPropertyValue<int>(unchecked((PropertyNameHash)(-6846073013850871248L)), value);
        }

        /// <summary>
        /// Like every string property here, it reads back as an empty string when nothing is
        /// stored. Validate treats an empty or whitespace command as missing.
        /// </summary>
        [Column("request_action_command"), JsonProperty("request_action_command")]
        public string request_action_command
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-3152469207536937393L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-3152469207536937393L)), value);
        }

        [Column("request_action_comment"), JsonProperty("request_action_comment")]
        public string request_action_comment
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-8810089530503045179L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-8810089530503045179L)), value);
        }

        /// <summary>
        /// This required flag is stored as a uint, not a bool, and is serialized with
        /// UnsignedIntConverter. Nothing in this class reads it.
        /// </summary>
        [Column("request_action_comment_is_required"), JsonProperty("request_action_comment_is_required"), JsonConverter(typeof(UnsignedIntConverter))]
        public uint request_action_comment_is_required
        {
            get => GetPropertyValue<uint>((PropertyNameHash)8125518017466743066L);
            set => SetPropertyValue<uint>((PropertyNameHash)8125518017466743066L, value);
        }

        [Column("request_action_file_guid"), JsonProperty("request_action_file_guid")]
        public string request_action_file_guid
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-1470865199440768928L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-1470865199440768928L)), value);
        }

        [Column("request_action_file_guids"), JsonProperty("request_action_file_guids")]
        public string request_action_file_guids
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-3384603345571114062L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-3384603345571114062L)), value);
        }

        [Column("request_action_fms_survey_action_id"), JsonProperty("request_action_fms_survey_action_id")]
        public RowIdentifier request_action_fms_survey_action_id
        {
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)5893296300789148474L);
            set => SetPropertyValue<RowIdentifier>((PropertyNameHash)5893296300789148474L, value);
        }

        [Column("request_action_fms_survey_id"), JsonProperty("request_action_fms_survey_id")]
        public RowIdentifier request_action_fms_survey_id
        {
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)7894326747607211514L);
            set => SetPropertyValue<RowIdentifier>((PropertyNameHash)7894326747607211514L, value);
        }

        /// <summary>
        /// OnSaving writes the latitude and longitude only when the current location is accurate.
        /// Otherwise they keep whatever value they had before the save.
        /// </summary>
        [Column("request_action_geo_lat"), JsonProperty("request_action_geo_lat"), JsonConverter(typeof(DoubleConverter))]
        public double request_action_geo_lat
        {
            get => GetPropertyValue<double>((PropertyNameHash)1339450798437392571L);
            set => SetPropertyValue<double>((PropertyNameHash)1339450798437392571L, value);
        }

        [Column("request_action_geo_lng"), JsonProperty("request_action_geo_lng"), JsonConverter(typeof(DoubleConverter))]
        public double request_action_geo_lng
        {
            get => GetPropertyValue<double>(unchecked((PropertyNameHash)(-3994860020551772317L)));
            set => SetPropertyValue<double>(unchecked((PropertyNameHash)(-3994860020551772317L)), value);
        }

        [Column("request_action_group"), JsonProperty("request_action_group")]
        public string request_action_group
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-3603220770093914966L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-3603220770093914966L)), value);
        }

        [Column("request_action_index"), JsonProperty("request_action_index"), JsonConverter(typeof(IntConverter))]
        public int request_action_index
        {
            get => GetPropertyValue<int>(unchecked((PropertyNameHash)(-3615712233453207206L)));
            set => SetPropertyValue<int>(unchecked((PropertyNameHash)(-3615712233453207206L)), value);
        }

        [Column("request_action_is_required"), JsonProperty("request_action_is_required"), JsonConverter(typeof(UnsignedIntConverter))]
        public uint request_action_is_required
        {
            get => GetPropertyValue<uint>((PropertyNameHash)1035004617302528614L);
            set => SetPropertyValue<uint>((PropertyNameHash)1035004617302528614L, value);
        }

        [Column("request_action_photo_is_required"), JsonProperty("request_action_photo_is_required"), JsonConverter(typeof(UnsignedIntConverter))]
        public uint request_action_photo_is_required
        {
            get => GetPropertyValue<uint>(unchecked((PropertyNameHash)(-5196967754174532301L)));
            set => SetPropertyValue<uint>(unchecked((PropertyNameHash)(-5196967754174532301L)), value);
        }

        [Column("request_action_request_issue_id"), JsonProperty("request_action_request_issue_id")]
        public RowIdentifier request_action_request_issue_id
        {
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)782711643727635541L);
            set => SetPropertyValue<RowIdentifier>((PropertyNameHash)782711643727635541L, value);
        }

        /// <summary>
        /// _updateRequest copies this status id onto the request issue when the status is "NOT OK".
        /// An id whose long value is 0 or less leaves the issue status unchanged.
        /// </summary>
        [Column("request_action_set_request_status_id_if_notok"), JsonProperty("request_action_set_request_status_id_if_notok")]
        public RowIdentifier request_action_set_request_status_id_if_notok
        {
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)72740482548357255L);
            set => SetPropertyValue<RowIdentifier>((PropertyNameHash)72740482548357255L, value);
        }

        /// <summary>
        /// _updateRequest copies this status id onto the request issue when the status is exactly
        /// "OK". It is skipped unless its long value is greater than 0.
        /// </summary>
        [Column("request_action_set_request_status_id_if_ok"), JsonProperty("request_action_set_request_status_id_if_ok")]
        public RowIdentifier request_action_set_request_status_id_if_ok
        {
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)7353594198432168679L);
            set => SetPropertyValue<RowIdentifier>((PropertyNameHash)7353594198432168679L, value);
        }

        /// <summary>
        /// This is the only indexed column, matching the true flag in its AddMapping call in
        /// RequestActionTable.
        /// </summary>
        [Column("request_action_shop_id"), JsonProperty("request_action_shop_id"), Indexed]
        public RowIdentifier request_action_shop_id
        {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3402009879399333222L)));
            set => SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3402009879399333222L)), value);
        }

        /// <summary>
        /// _updateRequest compares this case-sensitively with "OK" and "NOT OK". Any other value,
        /// including an empty one, changes no status id, but it is still copied into the request's
        /// per-type status column.
        /// </summary>
        [Column("request_action_status"), JsonProperty("request_action_status")]
        public string request_action_status
        {
            get => GetPropertyValue<string>((PropertyNameHash)8314519386911414389L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)8314519386911414389L, value);
        }

        [Column("request_action_ticket_issue_id"), JsonProperty("request_action_ticket_issue_id")]
        public RowIdentifier request_action_ticket_issue_id
        {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3965998217966670268L)));
            set => SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3965998217966670268L)), value);
        }

        [Column("request_action_ticket_type_issue_id"), JsonProperty("request_action_ticket_type_issue_id")]
        public RowIdentifier request_action_ticket_type_issue_id
        {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-6146568828134523300L)));
            set => SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-6146568828134523300L)), value);
        }

        /// <summary>
        /// OnSaving sets this to the current time only when a request issue is attached.
        /// UnixTimestampWrittenOutConverter handles its JSON form.
        /// </summary>
        [Column("request_action_time_edit"), JsonProperty("request_action_time_edit"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp request_action_time_edit
        {
            get => GetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-4180636016882305042L)));
            set => SetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-4180636016882305042L)), value);
        }

        [Column("request_action_title"), JsonProperty("request_action_title")]
        public string request_action_title
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-7623418161118775143L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-7623418161118775143L)), value);
        }

        /// <summary>
        /// The type decides how Validate fills title and command, and it forms the column-name
        /// suffix that _updateRequest writes on the request issue.
        /// </summary>
        [Column("request_action_type"), JsonProperty("request_action_type")]
        public string request_action_type
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-8079061903418108720L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-8079061903418108720L)), value);
        }

        [Column("request_action_type_material_id"), JsonProperty("request_action_type_material_id")]
        public RowIdentifier request_action_type_material_id
        {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3477710590929596111L)));
            set => SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3477710590929596111L)), value);
        }

        [Column("request_action_type_postool_id"), JsonProperty("request_action_type_postool_id")]
        public RowIdentifier request_action_type_postool_id
        {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3603913920201340871L)));
            set => SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3603913920201340871L)), value);
        }

        [Column("request_action_type_product_id"), JsonProperty("request_action_type_product_id")]
        public RowIdentifier request_action_type_product_id
        {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-7253641481675694264L)));
            set => SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-7253641481675694264L)), value);
        }

        /// <summary>
        /// OnSaving overwrites this whenever a request is attached, using the current user's id for
        /// the request's server.
        /// </summary>
        [Column("request_action_user_id"), JsonProperty("request_action_user_id")]
        public RowIdentifier request_action_user_id
        {
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)4037310246058414559L);
            set => SetPropertyValue<RowIdentifier>((PropertyNameHash)4037310246058414559L, value);
        }

        [Column("request_action_user_name"), JsonProperty("request_action_user_name")]
        public string request_action_user_name
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-7248258128359868726L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-7248258128359868726L)), value);
        }

        /// <summary>
        /// The request attached here lets OnSaving stamp user data and update the request issue.
        /// Call it before saving, or the save leaves the request untouched.
        /// </summary>
        public void SetRequest(RequestIssueModel v)
        {
            _request = v;
        }

        /// <summary>
        /// Validate runs after every load. Loaded DRIVE and DONE actions therefore always show the
        /// translated title, whatever title was stored.
        /// </summary>
        public override void Load()
        {
            base.Load();
            Validate();
        }

        /// <summary>
        /// The type is matched case-sensitively, so "drive" matches no branch and leaves everything
        /// unchanged. DRIVE and DONE always overwrite the title but fill the command only when it
        /// is blank. PHOTO fills each field only when it is blank. For example, type "PHOTO" with
        /// title "Front shelf" and an empty command keeps the title, and the command gets the
        /// translated "#request_issue type photo".
        /// </summary>
        public void Validate()
        {
            if (request_action_type == "DRIVE")
            {
                request_action_title = "#request_issue type drive".Translate();
                if (String.IsNullOrWhiteSpace(request_action_command))
                {
                    request_action_command = "#request_issue type drive".Translate();
                }
            }
            else if (request_action_type == "DONE")
            {
                request_action_title = "#request_issue type done".Translate();
                if (String.IsNullOrWhiteSpace(request_action_command))
                {
                    request_action_command = "#request_issue type done".Translate();
                }
            }
            else if (request_action_type == "PHOTO")
            {
                if (String.IsNullOrWhiteSpace(request_action_title))
                {
                    request_action_title = "#request_issue type photo".Translate();
                }
                if (String.IsNullOrWhiteSpace(request_action_command))
                {
                    request_action_command = "#request_issue type photo".Translate();
                }
            }
        }

        public override void OnSaving()
        {
            // The location comes from the wrapper's current position, and IsAccurate decides
            // whether it is stored on this row.
            PortableLocation location = Framework.Geo.GetCurrentLocation(_wrapper);
            if (location.IsAccurate())
            {
                request_action_geo_lat = location.Latitude;
                request_action_geo_lng = location.Longitude;
            }
            else
            {
                // Without an accurate fix, the action asks the geotracking service for one
                // reading, tagged with the table name and "ON_SAVING". This save keeps the old
                // coordinates.
                GeotrackingService service = base.Wrapper.Get<GeotrackingService>();
                service.RequestSingleGeotracking(new GeotrackingReason() { TableName = "request_action", ReasonText = "ON_SAVING" });
            }

            // Everything in this block depends on SetRequest. Without a request, the user, name
            // and edit time are not updated, and _updateRequest never runs.
            if (_request != null)
            {
                // The user id is chosen from the current user's user_ids through a delegate
                // returning the request's server_id. The stored user therefore belongs to the same
                // server as the request issue.
                request_action_user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _request.server_id];
                request_action_user_name = _wrapper.AuthenticationDetails.CurrentUser.user_name_default;
                request_action_time_edit = UnixTimestamp.Now;
                // The request issue is updated and saved before base.OnSaving runs for this
                // action. Fields set above are already in place when the base save step runs.
                _updateRequest();
            }
            base.OnSaving();
        }

        private void _updateRequest()
        {
            // Only the exact strings "OK" and "NOT OK" can change the request's status id. Every
            // other status falls through to the per-type columns below.
            switch (request_action_status)
            {
                case "OK":
                    // This casts the id to long and requires it to be greater than 0. If the id is
                    // 0, the request issue status stays as it was and only the action time and
                    // status columns change.
                    if ((long)request_action_set_request_status_id_if_ok > 0)
                    {
                        _request.request_issue_request_status_id = request_action_set_request_status_id_if_ok;
                        // The request is saved here when its status changes, and saved again at
                        // the end of the method with the time and status columns.
                        _request.Save();
                    }
                    break;
                case "NOT OK":
                    if ((long)request_action_set_request_status_id_if_notok > 0)
                    {
                        _request.request_issue_request_status_id = request_action_set_request_status_id_if_notok;
                        _request.Save();
                    }
                    break;
            }
            // Builds the target property from the type, with dashes turned to underscores and
            // lowercased, so a type like "DRIVE" writes "request_issue_action_time_drive" on the
            // request. A type with no matching property on the request issue depends on how
            // SetPropertyValue treats unknown names.
            _request.SetPropertyValue<UnixTimestamp>("request_issue_action_time_" + request_action_type.Replace("-", "_").ToLower(), UnixTimestamp.Now);
            // The status column follows the same rule with the action type, so type "DRIVE" writes
            // "request_issue_action_status_drive". The value stored is the unmodified status string.
            _request.SetPropertyValue<string>("request_issue_action_status_" + request_action_type.Replace("-", "_").ToLower(), request_action_status);
            // This save stores the per-type time and status values on the request issue, whatever
            // the switch did.
            _request.Save();
        }
    }

    /// <summary>
    /// This registers each model column with its CLR type. The names must match the Column
    /// attributes on RequestActionModel for the mapping to line up.
    /// </summary>
    public sealed class RequestActionTable : Table
    {
        public RequestActionTable() : base("request_action", typeof(RequestActionModel))
        {
            AddMapping("request_action_attempt", typeof(int));
            AddMapping("request_action_command", typeof(string));
            AddMapping("request_action_comment", typeof(string));
            AddMapping("request_action_comment_is_required", typeof(uint));
            AddMapping("request_action_file_guid", typeof(string));
            AddMapping("request_action_file_guids", typeof(string));
            AddMapping("request_action_fms_survey_action_id", typeof(RowIdentifier));
            AddMapping("request_action_fms_survey_id", typeof(RowIdentifier));
            AddMapping("request_action_geo_lat", typeof(double));
            AddMapping("request_action_geo_lng", typeof(double));
            AddMapping("request_action_group", typeof(string));
            AddMapping("request_action_index", typeof(int));
            AddMapping("request_action_is_required", typeof(uint));
            AddMapping("request_action_photo_is_required", typeof(uint));
            AddMapping("request_action_request_issue_id", typeof(RowIdentifier));
            AddMapping("request_action_set_request_status_id_if_notok", typeof(RowIdentifier));
            AddMapping("request_action_set_request_status_id_if_ok", typeof(RowIdentifier));
            // The true argument marks the shop id as indexed, matching the Indexed attribute on
            // request_action_shop_id.
            AddMapping("request_action_shop_id", typeof(RowIdentifier), true);
            AddMapping("request_action_status", typeof(string));
            AddMapping("request_action_ticket_issue_id", typeof(RowIdentifier));
            AddMapping("request_action_ticket_type_issue_id", typeof(RowIdentifier));
            AddMapping("request_action_time_edit", typeof(UnixTimestamp));
            AddMapping("request_action_title", typeof(string));
            AddMapping("request_action_type", typeof(string));
            AddMapping("request_action_type_material_id", typeof(RowIdentifier));
            AddMapping("request_action_type_postool_id", typeof(RowIdentifier));
            AddMapping("request_action_type_product_id", typeof(RowIdentifier));
            AddMapping("request_action_user_id", typeof(RowIdentifier));
            AddMapping("request_action_user_name", typeof(string));
        }
    }
}
