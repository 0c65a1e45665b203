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
	///     A class to represent data from the "list_division" table.
	/// </summary>
	[Table("list_division")]
	public class ListDivisionModel : Model<ListDivisionTable>
	{
		/// <inheritdoc />
		protected override string _getDisplayNameLong() => division_title;

		/// <inheritdoc />
		protected override string _getDisplayNameShort() => division_title;

		/// <summary>
		///     Converts this instance into an Division.
		/// </summary>
		public Division ToDivision() => new Division(_wrapper, server_id, id, division_title, division_division_cluster_id);

		/// <summary>
		///     Creates a new instance from query parameters.
		/// </summary>
		/// <param name="parameters">The creation parameters.</param>
		public ListDivisionModel(ModelParameters parameters) : base(parameters)
		{
		}

		/// <summary>
		///     Used by <see cref="RowHelper{TModel}" />
		/// </summary>
		private ListDivisionModel() : base(new ModelParameters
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
		private ListDivisionModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
		{
			Mode = ModelCreationMode.Load, server_id = server_id, id = id
		})
		{
		}

		/// <summary>
		///     Get any related instances in the "list_division_cluster" table.
		/// </summary>
		/// <returns>This instance, or null if none exists.</returns>
		public ListDivisionClusterModel GetListDivisionCluster()
		{
			// The cluster is found through division_division_cluster_id, not the division_cluster
			// text; an unset id or a missing row gives null.
			var rows = GetRelated<ListDivisionClusterModel>(division_division_cluster_id);
			// ReSharper disable once PossibleNullReferenceException
			return rows?.FirstOrDefault();
		}


		/// <summary>
		///     A title to display for the cluster
		/// </summary>
		[Column("division_cluster")]
		[JsonProperty("division_cluster")]
		public string division_cluster
		{
			// This stored text is separate from the related cluster row and is not used by
			// GetListDivisionCluster or ToDivision.
			get => GetPropertyValue<string>((PropertyNameHash) (-7806268832358259925)) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) (-7806268832358259925), value);
		}

		/// <summary>
		///     A foreign key to list_division_cluster.id
		/// </summary>
		[Column("division_division_cluster_id")]
		[JsonProperty("division_division_cluster_id")]
		public RowIdentifier division_division_cluster_id
		{
			// ToDivision passes this id on, so the converted Division keeps its link to the
			// cluster row.
			get => GetPropertyValue<RowIdentifier>((PropertyNameHash) (-5429342913304035698)); set => SetPropertyValue((PropertyNameHash) (-5429342913304035698), value);
		}

		/// <summary>
		///     A key to identify the department.
		/// </summary>
		[Column("division_key")]
		[JsonProperty("division_key")]
		[Indexed]
		public string division_key
		{
			// Null reads as empty, so a division without a key matches empty-string lookups on
			// this indexed column.
			get => GetPropertyValue<string>((PropertyNameHash) (-404918227962873868)) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) (-404918227962873868), value);
		}

		/// <summary>
		///     The title of the department.
		/// </summary>
		[Column("division_title")]
		[JsonProperty("division_title")]
		public string division_title
		{
			// Both display names and ToDivision use this title, and a null value reaches them as
			// an empty string.
			get => GetPropertyValue<string>((PropertyNameHash) 7581230180016189870) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 7581230180016189870, value);
		}
	}
}
