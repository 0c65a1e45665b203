using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
#pragma warning restore 1591

namespace ALVITIA.Models
{
	/// <summary>
	///     A class to represent data from the "list_division_sub" table.
	/// </summary>
	[Table("list_division_sub")]
	public class ListDivisionSubModel : Model<ListDivisionSubTable>
	{
		/// <inheritdoc />
		protected override string _getDisplayNameLong() => division_sub_title;

		/// <inheritdoc />
		protected override string _getDisplayNameShort() => division_sub_title;

		/// <summary>
		///     Converts this instance into an DivisionSub.
		/// </summary>
		public DivisionSub ToDivisionSub() => new DivisionSub(_wrapper, server_id, id, division_sub_title, division_sub_division_id);

		/// <summary>
		///     Creates a new instance from query parameters.
		/// </summary>
		/// <param name="parameters">The creation parameters.</param>
		public ListDivisionSubModel(ModelParameters parameters) : base(parameters)
		{
		}

		/// <summary>
		///     Used by <see cref="RowHelper{TModel}" />
		/// </summary>
		private ListDivisionSubModel() : base(new ModelParameters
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
		private ListDivisionSubModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
		{
			Mode = ModelCreationMode.Load, server_id = server_id, id = id
		})
		{
		}

		/// <summary>
		///     Get any related instances in the "list_division" table.
		/// </summary>
		/// <returns>This instance, or null if none exists.</returns>
		public ListDivisionModel GetListDivision()
		{
			// The parent division is looked up in list_division by division_sub_division_id; no
			// match gives null.
			var rows = GetRelated<ListDivisionModel>(division_sub_division_id);
			// ReSharper disable once PossibleNullReferenceException
			return rows?.FirstOrDefault();
		}


		/// <summary>
		///     A foreign key to list_division.id
		/// </summary>
		[Column("division_sub_division_id")]
		[JsonProperty("division_sub_division_id")]
		public RowIdentifier division_sub_division_id
		{
			// ToDivisionSub passes this id on, so the converted DivisionSub keeps its link to the
			// parent division.
			get => GetPropertyValue<RowIdentifier>((PropertyNameHash) 9181457498653284631); set => SetPropertyValue((PropertyNameHash) 9181457498653284631, value);
		}

		/// <summary>
		///     An icon for the department
		/// </summary>
		[Column("division_sub_file_guid")]
		[JsonProperty("division_sub_file_guid")]
		public string division_sub_file_guid
		{
			// Stored as a plain string, not a Guid, so an unset icon reads back as an empty string
			// rather than failing to parse.
			get => GetPropertyValue<string>((PropertyNameHash) (-4109845403173239130)) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) (-4109845403173239130), value);
		}

		/// <summary>
		///     A key to identify the department.
		/// </summary>
		[Column("division_sub_key")]
		[JsonProperty("division_sub_key")]
		[Indexed]
		public string division_sub_key
		{
			// Null reads as empty, so a sub-division without a key matches empty-string lookups on
			// this indexed column.
			get => GetPropertyValue<string>((PropertyNameHash) 7441564337919632632) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 7441564337919632632, value);
		}

		/// <summary>
		///     The title of the department.
		/// </summary>
		[Column("division_sub_title")]
		[JsonProperty("division_sub_title")]
		public string division_sub_title
		{
			// Both display names and ToDivisionSub use this title; a null value reaches them as an
			// empty string.
			get => GetPropertyValue<string>((PropertyNameHash) 2298182758731904591) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 2298182758731904591, value);
		}
	}
}
