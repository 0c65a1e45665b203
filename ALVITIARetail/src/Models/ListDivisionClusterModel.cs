using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
#pragma warning restore 1591

namespace ALVITIA.Models
{
	/// <summary>
	///     A class to represent data from the "list_division_cluster" table.
	/// </summary>
	[Table("list_division_cluster")]
	public class ListDivisionClusterModel : Model<ListDivisionClusterTable>
	{
		/// <inheritdoc />
		protected override string _getDisplayNameLong() => division_cluster_title;

		/// <inheritdoc />
		protected override string _getDisplayNameShort() => division_cluster_title;

		/// <summary>
		///     Converts this instance into an Divisioncluster.
		/// </summary>
		public DivisionCluster ToDivisionCluster() => new DivisionCluster(_wrapper, server_id, id, division_cluster_key, division_cluster_title);

		/// <summary>
		///     Creates a new instance from query parameters.
		/// </summary>
		/// <param name="parameters">The creation parameters.</param>
		public ListDivisionClusterModel(ModelParameters parameters) : base(parameters)
		{
		}

		/// <summary>
		///     Used by <see cref="RowHelper{TModel}" />
		/// </summary>
		private ListDivisionClusterModel() : base(new ModelParameters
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
		private ListDivisionClusterModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
		{
			Mode = ModelCreationMode.Load, server_id = server_id, id = id
		})
		{
		}


		/// <summary>
		///     A key to identify the client.
		/// </summary>
		[Column("division_cluster_key")]
		[JsonProperty("division_cluster_key")]
		[Indexed]
		public string division_cluster_key
		{
			// The key is passed into DivisionCluster by ToDivisionCluster, and a null stored key
			// is handed on as an empty string.
			get => GetPropertyValue<string>((PropertyNameHash) 72477766782535276) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 72477766782535276, value);
		}

		/// <summary>
		///     The title of the client.
		/// </summary>
		[Column("division_cluster_title")]
		[JsonProperty("division_cluster_title")]
		public string division_cluster_title
		{
			// Both display names and the converted DivisionCluster carry this title; a null value
			// becomes an empty string.
			get => GetPropertyValue<string>((PropertyNameHash) 7578371627900579814) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 7578371627900579814, value);
		}
	}
}
