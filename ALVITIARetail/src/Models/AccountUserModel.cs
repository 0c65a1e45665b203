/*
 * Maps one row of the account_user table to typed properties and turns it into a server-specific
 * user for the rest of the program. Each property reads and writes the base model's property store
 * under its own fixed numeric key, and text properties read as empty strings when unset.
 * ToStandardUser returns a user only when the model's server is a Server. It splits the
 * comma-delimited role, group and team columns into lowercase lists and copies the name aliases
 * and both password hashes into arrays. The two uint properties use UnsignedIntConverter for JSON.
 * The three constructors cover explicit parameters, a default-mode instance, and JSON
 * deserialization that restores the server and row identifiers.
 */
using System;
using ALVITIA.DatabaseSchema;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.Standard.Search;
using Newtonsoft.Json;

namespace ALVITIA.Models {
	/// <summary>
	/// Binds the model to the account_user table name, and the generic base is parameterised with
	/// AccountUserTable.
	/// </summary>
	[Table("account_user")]
	public sealed class AccountUserModel : Model<AccountUserTable> {
		/// <summary>
		/// Builds a ServerSpecificUser from the current column values and returns null instead when
		/// no Server can be obtained. The result is a new object, so later changes to this model do
		/// not appear in a user that was already built.
		/// </summary>
		public IServerSpecificUser? ToStandardUser() {
			// The type pattern fails both when GetServer returns null and when it returns some
			// other implementation, so either case falls through to the null return.
			if (this.GetServer() is var server && server is Server) {
				// The user keeps the same server identifier as this row, so code holding the user
				// can tell which server it came from.
				var server_identifier = this.server_id;
				var tenant_id = server.TenantId;
				
				// Roles, groups and teams share one pipeline: an empty column gives an empty list,
				// the text is split on commas, empty pieces are dropped, and each piece is
				// lowercased without trimming. For example, "Admin,,Sales, Ops" gives ["admin",
				// "sales", " ops"]. Names and hashes are copied as fixed arrays of four and two
				// entries, and unset aliases or hashes stay in them as empty strings. Companies is
				// always a one-element array.
				var user = new ServerSpecificUser {
					server_id = server_identifier,
					user_id = this.id,
					user_guid = guid ?? string.Empty,
					user_roles =
						new[] { this.account_user_role }
						.Where(r => !string.IsNullOrEmpty(r))
						.SelectMany(r => r.Split(','))
						.Where(r => !string.IsNullOrEmpty(r))
						.Select(r => r.ToLower())
						.ToEquatableList()
					,
					
					user_companies = new[] { account_user_company ?? string.Empty },
					
					user_names = new[] {
						account_user_name,
						account_user_name_alias,
						account_user_name_alias2,
						account_user_name_alias3
					},
					
					user_pass_hashes = new[] {
						account_user_pass_hash,
						account_user_pass_hash2
					},
					
					user_email = account_user_email ?? string.Empty,
					
					user_cellphone = account_user_cellphone ?? string.Empty,
					user_phone = account_user_phone ?? string.Empty,
					
					user_first = account_user_first ?? string.Empty,
					user_last = account_user_last ?? string.Empty,
					user_pseudonym = account_user_pseudonym ?? string.Empty,
					
					user_groups =
						new[] { this.account_user_group }
						.Where(r => !string.IsNullOrEmpty(r))
						.SelectMany(r => r.Split(','))
						.Where(r => !string.IsNullOrEmpty(r))
						.Select(r => r.ToLower())
						.ToEquatableList()
					,
					user_teams =
						new[] { account_user_team }
						.Where(r => !string.IsNullOrEmpty(r))
						.SelectMany(r => r.Split(','))
						.Where(r => !string.IsNullOrEmpty(r))
						.Select(r => r.ToLower())
						.ToEquatableList()
					,
					
					user_addr_street = account_user_addr_street ?? string.Empty,
					user_addr_zip = account_user_addr_zip ?? string.Empty,
					user_addr_city = account_user_addr_city ?? string.Empty
				};
				
				// Every text field above is non-null because the getters already fall back to
				// string.Empty, and the ?? guards add the same default a second time.
				return user;
			}
			
			// Reached only when the server check fails, so callers must handle a null user.
			return null;
		}
		
