/*
 * Maps a row of list_type_product_software that holds a title and points at one
 * ListTypeProductModel through type_product_software_type_product_id. GetListTypeProduct follows
 * that identifier through GetRelated. Both display names return the title, which reads as an empty
 * string when none is stored.
 */
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	[Table("list_type_product_software")]
	public sealed class ListTypeProductSoftwareModel : Model<ListTypeProductSoftwareTable>
	{
		public ListTypeProductSoftwareModel(ModelParameters parameters) : base(parameters) { }

		/// <summary>
		/// Creates an instance in ModelCreationMode.New, without identifiers.
		/// </summary>
		private ListTypeProductSoftwareModel() : base(new ModelParameters { Mode = ModelCreationMode.New })
		{

		}


		/// <summary>
		/// Newtonsoft.Json builds deserialized instances here, in ModelCreationMode.Database, from
		/// the JSON server_id and id.
		/// </summary>
		[JsonConstructor]
		private ListTypeProductSoftwareModel([JsonProperty]ServerIdentifier server_id, [JsonProperty]RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.Database, server_id = server_id, id = id })
		{

		}

		public ListTypeProductModel GetListTypeProduct()
		{
			// Returns null when GetRelated returns null or an empty result; otherwise returns the
			// first product.
			var result = GetRelated<ListTypeProductModel>(type_product_software_type_product_id);
			if (result == null)
				return null;
			
			return result.FirstOrDefault();
		}

		[Column("type_product_software_title")]
		[JsonProperty("type_product_software_title")]public string type_product_software_title
		{
			get { return GetPropertyValue<string>(PropertyName.type_product_software_title)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_product_software_title, value); }
		}

		/// <summary>
		/// This column is not marked [Indexed], and ListTypeProductSoftwareTable passes false for
		/// it.
		/// </summary>
		[Column("type_product_software_type_product_id")]
		[JsonProperty("type_product_software_type_product_id")]
		public RowIdentifier type_product_software_type_product_id
		{
			get { return GetPropertyValue<RowIdentifier>(PropertyName.type_product_software_type_product_id); }
			set { SetPropertyValue<RowIdentifier>(PropertyName.type_product_software_type_product_id, value); }
		}

		protected override string _getDisplayNameLong()
		{
			return type_product_software_title ?? string.Empty;
		}

		protected override string _getDisplayNameShort()
		{
			return type_product_software_title ?? string.Empty;
		}
	}
}
