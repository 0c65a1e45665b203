/*
 * Models a ticket_form row, which stores only a title, and collects the form data rows that belong
 * to it from TicketFormDataService's cached data. TicketFormTable registers the single title
 * column.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using System.Collections.Immutable;
using Xamarin.Forms;

namespace ALVITIA.Models
{
	/// <summary>
	/// Ticket form<br />
	/// Shapes of tickets in different flows.
	/// </summary>
	[Table("ticket_form")]
	public sealed class TicketFormModel : Model<TicketFormTable>
	{
		public TicketFormModel(ModelParameters parameters) : base(parameters)
		{
			
		}

		private TicketFormModel() : base(new ModelParameters { Mode = ModelCreationMode.Blank })
		{
		}
		[JsonConstructor]
		private TicketFormModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
		{
			Mode = ModelCreationMode.JsonSource,
			server_id = server_id,
			id = id
		})
		{
		}

		[Column("ticket_form_title")]
		[JsonProperty("ticket_form_title")]
		public string ticket_form_title
		{
			get { return GetPropertyValue<string>((PropertyNameHash)8682301864627600612L) ?? string.Empty; }
			set { SetPropertyValue<string>((PropertyNameHash)8682301864627600612L, value); }
		}
		/// <summary>
		/// Keeps form data whose form id and server_id both match this form and whose
		/// show_in_app_listcell is nonzero, and copies them into an immutable array. When nothing
		/// matches, the result is an empty array, not null.
		/// </summary>
		public ImmutableArray<TicketFormDataModel> GetFormDatasInListCell()
		{
			var model_service = _wrapper.Get<TicketFormDataService>();

			return model_service.CachedData.GetBy(tfd =>
				tfd.ticket_form_data_ticket_form_id == id
				&& tfd.server_id == server_id
				&& tfd.ticket_form_data_show_in_app_listcell != 0).ToImmutableArray();

		}
	}

	public sealed class TicketFormTable : Table
	{
		public TicketFormTable() : base("ticket_form", typeof(TicketFormModel))
		{
			AddMapping("ticket_form_title", typeof(string));
		}
	}

}
