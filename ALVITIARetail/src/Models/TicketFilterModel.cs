/*
 * Models a ticket_filter row with a code, a name, a title and a reference id, all stored in the
 * base model's hash-keyed property store. GetTicketListTypeIssue follows that reference, and
 * TicketFilterTable registers the four columns with their types.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using System.Linq;

namespace ALVITIA.Models
{
	/// <summary>
	/// Ticket filter
	/// </summary>
	[Table("ticket_filter")]
	public class TicketFilterModel : Model<TicketFilterTable>
	{
		public TicketFilterModel(ModelParameters parameters) : base(parameters)
		{
		}

		private TicketFilterModel() : base(new ModelParameters { Mode = ModelCreationMode.Blank })
		{
		}
		/// <summary>
		/// Json.NET entry point: only server_id and id come in as arguments, in JsonSource mode,
		/// and the other fields arrive through the setters.
		/// </summary>
		[JsonConstructor]
		private TicketFilterModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
		{
			Mode = ModelCreationMode.JsonSource,
			server_id = server_id,
			id = id
		})
		{
		}

		/// <summary>
		/// Looks up the model referenced by ticket_filter_ticket_type_issue_id. It gives null when
		/// GetRelated returns null or no rows; otherwise it gives the first row.
		/// </summary>
		public TicketListTypeIssueModel GetTicketListTypeIssue()
		{
			var result = GetRelated<TicketListTypeIssueModel>(ticket_filter_ticket_type_issue_id);
			if (result == null)
			{
				return null;
			}

			return result.FirstOrDefault();
		}
		/// <summary>
		/// Returns string.Empty instead of null when unset, as do the name and title properties.
		/// </summary>
		[Column("ticket_filter_code")]
		[JsonProperty("ticket_filter_code")]
		public string ticket_filter_code
		{
			get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-2794344740429346133L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-2794344740429346133L)), value); }
		}
		[Column("ticket_filter_name")]
		[JsonProperty("ticket_filter_name")]
		public string ticket_filter_name
		{
			get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-7819314566413690779L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-7819314566413690779L)), value); }
		}
		[Column("ticket_filter_ticket_type_issue_id")]
		[JsonProperty("ticket_filter_ticket_type_issue_id")]
		public RowIdentifier ticket_filter_ticket_type_issue_id
		{
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)2243809322751260910L); }
			set { SetPropertyValue<RowIdentifier>((PropertyNameHash)2243809322751260910L, value); }
		}
		[Column("ticket_filter_title")]
		[JsonProperty("ticket_filter_title")]
		public string ticket_filter_title
		{
			get { return GetPropertyValue<string>((PropertyNameHash)7075513411144864023L) ?? string.Empty; }
			set { SetPropertyValue<string>((PropertyNameHash)7075513411144864023L, value); }
		}
	}
	
	/// <summary>
	/// One mapping per property of TicketFilterModel, with matching column name and type.
	/// </summary>
	public sealed class TicketFilterTable : Table
	{
		public TicketFilterTable() : base("ticket_filter", typeof(TicketFilterModel))
		{
			AddMapping("ticket_filter_code", typeof(string));
			AddMapping("ticket_filter_name", typeof(string));
			AddMapping("ticket_filter_ticket_type_issue_id", typeof(RowIdentifier));
			AddMapping("ticket_filter_title", typeof(string));
		}
	}

}
