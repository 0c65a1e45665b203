/*
 * Maps one row of list_type_postool_portlayout to an object tied to a single ListTypePostoolModel,
 * which GetListTypePostool finds through the indexed type_postool_portlayout_type_postool_id. The
 * string columns read back as an empty string when no value is stored, so their getters never
 * return null. Both display names are simply the title. Newtonsoft.Json serializes each column
 * under its column name and rebuilds instances through the private identifier constructor.
 */
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	[Table("list_type_postool_portlayout")]
	public sealed class ListTypePostoolPortlayoutModel : Model<ListTypePostoolPortlayoutTable>
	{
		public ListTypePostoolPortlayoutModel(ModelParameters parameters) : base(parameters) { }

		/// <summary>
		/// Creates an instance in ModelCreationMode.New, without server or row identifiers.
		/// </summary>
		private ListTypePostoolPortlayoutModel() : base(new ModelParameters { Mode = ModelCreationMode.New })
		{

		}


		/// <summary>
		/// Newtonsoft.Json uses this constructor on deserialization. The server_id and id from the
		/// JSON are passed in with ModelCreationMode.Database, and the remaining properties are
		/// assigned after construction.
		/// </summary>
		[JsonConstructor]
		private ListTypePostoolPortlayoutModel([JsonProperty]ServerIdentifier server_id, [JsonProperty]RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.Database, server_id = server_id, id = id })
		{

		}

		public ListTypePostoolModel GetListTypePostool()
		{
			// Returns null both when GetRelated returns null and when it finds nothing; if several
			// rows come back, only the first is used.
			var result = GetRelated<ListTypePostoolModel>(type_postool_portlayout_type_postool_id);
			if (result == null)
				return null;
			
			return result.FirstOrDefault();
		}

		[Column("type_postool_portlayout_app_rendering_file_guid")]
		[JsonProperty("type_postool_portlayout_app_rendering_file_guid")]public string type_postool_portlayout_app_rendering_file_guid
		{
			// The ?? turns a stored null into string.Empty; the setter passes null on unchanged.
			get { return GetPropertyValue<string>(PropertyName.type_postool_portlayout_app_rendering_file_guid)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_postool_portlayout_app_rendering_file_guid, value); }
		}

		[Column("type_postool_portlayout_description")]
		[JsonProperty("type_postool_portlayout_description")]public string type_postool_portlayout_description
		{
			get { return GetPropertyValue<string>(PropertyName.type_postool_portlayout_description)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_postool_portlayout_description, value); }
		}

		[Column("type_postool_portlayout_is_default")]
		[JsonProperty("type_postool_portlayout_is_default"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]public uint type_postool_portlayout_is_default
		{
			get { return GetPropertyValue<uint>(PropertyName.type_postool_portlayout_is_default); }
			set { SetPropertyValue<uint>(PropertyName.type_postool_portlayout_is_default, value); }
		}

		[Column("type_postool_portlayout_title")]
		[JsonProperty("type_postool_portlayout_title")]public string type_postool_portlayout_title
		{
			get { return GetPropertyValue<string>(PropertyName.type_postool_portlayout_title)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_postool_portlayout_title, value); }
		}

		[Indexed]
		[Column("type_postool_portlayout_type_postool_id")]
		[JsonProperty("type_postool_portlayout_type_postool_id")]
		public RowIdentifier type_postool_portlayout_type_postool_id
		{
			get { return GetPropertyValue<RowIdentifier>(PropertyName.type_postool_portlayout_type_postool_id); }
			set { SetPropertyValue<RowIdentifier>(PropertyName.type_postool_portlayout_type_postool_id, value); }
		}

		protected override string _getDisplayNameLong()
		{
			// The result is never null, because the title getter already maps a missing value to
			// an empty string.
			return type_postool_portlayout_title ?? string.Empty;
		}

		protected override string _getDisplayNameShort()
		{
			return type_postool_portlayout_title ?? string.Empty;
		}
	}
}
