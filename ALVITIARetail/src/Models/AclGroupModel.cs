/*
 * Maps a row of the acl_group table: a company, marked Indexed, and a comma-separated list of role
 * names that this group grants access to. Both are read as empty strings when unset. The three
 * constructors follow the other models: explicit parameters, a default-mode instance, and a JSON
 * constructor that restores the server and row identifiers.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.Standard.Search;
using Newtonsoft.Json;

namespace ALVITIA.Models {
	[Table("acl_group")]
	public sealed class AclGroupModel : Model<AclGroupTable> {
		public AclGroupModel(DatabaseSchema.ModelParameters parameters) : base(parameters) { }
		private AclGroupModel() : base(new DatabaseSchema.ModelParameters { Mode = ModelCreationMode.Default }) { }
		
		/// <summary>
		/// During deserialization this constructor creates the model in Server mode from the JSON
		/// server_id and id before the remaining properties are filled in.
		/// </summary>
		[JsonConstructor]
		private AclGroupModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new DatabaseSchema.ModelParameters { Mode = ModelCreationMode.Server, server_id = server_id, id = id }) { }

		/// <summary>
		/// Company
		/// </summary>
		[Column("user_company")]
		[JsonProperty("user_company")]
		[Indexed]
		public string user_company { get => GetPropertyValue<string>(7923635902002513519) ?? string.Empty; set => SetPropertyValue<string>(7923635902002513519, value); }
		/// <summary>
		/// Comma-seperated list of Acl applncation roles who are given access by this group
		/// </summary>
		[Column("user_role")]
		[JsonProperty("user_role")]
		public string user_role { get => GetPropertyValue<string>(-114704116403832211) ?? string.Empty; set => SetPropertyValue<string>(-114704116403832211, value); }
	}
}
