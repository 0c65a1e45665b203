/*
 * Maps one row of the list_type_postool_module table to an object. Every column is read and
 * written through GetPropertyValue and SetPropertyValue, keyed by PropertyName, and
 * Newtonsoft.Json serializes each column under its own column name. A row links two
 * ListTypePostoolModel rows, a parent and a child, and adds an order, an amount and an is_required
 * value. The two lookup methods resolve those identifiers through GetRelated, and both display
 * names are built from the order and the two identifiers.
 */
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	[Table("list_type_postool_module")]
	public sealed class ListTypePostoolModuleModel : Model<ListTypePostoolModuleTable>
	{
		public ListTypePostoolModuleModel(ModelParameters parameters) : base(parameters) { }

		/// <summary>
		/// Builds an instance in ModelCreationMode.New, with no server or row identifier set.
		/// </summary>
		private ListTypePostoolModuleModel() : base(new ModelParameters { Mode = ModelCreationMode.New })
		{

		}


		/// <summary>
		/// Newtonsoft.Json calls this constructor when deserializing and matches the JSON
		/// properties server_id and id to the parameters by name. The object therefore starts in
		/// ModelCreationMode.Database with those identifiers, and the column properties are
		/// assigned through their setters afterwards.
		/// </summary>
		[JsonConstructor]
		private ListTypePostoolModuleModel([JsonProperty]ServerIdentifier server_id, [JsonProperty]RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.Database, server_id = server_id, id = id })
		{

		}


		[Column("type_postool_module_amount")]
		[JsonProperty("type_postool_module_amount"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]public uint type_postool_module_amount
		{
			get { return GetPropertyValue<uint>(PropertyName.type_postool_module_amount); }
			set { SetPropertyValue<uint>(PropertyName.type_postool_module_amount, value); }
		}

		[Column("type_postool_module_is_required")]
		[JsonProperty("type_postool_module_is_required"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]public uint type_postool_module_is_required
		{
			get { return GetPropertyValue<uint>(PropertyName.type_postool_module_is_required); }
			set { SetPropertyValue<uint>(PropertyName.type_postool_module_is_required, value); }
		}

		/// <summary>
		/// This column is signed, unlike amount and is_required, so a negative order fits; it is
		/// the number shown after "#" in both display names.
		/// </summary>
		[Column("type_postool_module_order")]
		[JsonProperty("type_postool_module_order"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.IntConverter))]public int type_postool_module_order
		{
			get { return GetPropertyValue<int>(PropertyName.type_postool_module_order); }
			set { SetPropertyValue<int>(PropertyName.type_postool_module_order, value); }
		}

		[Indexed]
		[Column("type_postool_module_parent_type_postool_id")]
		[JsonProperty("type_postool_module_parent_type_postool_id")]
		public RowIdentifier type_postool_module_parent_type_postool_id
		{
			get { return GetPropertyValue<RowIdentifier>(PropertyName.type_postool_module_parent_type_postool_id); }
			set { SetPropertyValue<RowIdentifier>(PropertyName.type_postool_module_parent_type_postool_id, value); }
		}

		[Indexed]
		[Column("type_postool_module_type_postool_id")]
		[JsonProperty("type_postool_module_type_postool_id")]
		public RowIdentifier type_postool_module_type_postool_id
		{
			get { return GetPropertyValue<RowIdentifier>(PropertyName.type_postool_module_type_postool_id); }
			set { SetPropertyValue<RowIdentifier>(PropertyName.type_postool_module_type_postool_id, value); }
		}

		/// <summary>
		/// For order 3 the text starts with "Module #3 of ", followed by the parent and child
		/// identifiers as they format as text.
		/// </summary>
		protected override string _getDisplayNameLong()
		{
			return $"Module #{type_postool_module_order} of {type_postool_module_parent_type_postool_id}: {type_postool_module_type_postool_id}";
		}

		protected override string _getDisplayNameShort()
		{
			return $"Module #{type_postool_module_order} of {type_postool_module_parent_type_postool_id}: {type_postool_module_type_postool_id}";
		}

		public ListTypePostoolModel GetParentListTypePostool()
		{
			// GetRelated yields a sequence. A null sequence and an empty one both give null here;
			// otherwise the first match is returned.
			var result = GetRelated<ListTypePostoolModel>(type_postool_module_parent_type_postool_id);
			if (result == null)
				return null;
			
			return result.FirstOrDefault();
		}

		public ListTypePostoolModel GetChildListTypePostool()
		{
			var result = GetRelated<ListTypePostoolModel>(type_postool_module_type_postool_id);
			if (result == null)
				return null;

			return result.FirstOrDefault();
		}
	}
}
