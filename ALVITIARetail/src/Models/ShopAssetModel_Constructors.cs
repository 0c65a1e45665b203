/*
 * Gives the model a private NEW-mode constructor and a private JSON constructor that rebuilds it
 * in QUERY mode from server_id and id.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	public partial class ShopAssetModel
	{
		private ShopAssetModel() : base(new ModelParameters { Mode = ModelCreationMode.NEW })
		{
		}

		[JsonConstructor]
		private ShopAssetModel([JsonProperty]ServerIdentifier server_id, [JsonProperty]RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.QUERY, server_id = server_id, id = id })
		{
		}
	}
}
