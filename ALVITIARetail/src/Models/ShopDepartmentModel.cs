/*
 * Holds one shop_department row and exposes it to the database mapping, to Newtonsoft.Json and,
 * through IShopReference, to code that only needs a shop id. As in the other models, every column
 * property stores its value in the base Model under a per-property static key. The getters fall
 * into two groups: the Get* methods that call GetRelated load related rows by their stored ids,
 * while GetDivision and GetDivisionSub ask list services from Wrapper, scoped by server_id. Both
 * display-name overrides combine a title, falling back to the division, with a floor label taken
 * from the floor-level option list. String-typed wrapper properties let text input read and write
 * the numeric floor, character and location fields.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using System.Linq;

namespace ALVITIA.Models
{
	[Table("shop_department")]
	public sealed class ShopDepartmentModel : Model<ShopDepartmentTable>, IShopReference
	{
		/// <summary>
		/// Each key is shared by one property's getter and setter only. The negative literals need
		/// unchecked for their constant conversion to PropertyNameHash.
		/// </summary>
		private static readonly PropertyNameHash _shop_department_character_Key = (PropertyNameHash)4547083969034379076L;
		private static readonly PropertyNameHash _shop_department_comment_Key = unchecked((PropertyNameHash)(-31250571672522053L));
		private static readonly PropertyNameHash _shop_department_division_cluster_id_Key = unchecked((PropertyNameHash)(-8404378901159425040L));
		private static readonly PropertyNameHash _shop_department_division_id_Key = (PropertyNameHash)5399841956991128665L;
		private static readonly PropertyNameHash _shop_department_division_sub_id_Key = (PropertyNameHash)911942079726201268L;
		private static readonly PropertyNameHash _shop_department_floor_level_Key = (PropertyNameHash)7943813200940179201L;
		private static readonly PropertyNameHash _shop_department_head_shop_contact_id_Key = unchecked((PropertyNameHash)(-6505980407652386383L));
		private static readonly PropertyNameHash _shop_department_height_to_build_area_cm_Key = (PropertyNameHash)6769557123875772136L;
		private static readonly PropertyNameHash _shop_department_height_to_build_wall_cm_Key = (PropertyNameHash)5718440536544355667L;
		private static readonly PropertyNameHash _shop_department_is_unavailable_Key = unchecked((PropertyNameHash)(-7638884017441012504L));
		private static readonly PropertyNameHash _shop_department_location_Key = unchecked((PropertyNameHash)(-8607229326414149668L));
		private static readonly PropertyNameHash _shop_department_marketing_boss_user_id_Key = unchecked((PropertyNameHash)(-6697551453662351316L));
		private static readonly PropertyNameHash _shop_department_marketing_user_id_Key = (PropertyNameHash)48700849334292632L;
		private static readonly PropertyNameHash _shop_department_merchandise_user_id_Key = (PropertyNameHash)2182695717030866622L;
		private static readonly PropertyNameHash _shop_department_phone1_Key = unchecked((PropertyNameHash)(-3531803736579455633L));
		private static readonly PropertyNameHash _shop_department_rollout_shop_contact_id_Key = (PropertyNameHash)3380707259760696686L;
		private static readonly PropertyNameHash _shop_department_sales_boss_user_id_Key = (PropertyNameHash)3872687475906053723L;
		private static readonly PropertyNameHash _shop_department_sales_user_id_Key = unchecked((PropertyNameHash)(-8264350448078455959L));
		private static readonly PropertyNameHash _shop_department_salesforce_user_id_Key = unchecked((PropertyNameHash)(-1477127317647698932L));
		private static readonly PropertyNameHash _shop_department_shop_asset_guid_Key = (PropertyNameHash)7942827931483553824L;
		private static readonly PropertyNameHash _shop_department_shop_id_Key = unchecked((PropertyNameHash)(-6703114542007776106L));
		private static readonly PropertyNameHash _shop_department_size_sqm_Key = unchecked((PropertyNameHash)(-8987535814258914274L));
		private static readonly PropertyNameHash _shop_department_title_Key = unchecked((PropertyNameHash)(-1357053229883948463L));
		private static readonly PropertyNameHash _shop_department_type_shop_department_id_Key = unchecked((PropertyNameHash)(-7520140474735290389L));

		public ShopDepartmentModel(ModelParameters parameters) : base(parameters)
		{
		}
		/// <summary>
		/// Parameterless path that builds the model in CreateNew mode.
		/// </summary>
		private ShopDepartmentModel() : base(new ModelParameters { Mode = ModelCreationMode.CreateNew })
		{
		}
		/// <summary>
		/// Newtonsoft.Json uses this constructor when deserializing. It binds JSON server_id and id
		/// by name and builds the model in UseValues mode before the other properties are set.
		/// </summary>
		[JsonConstructor]
		private ShopDepartmentModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.UseValues, server_id = server_id, id = id })
		{
		}

		/// <summary>
		/// Every GetRelated-based getter here follows the same pattern: ?. turns a null result into
		/// null, and FirstOrDefault gives null for an empty sequence, so callers must handle null.
		/// </summary>
		public ShopModel GetShop()
		{
			return GetRelated<ShopModel>(shop_department_shop_id)?.FirstOrDefault();
		}
		
		public ListDivisionClusterModel GetListDivisionCluster()
		{
			return GetRelated<ListDivisionClusterModel>(shop_department_division_cluster_id)?.FirstOrDefault();
		}
		
		/// <summary>
		/// This loads a ListDivisionModel through GetRelated, while GetDivision below reads the
		/// same division id through ListDivisionService and returns a Division.
		/// </summary>
		public ListDivisionModel GetListDivision()
		{
			return GetRelated<ListDivisionModel>(shop_department_division_id)?.FirstOrDefault();
		}
		
		public ListDivisionSubModel GetListDivisionSub()
		{
			return GetRelated<ListDivisionSubModel>(shop_department_division_sub_id)?.FirstOrDefault();
		}
		
		public ListTypeShopDepartmentModel GetListTypeShopDepartment()
		{
			return GetRelated<ListTypeShopDepartmentModel>(shop_department_type_shop_department_id)?.FirstOrDefault();
		}
		
		/// <summary>
		/// The unsigned columns are serialized with UnsignedIntConverter, and the signed floor
		/// level uses IntConverter.
		/// </summary>
		[Column("shop_department_character")]
		[JsonProperty("shop_department_character")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint shop_department_character { get => GetPropertyValue<uint>(_shop_department_character_Key); set => SetPropertyValue(_shop_department_character_Key, value); }
		
		/// <summary>
		/// Like every string column here, the getter maps a missing value to an empty string, while
		/// the setter stores what it receives.
		/// </summary>
		[Column("shop_department_comment")]
		[JsonProperty("shop_department_comment")]
		public string shop_department_comment { get => GetPropertyValue<string>(_shop_department_comment_Key) ?? string.Empty; set => SetPropertyValue(_shop_department_comment_Key, value); }
		
		[Column("shop_department_division_cluster_id")]
		[JsonProperty("shop_department_division_cluster_id")]
		public RowIdentifier shop_department_division_cluster_id { get => GetPropertyValue<RowIdentifier>(_shop_department_division_cluster_id_Key); set => SetPropertyValue(_shop_department_division_cluster_id_Key, value); }
		
		[Column("shop_department_division_id")]
		[JsonProperty("shop_department_division_id")]
		public RowIdentifier shop_department_division_id { get => GetPropertyValue<RowIdentifier>(_shop_department_division_id_Key); set => SetPropertyValue(_shop_department_division_id_Key, value); }
		
		[Column("shop_department_division_sub_id")]
		[JsonProperty("shop_department_division_sub_id")]
		public RowIdentifier shop_department_division_sub_id { get => GetPropertyValue<RowIdentifier>(_shop_department_division_sub_id_Key); set => SetPropertyValue(_shop_department_division_sub_id_Key, value); }
		
		/// <summary>
		/// The floor level is the only signed numeric column, so it can hold values such as -1. The
		/// _shop_department_floor_level text wrapper below reads and writes this same value.
		/// </summary>
		[Column("shop_department_floor_level")]
		[JsonProperty("shop_department_floor_level")]
		[JsonConverter(typeof(IntConverter))]
		public int shop_department_floor_level { get => GetPropertyValue<int>(_shop_department_floor_level_Key); set => SetPropertyValue(_shop_department_floor_level_Key, value); }
		
		[Column("shop_department_head_shop_contact_id")]
		[JsonProperty("shop_department_head_shop_contact_id")]
		public RowIdentifier shop_department_head_shop_contact_id { get => GetPropertyValue<RowIdentifier>(_shop_department_head_shop_contact_id_Key); set => SetPropertyValue(_shop_department_head_shop_contact_id_Key, value); }
		
		[Column("shop_department_height_to_build_area_cm")]
		[JsonProperty("shop_department_height_to_build_area_cm")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint shop_department_height_to_build_area_cm { get => GetPropertyValue<uint>(_shop_department_height_to_build_area_cm_Key); set => SetPropertyValue(_shop_department_height_to_build_area_cm_Key, value); }
		
		[Column("shop_department_height_to_build_wall_cm")]
		[JsonProperty("shop_department_height_to_build_wall_cm")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint shop_department_height_to_build_wall_cm { get => GetPropertyValue<uint>(_shop_department_height_to_build_wall_cm_Key); set => SetPropertyValue(_shop_department_height_to_build_wall_cm_Key, value); }
		
		/// <summary>
		/// This is kept as a uint column with UnsignedIntConverter, not as a bool.
		/// </summary>
		[Column("shop_department_is_unavailable")]
		[JsonProperty("shop_department_is_unavailable")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint shop_department_is_unavailable { get => GetPropertyValue<uint>(_shop_department_is_unavailable_Key); set => SetPropertyValue(_shop_department_is_unavailable_Key, value); }
		
		[Column("shop_department_location")]
		[JsonProperty("shop_department_location")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint shop_department_location { get => GetPropertyValue<uint>(_shop_department_location_Key); set => SetPropertyValue(_shop_department_location_Key, value); }
		
		[Column("shop_department_marketing_boss_user_id")]
		[JsonProperty("shop_department_marketing_boss_user_id")]
		public RowIdentifier shop_department_marketing_boss_user_id { get => GetPropertyValue<RowIdentifier>(_shop_department_marketing_boss_user_id_Key); set => SetPropertyValue(_shop_department_marketing_boss_user_id_Key, value); }
		
		[Column("shop_department_marketing_user_id")]
		[JsonProperty("shop_department_marketing_user_id")]
		public RowIdentifier shop_department_marketing_user_id { get => GetPropertyValue<RowIdentifier>(_shop_department_marketing_user_id_Key); set => SetPropertyValue(_shop_department_marketing_user_id_Key, value); }
		
		[Column("shop_department_merchandise_user_id")]
		[JsonProperty("shop_department_merchandise_user_id")]
		public RowIdentifier shop_department_merchandise_user_id { get => GetPropertyValue<RowIdentifier>(_shop_department_merchandise_user_id_Key); set => SetPropertyValue(_shop_department_merchandise_user_id_Key, value); }
		
		[Column("shop_department_phone1")]
		[JsonProperty("shop_department_phone1")]
		public string shop_department_phone1 { get => GetPropertyValue<string>(_shop_department_phone1_Key) ?? string.Empty; set => SetPropertyValue(_shop_department_phone1_Key, value); }
		
		[Column("shop_department_rollout_shop_contact_id")]
		[JsonProperty("shop_department_rollout_shop_contact_id")]
		public RowIdentifier shop_department_rollout_shop_contact_id { get => GetPropertyValue<RowIdentifier>(_shop_department_rollout_shop_contact_id_Key); set => SetPropertyValue(_shop_department_rollout_shop_contact_id_Key, value); }
		
		[Column("shop_department_sales_boss_user_id")]
		[JsonProperty("shop_department_sales_boss_user_id")]
		public RowIdentifier shop_department_sales_boss_user_id { get => GetPropertyValue<RowIdentifier>(_shop_department_sales_boss_user_id_Key); set => SetPropertyValue(_shop_department_sales_boss_user_id_Key, value); }
		
		[Column("shop_department_sales_user_id")]
		[JsonProperty("shop_department_sales_user_id")]
		public RowIdentifier shop_department_sales_user_id { get => GetPropertyValue<RowIdentifier>(_shop_department_sales_user_id_Key); set => SetPropertyValue(_shop_department_sales_user_id_Key, value); }
		
		[Column("shop_department_salesforce_user_id")]
		[JsonProperty("shop_department_salesforce_user_id")]
		public RowIdentifier shop_department_salesforce_user_id { get => GetPropertyValue<RowIdentifier>(_shop_department_salesforce_user_id_Key); set => SetPropertyValue(_shop_department_salesforce_user_id_Key, value); }
		
		[Column("shop_department_shop_asset_guid")]
		[JsonProperty("shop_department_shop_asset_guid")]
		public string shop_department_shop_asset_guid { get => GetPropertyValue<string>(_shop_department_shop_asset_guid_Key) ?? string.Empty; set => SetPropertyValue(_shop_department_shop_asset_guid_Key, value); }
		
		/// <summary>
		/// The shop id is the only column marked [Indexed]. It also backs IShopReference.shop_id
		/// and GetShop.
		/// </summary>
		[Column("shop_department_shop_id")]
		[Indexed]
		[JsonProperty("shop_department_shop_id")]
		public RowIdentifier shop_department_shop_id { get => GetPropertyValue<RowIdentifier>(_shop_department_shop_id_Key); set => SetPropertyValue(_shop_department_shop_id_Key, value); }
		
		[Column("shop_department_size_sqm")]
		[JsonProperty("shop_department_size_sqm")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint shop_department_size_sqm { get => GetPropertyValue<uint>(_shop_department_size_sqm_Key); set => SetPropertyValue(_shop_department_size_sqm_Key, value); }
		
		[Column("shop_department_title")]
		[JsonProperty("shop_department_title")]
		public string shop_department_title { get => GetPropertyValue<string>(_shop_department_title_Key) ?? string.Empty; set => SetPropertyValue(_shop_department_title_Key, value); }
		
		[Column("shop_department_type_shop_department_id")]
		[JsonProperty("shop_department_type_shop_department_id")]
		public RowIdentifier shop_department_type_shop_department_id { get => GetPropertyValue<RowIdentifier>(_shop_department_type_shop_department_id_Key); set => SetPropertyValue(_shop_department_type_shop_department_id_Key, value); }
		/// <summary>
		/// Explicit implementation, so shop_id is visible only through an IShopReference. It always
		/// returns the same value as shop_department_shop_id.
		/// </summary>
		RowIdentifier IShopReference.shop_id { get => shop_department_shop_id; }

		/// <summary>
		/// Resolves the division through the ListDivisionService that Wrapper provides. It passes
		/// server_id along with the id, so the lookup is scoped to this row's server.
		/// </summary>
		public Division GetDivision()
		{
			return Wrapper.Get<ListDivisionService>().Get(shop_department_division_id, server_id);
		}

		/// <summary>
		/// Same lookup as GetDivision, using the sub-division id and ListDivisionSubService.
		/// </summary>
		public DivisionSub GetDivisionSub()
		{
			return Wrapper.Get<ListDivisionSubService>().Get(shop_department_division_sub_id, server_id);
		}

		/// <summary>
		/// Builds "title, floor". The title is shop_department_title, or, when NullIfEmpty gives
		/// null, the division text followed by the translated "# shop_department short" suffix. The
		/// floor is the option-list label for the current floor level.
		/// </summary>
		protected override string _getDisplayNameLong()
		{
			// Because + binds tighter than ??, the suffix is appended only in the division
			// fallback, never to a stored title.
			var title = shop_department_title.NullIfEmpty() ?? GetDivision().ToString() + "# shop_department short".Translate();
			// The floor text from _shop_department_floor_level is passed to Get twice: once cast
			// to OptionKey as the key, and once as the second argument.
			var floor = Wrapper.Get<ListService>().ListShopFloorLevel.Get((OptionKey)_shop_department_floor_level, _shop_department_floor_level);
			// A floor label containing any letter is used as is. A purely numeric one gets the
			// translated "#shop_department_floor: " prefix. For example, title "Shoes" and floor
			// label "2" give "Shoes, " + prefix + "2".
			return title + ", " + (floor.ToCharArray().Any(c => char.IsLetter(c)) ? floor : "#shop_department_floor: ".Translate() + floor);
		}

		/// <summary>
		/// Produces the same text as _getDisplayNameLong, step for step.
		/// </summary>
		protected override string _getDisplayNameShort()
		{
			var title = shop_department_title.NullIfEmpty() ?? GetDivision().ToString() + "# shop_department short".Translate();
			var floor = Wrapper.Get<ListService>().ListShopFloorLevel.Get((OptionKey)_shop_department_floor_level, _shop_department_floor_level);
			return title + ", " + (floor.ToCharArray().Any(c => char.IsLetter(c)) ? floor : "#shop_department_floor: ".Translate() + floor);
		}

		/// <summary>
		/// Ignored by JSON, so the floor level is serialized only once, as the int property. The
		/// getter formats the int, and the setter parses text with ToInteger and writes it back, so
		/// setting "3" stores 3.
		/// </summary>
		[JsonIgnore]
		public string _shop_department_floor_level { get => shop_department_floor_level.ToString(); set => shop_department_floor_level = value.ToInteger(); }
		/// <summary>
		/// Text view of shop_department_character, excluded from JSON. The setter parses with
		/// ToIntegerUnsigned.
		/// </summary>
		[JsonIgnore]
		public string _shop_department_character { get => shop_department_character.ToString(); set => shop_department_character = value.ToIntegerUnsigned(); }
		/// <summary>
		/// Text view of shop_department_location, parsed with ToIntegerUnsigned and excluded from
		/// JSON like the other wrappers.
		/// </summary>
		[JsonIgnore]
		public string _shop_department_location { get => shop_department_location.ToString(); set => shop_department_location = value.ToIntegerUnsigned(); }
	}
}