		/// <summary>
		/// The nameof labels follow property renames automatically, while the id and guid labels
		/// are fixed text.
		/// </summary>
		public override string ToString() {
			// The text shows only whether a password hash is set, never the hash itself; contact
			// data is included, so anything logging this string records it as well.
			return $"[{nameof(AccountUserModel)}: account_user_id={id}, account_user_guid={guid}, {nameof(account_user_role)}={account_user_role}, {nameof(account_user_company)}={account_user_company}, {nameof(account_user_name)}={account_user_name}, {nameof(account_user_pass_hash)}={(string.IsNullOrEmpty(account_user_pass_hash) ? string.Empty : "***")}, {nameof(account_user_email)}={account_user_email}, {nameof(account_user_phone)}={account_user_phone}, {nameof(account_user_cellphone)}={account_user_cellphone}, {nameof(account_user_first)}={account_user_first}, {nameof(account_user_last)}={account_user_last}, {nameof(account_user_pseudonym)}={account_user_pseudonym}]";
		}
		
		/// <summary>
		/// Used when the caller supplies the full creation parameters itself.
		/// </summary>
		public AccountUserModel(DatabaseSchema.ModelParameters parameters) : base(parameters) { }
		/// <summary>
		/// The private parameterless constructor creates an instance in Default mode with no server
		/// or row identifiers set.
		/// </summary>
		private AccountUserModel() : base(new DatabaseSchema.ModelParameters { Mode = ModelCreationMode.Default }) { }
		
		/// <summary>
		/// Newtonsoft calls this constructor when deserializing, passing the server_id and id taken
		/// from the JSON. This creates the model in Server mode bound to that row before the
		/// remaining properties are assigned.
		/// </summary>
		[JsonConstructor]
		private AccountUserModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new DatabaseSchema.ModelParameters { Mode = ModelCreationMode.Server, server_id = server_id, id = id }) { }

		/// <summary>
		/// City
		/// </summary>
		[Column("account_user_addr_city")]
		[JsonProperty("account_user_addr_city")]
		public string account_user_addr_city { get => GetPropertyValue<string>(-3681807680089254916) ?? string.Empty; set => SetPropertyValue<string>(-3681807680089254916, value); }

		/// <summary>
		/// Street address
		/// </summary>
		[Column("account_user_addr_street")]
		[JsonProperty("account_user_addr_street")]
		public string account_user_addr_street { get => GetPropertyValue<string>(8197130329838004158) ?? string.Empty; set => SetPropertyValue<string>(8197130329838004158, value); }

		/// <summary>
		/// Zip code
		/// </summary>
		[Column("account_user_addr_zip")]
		[JsonProperty("account_user_addr_zip")]
		public string account_user_addr_zip { get => GetPropertyValue<string>(-1393788413548240756) ?? string.Empty; set => SetPropertyValue<string>(-1393788413548240756, value); }

