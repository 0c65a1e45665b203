/*
 * Declares the persisted and serialized columns of the shop asset model; each property reads and
 * writes through the base model's GetPropertyValue and SetPropertyValue, keyed by the
 * PropertyNameHash entry of the same name. Column and JSON names both come from nameof, so
 * renaming a property renames its database column and its JSON key together, and rows or queued
 * JSON written under the old name no longer match. String getters turn a null stored value into
 * string.Empty, while RowIdentifier and double getters return the stored value unchanged. Indexed
 * is set on most id columns and on param1 and shop_asset_type, but not on file_id, param2 or the
 * path, text and coordinate columns.
 */
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	public partial class ShopAssetModel
	{
		/// <summary>
		/// Like every string column here, it reads back as string.Empty when unset, so callers
		/// never get null from this getter.
		/// </summary>
		[Column(nameof(_local_file_path_by_guid))]
		[JsonProperty(nameof(_local_file_path_by_guid))]
		public string _local_file_path_by_guid { get => GetPropertyValue<string>(PropertyNameHash._local_file_path_by_guid) ?? string.Empty; set => SetPropertyValue(PropertyNameHash._local_file_path_by_guid, value); }

		/// <summary>
		/// A separate column from local_file_path and _local_file_path_by_guid; nothing in this
		/// class copies values between the three path columns.
		/// </summary>
		[Column(nameof(_local_file_path_queued))]
		[JsonProperty(nameof(_local_file_path_queued))]
		public string _local_file_path_queued { get => GetPropertyValue<string>(PropertyNameHash._local_file_path_queued) ?? string.Empty; set => SetPropertyValue(PropertyNameHash._local_file_path_queued, value); }

		/// <summary>
		/// The getter returns whatever GetPropertyValue yields for an unset key, with no
		/// empty-value substitution as the string columns have.
		/// </summary>
		[Column(nameof(action_id))]
		[JsonProperty(nameof(action_id))]
		[Indexed]
		public RowIdentifier action_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.action_id); set => SetPropertyValue(PropertyNameHash.action_id, value); }

		/// <summary>
		/// competitor_id and the three competitor_* ids below are indexed but have no Get accessor
		/// in the relationship methods, unlike postool_id and product_id.
		/// </summary>
		[Column(nameof(competitor_id))]
		[JsonProperty(nameof(competitor_id))]
		[Indexed]
		public RowIdentifier competitor_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.competitor_id); set => SetPropertyValue(PropertyNameHash.competitor_id, value); }

		[Column(nameof(competitor_popmaterial_id))]
		[JsonProperty(nameof(competitor_popmaterial_id))]
		[Indexed]
		public RowIdentifier competitor_popmaterial_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.competitor_popmaterial_id); set => SetPropertyValue(PropertyNameHash.competitor_popmaterial_id, value); }

		[Column(nameof(competitor_postool_id))]
		[JsonProperty(nameof(competitor_postool_id))]
		[Indexed]
		public RowIdentifier competitor_postool_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.competitor_postool_id); set => SetPropertyValue(PropertyNameHash.competitor_postool_id, value); }

		[Column(nameof(competitor_sis_id))]
		[JsonProperty(nameof(competitor_sis_id))]
		[Indexed]
		public RowIdentifier competitor_sis_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.competitor_sis_id); set => SetPropertyValue(PropertyNameHash.competitor_sis_id, value); }

		[Column(nameof(division_id))]
		[JsonProperty(nameof(division_id))]
		[Indexed]
		public RowIdentifier division_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.division_id); set => SetPropertyValue(PropertyNameHash.division_id, value); }

		/// <summary>
		/// Unlike most id columns, file_id is not Indexed; GetFile resolves it through
		/// GetRelated&lt;FileModel&gt; and returns the first match, or null when the lookup is null
		/// or empty.
		/// </summary>
		[Column(nameof(file_id))]
		[JsonProperty(nameof(file_id))]
		public RowIdentifier file_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.file_id); set => SetPropertyValue(PropertyNameHash.file_id, value); }

		/// <summary>
		/// GetFmsSurveyAction resolves this id through GetRelated in the same first-match-or-null
		/// way.
		/// </summary>
		[Column(nameof(fms_survey_action_id))]
		[JsonProperty(nameof(fms_survey_action_id))]
		[Indexed]
		public RowIdentifier fms_survey_action_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.fms_survey_action_id); set => SetPropertyValue(PropertyNameHash.fms_survey_action_id, value); }

		/// <summary>
		/// HandleQueued passes this path, together with the queue JSON path, to
		/// QueueShopAssetHandler when the JSON contains the thumbnail placeholder; an unset value
		/// arrives there as string.Empty, not null.
		/// </summary>
		[Column(nameof(local_file_path))]
		[JsonProperty(nameof(local_file_path))]
		public string local_file_path { get => GetPropertyValue<string>(PropertyNameHash.local_file_path) ?? string.Empty; set => SetPropertyValue(PropertyNameHash.local_file_path, value); }

		[Column(nameof(material_id))]
		[JsonProperty(nameof(material_id))]
		[Indexed]
		public RowIdentifier material_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.material_id); set => SetPropertyValue(PropertyNameHash.material_id, value); }

		[Column(nameof(operation_id))]
		[JsonProperty(nameof(operation_id))]
		[Indexed]
		public RowIdentifier operation_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.operation_id); set => SetPropertyValue(PropertyNameHash.operation_id, value); }

		/// <summary>
		/// param1 is indexed while param2 below is not.
		/// </summary>
		[Column(nameof(param1))]
		[JsonProperty(nameof(param1))]
		[Indexed]
		public string param1 { get => GetPropertyValue<string>(PropertyNameHash.param1) ?? string.Empty; set => SetPropertyValue(PropertyNameHash.param1, value); }

		[Column(nameof(param2))]
		[JsonProperty(nameof(param2))]
		public string param2 { get => GetPropertyValue<string>(PropertyNameHash.param2) ?? string.Empty; set => SetPropertyValue(PropertyNameHash.param2, value); }

		/// <summary>
		/// GetPostool and GetProduct resolve postool_id and product_id, returning null when
		/// GetRelated yields null or no rows.
		/// </summary>
		[Column(nameof(postool_id))]
		[JsonProperty(nameof(postool_id))]
		[Indexed]
		public RowIdentifier postool_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.postool_id); set => SetPropertyValue(PropertyNameHash.postool_id, value); }

		[Column(nameof(product_id))]
		[JsonProperty(nameof(product_id))]
		[Indexed]
		public RowIdentifier product_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.product_id); set => SetPropertyValue(PropertyNameHash.product_id, value); }

		/// <summary>
		/// Neither the request nor the ticket id pairs have a Get accessor in the relationship
		/// methods; here they are plain columns.
		/// </summary>
		[Column(nameof(request_action_id))]
		[JsonProperty(nameof(request_action_id))]
		[Indexed]
		public RowIdentifier request_action_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.request_action_id); set => SetPropertyValue(PropertyNameHash.request_action_id, value); }

		[Column(nameof(request_issue_id))]
		[JsonProperty(nameof(request_issue_id))]
		[Indexed]
		public RowIdentifier request_issue_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.request_issue_id); set => SetPropertyValue(PropertyNameHash.request_issue_id, value); }

		/// <summary>
		/// Backs IFileModel.comment, so writes through the interface land in this column and
		/// serialize under shop_asset_comment.
		/// </summary>
		[Column(nameof(shop_asset_comment))]
		[JsonProperty(nameof(shop_asset_comment))]
		public string shop_asset_comment { get => GetPropertyValue<string>(PropertyNameHash.shop_asset_comment) ?? string.Empty; set => SetPropertyValue(PropertyNameHash.shop_asset_comment, value); }

		/// <summary>
		/// Both coordinates use DoubleConverter for JSON reading and writing instead of the default
		/// double handling.
		/// </summary>
		[Column(nameof(shop_asset_geo_lat))]
		[JsonProperty(nameof(shop_asset_geo_lat))]
		[JsonConverter(typeof(DoubleConverter))]
		public double shop_asset_geo_lat { get => GetPropertyValue<double>(PropertyNameHash.shop_asset_geo_lat); set => SetPropertyValue(PropertyNameHash.shop_asset_geo_lat, value); }

		/// <summary>
		/// Paired with shop_asset_geo_lat above; dropping the converter from only one coordinate
		/// would make the two serialize differently.
		/// </summary>
		[Column(nameof(shop_asset_geo_lng))]
		[JsonProperty(nameof(shop_asset_geo_lng))]
		[JsonConverter(typeof(DoubleConverter))]
		public double shop_asset_geo_lng { get => GetPropertyValue<double>(PropertyNameHash.shop_asset_geo_lng); set => SetPropertyValue(PropertyNameHash.shop_asset_geo_lng, value); }

		[Column(nameof(shop_asset_mime))]
		[JsonProperty(nameof(shop_asset_mime))]
		public string shop_asset_mime { get => GetPropertyValue<string>(PropertyNameHash.shop_asset_mime) ?? string.Empty; set => SetPropertyValue(PropertyNameHash.shop_asset_mime, value); }

		[Column(nameof(shop_asset_name))]
		[JsonProperty(nameof(shop_asset_name))]
		public string shop_asset_name { get => GetPropertyValue<string>(PropertyNameHash.shop_asset_name) ?? string.Empty; set => SetPropertyValue(PropertyNameHash.shop_asset_name, value); }

		/// <summary>
		/// shop_asset_type is the only shop_asset_* text column marked Indexed; comment, mime and
		/// name are not.
		/// </summary>
		[Column(nameof(shop_asset_type))]
		[JsonProperty(nameof(shop_asset_type))]
		[Indexed]
		public string shop_asset_type { get => GetPropertyValue<string>(PropertyNameHash.shop_asset_type) ?? string.Empty; set => SetPropertyValue(PropertyNameHash.shop_asset_type, value); }

		/// <summary>
		/// GetShopContact resolves this id; the department and shop ids below are resolved by
		/// GetShopDepartment and GetShop in the same first-or-null way.
		/// </summary>
		[Column(nameof(shop_contact_id))]
		[JsonProperty(nameof(shop_contact_id))]
		[Indexed]
		public RowIdentifier shop_contact_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.shop_contact_id); set => SetPropertyValue(PropertyNameHash.shop_contact_id, value); }

		[Column(nameof(shop_department_id))]
		[JsonProperty(nameof(shop_department_id))]
		[Indexed]
		public RowIdentifier shop_department_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.shop_department_id); set => SetPropertyValue(PropertyNameHash.shop_department_id, value); }

		[Column(nameof(shop_floorcheck_id))]
		[JsonProperty(nameof(shop_floorcheck_id))]
		[Indexed]
		public RowIdentifier shop_floorcheck_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.shop_floorcheck_id); set => SetPropertyValue(PropertyNameHash.shop_floorcheck_id, value); }

		[Column(nameof(shop_id))]
		[JsonProperty(nameof(shop_id))]
		[Indexed]
		public RowIdentifier shop_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.shop_id); set => SetPropertyValue(PropertyNameHash.shop_id, value); }

		[Column(nameof(ticket_action_id))]
		[JsonProperty(nameof(ticket_action_id))]
		[Indexed]
		public RowIdentifier ticket_action_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.ticket_action_id); set => SetPropertyValue(PropertyNameHash.ticket_action_id, value); }

		[Column(nameof(ticket_issue_id))]
		[JsonProperty(nameof(ticket_issue_id))]
		[Indexed]
		public RowIdentifier ticket_issue_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.ticket_issue_id); set => SetPropertyValue(PropertyNameHash.ticket_issue_id, value); }

		/// <summary>
		/// GetUser resolves this id and returns the first related UserModel, or null when there is
		/// none.
		/// </summary>
		[Column(nameof(user_id))]
		[JsonProperty(nameof(user_id))]
		[Indexed]
		public RowIdentifier user_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.user_id); set => SetPropertyValue(PropertyNameHash.user_id, value); }

		/// <summary>
		/// visit_action_id and visit_id end the column list; both are indexed ids with no
		/// relationship accessor.
		/// </summary>
		[Column(nameof(visit_action_id))]
		[JsonProperty(nameof(visit_action_id))]
		[Indexed]
		public RowIdentifier visit_action_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.visit_action_id); set => SetPropertyValue(PropertyNameHash.visit_action_id, value); }

		[Column(nameof(visit_id))]
		[JsonProperty(nameof(visit_id))]
		[Indexed]
		public RowIdentifier visit_id { get => GetPropertyValue<RowIdentifier>(PropertyNameHash.visit_id); set => SetPropertyValue(PropertyNameHash.visit_id, value); }
	}
}
