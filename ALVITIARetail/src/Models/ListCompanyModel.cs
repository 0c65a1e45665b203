using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
#pragma warning restore 1591

namespace ALVITIA.Models
{
	/// <summary>
	///     A class to represent data from the "list_company" table.
	/// </summary>
	[Table("list_company")]
	public class ListCompanyModel : Model<ListCompanyTable>
	{
		/// <inheritdoc />
		protected override string _getDisplayNameLong() => company_title;

		/// <inheritdoc />
		protected override string _getDisplayNameShort() => company_title;

		/// <summary>
		///     Creates a new instance from query parameters.
		/// </summary>
		/// <param name="parameters">The creation parameters.</param>
		public ListCompanyModel(ModelParameters parameters) : base(parameters)
		{
		}

		/// <summary>
		///     Used by <see cref="RowHelper{TModel}" />
		/// </summary>
		private ListCompanyModel() : base(new ModelParameters
		{
			Mode = ModelCreationMode.Instance
		})
		{
		}

		/// <summary>
		///     Used for JSON deserialization.
		/// </summary>
		/// <param name="server_id">The server ID.</param>
		/// <param name="id">The row ID.</param>
		[JsonConstructor]
		private ListCompanyModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
		{
			Mode = ModelCreationMode.Load, server_id = server_id, id = id
		})
		{
		}


		/// <summary>
		///     A key to identify the client.
		/// </summary>
		[Column("company_key")]
		[JsonProperty("company_key")]
		[Indexed]
		public string company_key
		{
			// Null reads as empty, so an unset key compares equal to an empty string in lookups on
			// this indexed column.
			get => GetPropertyValue<string>((PropertyNameHash) 8840547107928073663) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 8840547107928073663, value);
		}

		/// <summary>
		///     The title of the client.
		/// </summary>
		[Column("company_title")]
		[JsonProperty("company_title")]
		public string company_title
		{
			// Both display names return this title, so an empty title gives an empty display name
			// in either form.
			get => GetPropertyValue<string>((PropertyNameHash) (-3998389532604567671)) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) (-3998389532604567671), value);
		}
	}
}