		/// <summary>
		/// Cellphone
		/// </summary>
		[Column("account_user_cellphone")]
		[JsonProperty("account_user_cellphone")]
		public string account_user_cellphone { get => GetPropertyValue<string>(-3272083946232828855) ?? string.Empty; set => SetPropertyValue<string>(-3272083946232828855, value); }
		/// <summary>
		/// Company
		/// </summary>
		[Column("account_user_company")]
		[JsonProperty("account_user_company")]
		public string account_user_company { get => GetPropertyValue<string>(7217134544916407660) ?? string.Empty; set => SetPropertyValue<string>(7217134544916407660, value); }
		/// <summary>
		/// Email address
		/// </summary>
		[Column("account_user_email")]
		[JsonProperty("account_user_email")]
		public string account_user_email { get => GetPropertyValue<string>(-4946586687900821335) ?? string.Empty; set => SetPropertyValue<string>(-4946586687900821335, value); }
		/// <summary>
		/// First name
		/// </summary>
		[Column("account_user_first")]
		[JsonProperty("account_user_first")]
		public string account_user_first { get => GetPropertyValue<string>(5746437675581616166) ?? string.Empty; set => SetPropertyValue<string>(5746437675581616166, value); }
		/// <summary>
		/// Assigned groups with ',' as delimiter
		/// </summary>
		[Column("account_user_group")]
		[JsonProperty("account_user_group")]
		public string account_user_group { get => GetPropertyValue<string>(1726183871767173544) ?? string.Empty; set => SetPropertyValue<string>(1726183871767173544, value); }
		/// <summary>
		/// If above 0, this indicates that the user is logged-out from the APP automatically after X minutes of inactivity.  This value overrides global value.
		/// </summary>
		[Column("account_user_inactivity_timeout_app")]
		[JsonProperty("account_user_inactivity_timeout_app")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint account_user_inactivity_timeout_app { get => GetPropertyValue<uint>(-9083566295953248287); set => SetPropertyValue<uint>(-9083566295953248287, value); }
		/// <summary>
		/// Last name
		/// </summary>
		[Column("account_user_last")]
		[JsonProperty("account_user_last")]
		public string account_user_last { get => GetPropertyValue<string>(6139030130361517685) ?? string.Empty; set => SetPropertyValue<string>(6139030130361517685, value); }
		/// <summary>
		/// Account name/Login name
		/// </summary>
		[Column("account_user_name")]
		[JsonProperty("account_user_name")]
		[Indexed]
		public string account_user_name { get => GetPropertyValue<string>(-8528970013657995463) ?? string.Empty; set => SetPropertyValue<string>(-8528970013657995463, value); }
		/// <summary>
		/// To support alternative naming.
		/// </summary>
		[Column("account_user_name_alias")]
		[JsonProperty("account_user_name_alias")]
		[Indexed]
		public string account_user_name_alias { get => GetPropertyValue<string>(-6402441385227254825) ?? string.Empty; set => SetPropertyValue<string>(-6402441385227254825, value); }
		/// <summary>
		/// To support alternative naming.
		/// </summary>
		[Column("account_user_name_alias2")]
		[JsonProperty("account_user_name_alias2")]
		[Indexed]
		public string account_user_name_alias2 { get => GetPropertyValue<string>(5498731084311847045) ?? string.Empty; set => SetPropertyValue<string>(5498731084311847045, value); }
		/// <summary>
		/// To support alternative naming.
		/// </summary>
		[Column("account_user_name_alias3")]
		[JsonProperty("account_user_name_alias3")]
		[Indexed]
		public string account_user_name_alias3 { get => GetPropertyValue<string>(4573518948158953422) ?? string.Empty; set => SetPropertyValue<string>(4573518948158953422, value); }
		/// <summary>
		/// Hash
		/// </summary>
		[Column("account_user_pass_hash")]
		[JsonProperty("account_user_pass_hash")]
		public string account_user_pass_hash { get => GetPropertyValue<string>(73435511994328432) ?? string.Empty; set => SetPropertyValue<string>(73435511994328432, value); }
		/// <summary>
		/// Hash2 (for different backend, apps, and websites - optionally set by account profile)
		/// </summary>
		[Column("account_user_pass_hash2")]
		[JsonProperty("account_user_pass_hash2")]
		public string account_user_pass_hash2 { get => GetPropertyValue<string>(7950155862848497413) ?? string.Empty; set => SetPropertyValue<string>(7950155862848497413, value); }
		/// <summary>
		/// Expire at the first login
		/// </summary>
		[Column("account_user_pass_is_expired")]
		[JsonProperty("account_user_pass_is_expired")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint account_user_pass_is_expired { get => GetPropertyValue<uint>(5227929818187606418); set => SetPropertyValue<uint>(5227929818187606418, value); }
		/// <summary>
		/// Phone
		/// </summary>
		[Column("account_user_phone")]
		[JsonProperty("account_user_phone")]
		public string account_user_phone { get => GetPropertyValue<string>(7839069982592400395) ?? string.Empty; set => SetPropertyValue<string>(7839069982592400395, value); }
		/// <summary>
		/// Pseudonym
		/// </summary>
		[Column("account_user_pseudonym")]
		[JsonProperty("account_user_pseudonym")]
		public string account_user_pseudonym { get => GetPropertyValue<string>(-6750652562829273475) ?? string.Empty; set => SetPropertyValue<string>(-6750652562829273475, value); }
		/// <summary>
		/// Assigned roles with ',' as delimiter
		/// </summary>
		[Column("account_user_role")]
		[JsonProperty("account_user_role")]
		public string account_user_role { get => GetPropertyValue<string>(481427828909268816) ?? string.Empty; set => SetPropertyValue<string>(481427828909268816, value); }
		/// <summary>
		/// Assigned teams with ',' as delimiter
		/// </summary>
		[Column("account_user_team")]
		[JsonProperty("account_user_team")]
		public string account_user_team { get => GetPropertyValue<string>(-4107991285417567837) ?? string.Empty; set => SetPropertyValue<string>(-4107991285417567837, value); }
	}
}
