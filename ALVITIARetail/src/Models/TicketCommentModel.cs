/*
 * Maps one row of the ticket_comment table to a model object and back. TicketCommentModel keeps
 * each column in the base model's property store, read and written through GetPropertyValue and
 * SetPropertyValue under a fixed PropertyNameHash key per column. TicketCommentTable registers the
 * same column names and types with the base Table, so both classes describe one schema. The issue,
 * user and field id columns are resolved through GetRelated when asked for. The header text joins
 * the formatted user and the local creation time, and the IFormCommentModel members forward to the
 * class's own text and header members.
 */
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
using ALVITIA.Standard.JsonConverters;

namespace ALVITIA.Models
{
    /// <summary>
    /// This table name must stay equal to the one TicketCommentTable passes to its base
    /// constructor, since both tie this model to ticket_comment.
    /// </summary>
    [TableAttribute("ticket_comment")]
    public sealed class TicketCommentModel : Model<TicketCommentTable>, IFormCommentModel
    {
        //Creator constructor
        public TicketCommentModel(ModelParameters parameters) : base(parameters) { }

        //Empty constructor, e.g for DataModelFromType (and it is private in case we have a from json construct
        private TicketCommentModel() : base(new ModelParameters() { Mode = ModelCreationMode.DataModel }) { }

        //From JSON creation constructor
        [JsonConstructor]
        private TicketCommentModel([JsonProperty("server_id")]ServerIdentifier server_id, [JsonProperty("id")]RowIdentifier id) : base(new ModelParameters() { Mode = ModelCreationMode.FromLocalOrServer, server_id = server_id, id = id }) { }

        /// <summary>
        /// Returns the Ticket Issue this Model is associated to
        /// </summary>
        public TicketIssueModel GetTicketIssue()
        {
            // GetRelated is given the stored issue id. The ?. returns null instead of throwing
            // when GetRelated yields null, and FirstOrDefault returns null when nothing matches.
            // When several rows match, only the first is returned.
            return GetRelated<TicketIssueModel>(ticket_comment_ticket_issue_id)
                ?.FirstOrDefault();
        }

        /// <summary>
        /// Returns the User this Model is associated to
        /// </summary>
        public UserModel GetUser()
        {
            // Same lookup pattern keyed by the user id column. Null means GetRelated gave null or
            // an empty result.
            return GetRelated<UserModel>(ticket_comment_user_id)
                ?.FirstOrDefault();
        }

        /// <summary>
        /// Returns the Ticket Field this Model is associated to
        /// </summary>
        public TicketFieldModel GetTicketField()
        {
            // Same pattern for the field id column, so callers must handle a null result here too.
            return GetRelated<TicketFieldModel>(ticket_comment_ticket_field_id)
                ?.FirstOrDefault();
        }

        /// <summary>
        /// The column name and the JSON key are the same string, so one field serves both the
        /// database and JSON. Renaming one without the other splits them.
        /// </summary>
        [ColumnAttribute("ticket_comment_text")]
        [JsonProperty("ticket_comment_text")]
        public string ticket_comment_text { 
            // A null stored value reads back as an empty string. The setter stores the value
            // unchanged, so assigning null and then reading gives "".
            get { return GetPropertyValue<string>((PropertyNameHash)7494983765379324547L) ?? string.Empty; }
            // The setter must use exactly the same key literal as the getter. If they differ, a
            // value written here is not the value read back.
            set { SetPropertyValue<string>((PropertyNameHash)7494983765379324547L, value); }
        }

        [ColumnAttribute("ticket_comment_ticket_field_id")]
        [JsonProperty("ticket_comment_ticket_field_id")]
        public RowIdentifier ticket_comment_ticket_field_id { 
            // The negative key literal is cast inside unchecked, so the conversion runs without
            // overflow checking.
            get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8411316574892177477L))); }
            set { SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8411316574892177477L)), value); }
        }

        /// <summary>
        /// The issue id is the value GetTicketIssue hands to GetRelated.
        /// </summary>
        [ColumnAttribute("ticket_comment_ticket_issue_id")]
        [JsonProperty("ticket_comment_ticket_issue_id")]
        public RowIdentifier ticket_comment_ticket_issue_id { 
            get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8931928704342103647L))); }
            set { SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8931928704342103647L)), value); }
        }

        /// <summary>
        /// UnixTimestampWrittenOutConverter decides how this timestamp is written to and read from
        /// JSON, in place of default serialization.
        /// </summary>
        [ColumnAttribute("ticket_comment_time_created")]
        [JsonProperty("ticket_comment_time_created")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp ticket_comment_time_created { 
            // GetHeaderCellText formats this value in local time for the second header line.
            get { return GetPropertyValue<UnixTimestamp>((PropertyNameHash)4323041086098067216L); }
            set { SetPropertyValue<UnixTimestamp>((PropertyNameHash)4323041086098067216L, value); }
        }

        [ColumnAttribute("ticket_comment_time_modified")]
        [JsonProperty("ticket_comment_time_modified")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp ticket_comment_time_modified { 
            get { return GetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-7397916783409855470L))); }
            set { SetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-7397916783409855470L)), value); }
        }

        /// <summary>
        /// The user id is read both by GetUser and by GetHeaderCellText, which passes it to
        /// UserService.
        /// </summary>
        [ColumnAttribute("ticket_comment_user_id")]
        [JsonProperty("ticket_comment_user_id")]
        public RowIdentifier ticket_comment_user_id { 
            get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-1746029463004360987L))); }
            set { SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-1746029463004360987L)), value); }
        }

        /// <summary>
        /// Returns text for the header on this comment
        /// </summary>
        public string GetHeaderCellText()
        {
            // UserService is fetched from the wrapper on each call. Nothing is cached on the
            // model.
            var userService = Wrapper.Get<UserService>();
            // The user is looked up through the service by server_id and the stored user id, not
            // through GetUser and GetRelated.
            var user = userService.GetById(server_id, ticket_comment_user_id);
            // The LONG format is used, with an empty string as the second argument.
            var userFormatted = userService.FormatUser(user, string.Empty, UserFormatType.LONG);


            // The result is two lines joined by "\n": the formatted user on top and the creation
            // time in local time below, e.g. "<user>\n<local time>".
            return userFormatted + "\n" + ticket_comment_time_created.FormatLocal();
        }

        //Classes that implements IFormCommentModel implements a comment_text
        string IFormCommentModel.comment_text => ticket_comment_text;

        //Classes that implements IFormCommentModel implements a own GetHeaderCellText method
        string IFormCommentModel.GetHeaderCellText() => GetHeaderCellText();
    }

    /// <summary>
    /// Declares the ticket_comment schema for the base Table and links it to TicketCommentModel by
    /// type.
    /// </summary>
    public sealed class TicketCommentTable : Table
    {
        public TicketCommentTable() : base("ticket_comment", typeof(TicketCommentModel))
        {
            // Each mapping name and type must match a ColumnAttribute and its property type on the
            // model. For example, ticket_comment_text is string in both places.
            AddMapping("ticket_comment_text", typeof(string));
            AddMapping("ticket_comment_ticket_field_id", typeof(RowIdentifier));
            AddMapping("ticket_comment_ticket_issue_id", typeof(RowIdentifier));
            AddMapping("ticket_comment_time_created", typeof(UnixTimestamp));
            AddMapping("ticket_comment_time_modified", typeof(UnixTimestamp));
            // Six mappings here match the six column properties on the model. Adding a column
            // means adding it in both places.
            AddMapping("ticket_comment_user_id", typeof(RowIdentifier));
        }
    }
}
