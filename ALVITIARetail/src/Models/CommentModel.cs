/*
 * Maps one row of the "comment" table and exposes it through IComment. A comment is attached to
 * any entity by storing that entity's table name, row id and column. CreateNew fills those links,
 * the current user and both timestamps in one step. GetUser then resolves comment_user_id back to
 * a user row. The explicit IComment members give the display extensions an id, a date, an author
 * guid and a text without exposing the column names.
 */
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Framework.Localization.Extensions;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
namespace ALVITIA.Models
{

	[Table("comment")]
	public sealed partial class CommentModel : Model<CommentTable>, IComment
	{
		/// <summary>
		/// Creates a new row through TableInstance.Create for the given server. It sets the author
		/// guid and the author id from the authenticated current user, picking the id entry keyed
		/// by server_id. Both the created and modified time are set to the current UnixTimestamp.
		/// </summary>
		public static CommentModel CreateNew(Wrapper wrapper, ServerIdentifier server_id, string table_name, RowIdentifier entity_id, string entity_column)
		{
			return new CommentModel(TableInstance.Create(wrapper, server_id))
			{
				comment_entity_table = table_name,
				comment_entity_id = entity_id,
				comment_entity_column = entity_column,
				comment_user_guid = wrapper.AuthenticationDetails.CurrentUser.user_guid,
				comment_user_id = wrapper.AuthenticationDetails.CurrentUser.user_ids[() => server_id],
				comment_time_created = UnixTimestamp.Now,
				comment_time_modified = UnixTimestamp.Now,
			};
		}

		/// <summary>
		/// A comment that holds only whitespace counts as empty. comment_text never yields null
		/// because its getter falls back to an empty string.
		/// </summary>
		public bool IsEmpty
		{
			get { return string.IsNullOrWhiteSpace(comment_text); }
		}

		#region IComment

		RowIdentifier IComment._id { get { return id; } }

		/// <summary>
		/// Uses comment_time_created when it is set and falls back to the row's ctime otherwise.
		/// Rows without an explicit creation time therefore still show a date.
		/// </summary>
		UnixTimestamp IComment.date { get { return comment_time_created.IsNotNull() ? comment_time_created : ctime; } }

		string IComment.user_guid { get { return comment_user_guid; } }

		string IComment.text { get { return comment_text; } }

		#endregion

		/****************************************
		 * Constructor for TableInstance
		 * DO NOT USE FOR ANYTHING ELSE
		 * USE TableInstance.GetRow() INSTEAD!
		 ****************************************/
		public CommentModel(ModelParameters parameters) : base(parameters) { }

		/****************************************
		 * Temporary Constructor for Serialization
		 * DO NOT USE FOR ANYTHING ELSE
		 ****************************************/
		[JsonConstructor]
		private CommentModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters() { Mode = ModelCreationMode.JSON, server_id = server_id, id = id }) {
		}

		/****************************************
		 * Temporary Constructor for designer support
		 * DO NOT USE FOR ANYTHING ELSE
		 ****************************************/
		private CommentModel() : base(new ModelParameters() { Mode = ModelCreationMode.DESIGNER }) {
		}

		/// <summary>
		/// Returns null when GetRelated gives no list or an empty list. Otherwise it returns the
		/// first user related through comment_user_id.
		/// </summary>
		public UserModel GetUser()
		{
			var list = GetRelated<UserModel>(comment_user_id);
			if (list == null) {
				return null;
			}
			return list.FirstOrDefault();
		}

		[Column("comment_entity_column"), JsonProperty("comment_entity_column")]
		public string comment_entity_column
		{
			get { return GetPropertyValue<string>(8287173450862027446) ?? string.Empty; }
			set { SetPropertyValue(8287173450862027446, value); }
		}

		/// <summary>
		/// Indexed marks this column for indexing, which fits lookups of all comments for one
		/// entity row.
		/// </summary>
		[Column("comment_entity_id"), JsonProperty("comment_entity_id"), Indexed]
		public RowIdentifier comment_entity_id
		{
			get { return GetPropertyValue<RowIdentifier>(-4831394823104780712); }
			set { SetPropertyValue(-4831394823104780712, value); }
		}

		[Column("comment_entity_table"), JsonProperty("comment_entity_table")]
		public string comment_entity_table
		{
			get { return GetPropertyValue<string>(7058912290517766741) ?? string.Empty; }
			set { SetPropertyValue(7058912290517766741, value); }
		}

		[Column("comment_text"), JsonProperty("comment_text")]
		public string comment_text
		{
			get { return GetPropertyValue<string>(196319731963249403) ?? string.Empty; }
			set { SetPropertyValue(196319731963249403, value); }
		}

		/// <summary>
		/// The creation time feeds IComment.date; CreateNew sets it together with
		/// comment_time_modified.
		/// </summary>
		[Column("comment_time_created"), JsonProperty("comment_time_created"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp comment_time_created
		{
			get { return GetPropertyValue<UnixTimestamp>(-932115918785073041); }
			set { SetPropertyValue(-932115918785073041, value); }
		}

		[Column("comment_time_modified"), JsonProperty("comment_time_modified"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp comment_time_modified
		{
			get { return GetPropertyValue<UnixTimestamp>(-1981002526435792074); }
			set { SetPropertyValue(-1981002526435792074, value); }
		}

		[Column("comment_user_guid"), JsonProperty("comment_user_guid")]
		public string comment_user_guid
		{
			get { return GetPropertyValue<string>(664532085568591517) ?? string.Empty; }
			set { SetPropertyValue(664532085568591517, value); }
		}

		/// <summary>
		/// The per-server user row id, which GetUser resolves. comment_user_guid identifies the
		/// same author independently of the server.
		/// </summary>
		[Column("comment_user_id"), JsonProperty("comment_user_id"), Indexed]
		public RowIdentifier comment_user_id
		{
			get { return GetPropertyValue<RowIdentifier>(5460389304747661676); }
			set { SetPropertyValue(5460389304747661676, value); }
		}

	}

}
