/*
 * Maps one row of the request_user table, which holds a notification flag and a user reference,
 * and loads the referenced user through GetRelated. Values live in the base model under fixed
 * PropertyNameHash keys. Json.NET rebuilds the model through the private constructor from
 * server_id and id in Existing mode.
 */
using System.Linq;
using Newtonsoft.Json;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;

namespace ALVITIA.Models
{
	[ALVITIA.Standard.Attributes.Table("request_user")]
	public sealed class RequestUserModel : Model<RequestUserTable>
	{
		#region Constructors

		public RequestUserModel(ModelParameters parameters)
				: base(parameters)
		{ }

		private RequestUserModel()
				: base(new ModelParameters() { Mode = ModelCreationMode.New } )
		{ }

		[JsonConstructor]
		private RequestUserModel([JsonProperty(nameof(server_id))]ServerIdentifier server_id, [JsonProperty(nameof(id))]RowIdentifier id)
				: base(new ModelParameters() { Mode = ModelCreationMode.Existing, server_id = server_id, id = id } )
		{ }

		#endregion



		#region Methods

		public UserModel GetUser()
		{
			// Gives null when GetRelated returns null or finds no row for request_user_user_id.
			return GetRelated<UserModel>(this.request_user_user_id)?.FirstOrDefault();
		}

		#endregion



		#region Table columns

		[JsonProperty("request_user_has_request_notifications")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		[Column("request_user_has_request_notifications")]
		public uint request_user_has_request_notifications
		{
			// The flag is a uint serialized through UnsignedIntConverter.
			get { return GetPropertyValue<uint>((PropertyNameHash)6359592469108988325L); }
			set { SetPropertyValue((PropertyNameHash)6359592469108988325L, value); }
		}

		[JsonProperty("request_user_user_id")]
		[Column("request_user_user_id")]
		public RowIdentifier request_user_user_id
		{
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)7386012801143235517L); }
			set { SetPropertyValue((PropertyNameHash)7386012801143235517L, value); }
		}

		#endregion
	};
}
