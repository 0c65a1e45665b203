/*
 * Maps rows of the ticket_user table, each holding a user id and a ticket-notification flag. Both
 * values are stored through hashed base-model properties. GetUser resolves the linked UserModel
 * through GetRelated, and TicketUserTable registers the two columns under the same table name.
 */
using System;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Serialization;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	[Serializable, Table("ticket_user")]
	public sealed class TicketUserModel
		: Model<TicketUserTable>
	{
		public TicketUserModel(ModelParameters parameters)
			: base(parameters)
		{}

		#region Private Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Model"/> class for mock creation.
		/// </summary>
		private TicketUserModel()
			: base(new ModelParameters { Mode = ModelCreationMode.Mock})
		{}

		/// <summary>
		/// Called by Json conversion
		/// </summary>
		[JsonConstructor]
		private TicketUserModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id)
			: base(new ModelParameters { Mode = ModelCreationMode.Deserialized, server_id = server_id, id = id })
		{}

		#endregion Private Constructors
			
		/// <summary>
		/// Get the related value for ticket_user_user_id.
		/// </summary>
		public UserModel GetUser()
		{
			// Returns null when GetRelated gives null or an empty sequence, and only the first
			// user when several rows match.
			var models = GetRelated<UserModel>(ticket_user_user_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}

		/// <summary>
		/// Property "ticket_user_has_ticket_notifications".
		/// </summary>
		[Column("ticket_user_has_ticket_notifications")]
		[JsonProperty("ticket_user_has_ticket_notifications")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public new UInt32 ticket_user_has_ticket_notifications
		{
			// The flag is a UInt32 rather than a bool, stored under a hash constant that the
			// getter and setter must share. The converter attribute handles its JSON form.
			get { return GetPropertyValue<UInt32>((PropertyNameHash) 868422184109712882); }
			set { SetPropertyValue<UInt32>((PropertyNameHash) 868422184109712882, value); }
		}
		/// <summary>
		/// Property "ticket_user_user_id".
		/// </summary>
		[Column("ticket_user_user_id")]
		[JsonProperty("ticket_user_user_id")]
		public new RowIdentifier ticket_user_user_id
		{
			// GetUser passes this id to GetRelated, so changing it changes which user GetUser
			// returns.
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)(-8541953487809264047)); }
			set { SetPropertyValue<RowIdentifier>((PropertyNameHash)(-8541953487809264047), value); }
		}
	}

	public sealed class TicketUserTable:
		Table
	{
		/// <summary>
		/// Registers the same two columns as TicketUserModel, with types matching the properties.
		/// </summary>
		public TicketUserTable()
			: base("ticket_user", typeof(TicketUserModel))
		{
			AddMapping("ticket_user_has_ticket_notifications", typeof(uint));
			AddMapping("ticket_user_user_id", typeof(RowIdentifier));
		}
	}
}
