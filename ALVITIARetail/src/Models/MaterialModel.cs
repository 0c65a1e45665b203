/*
 * Maps one row of the material table to a model with typed properties, links to related models and
 * save-time rules, and pairs it with MaterialTable, which declares the column names and types for
 * the same row. Every property reads and writes through the base class's GetPropertyValue and
 * SetPropertyValue, and string properties turn a stored null into an empty string. The Get methods
 * follow id columns to related models. OnSaving derives the division and a default status before
 * the base save step runs. AssignToShop and Pickup move the item between shops and raise
 * _is_pickup_unsynced.
 */
using System.Linq;
using System.Text;
using ALVITIA.AppFramework;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
namespace ALVITIA.Models
{
	[Table("material")]
	public sealed class MaterialModel : Model<MaterialTable>, IShopReference
	{
		public MaterialModel(ModelParameters parameters) : base(parameters) { }
		private MaterialModel() : base(new ModelParameters { Mode = ModelCreationMode.Default }) { }

		/// <summary>
		/// Json.NET uses this constructor when reading a model, passing server_id and id into
		/// Unserialization mode; the remaining JsonProperty members are then filled through their
		/// setters.
		/// </summary>
		[JsonConstructor]
		private MaterialModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.Unserialization, server_id = server_id, id = id }) { }

		/// <summary>
		/// Each Get accessor below looks up related models by one id column and returns the first
		/// match, or null when GetRelated yields null or an empty sequence.
		/// </summary>
		public ListDivisionModel GetListDivision() => GetRelated<ListDivisionModel>(material_division_id)?.FirstOrDefault();

		public PostoolModel GetPostool() => GetRelated<PostoolModel>(material_postool_id)?.FirstOrDefault();

		public ShopModel GetShop() => GetRelated<ShopModel>(material_shop_id)?.FirstOrDefault();

		public ListTypeMaterialModel GetListTypeMaterial() => GetRelated<ListTypeMaterialModel>(material_type_material_id)?.FirstOrDefault();

		public ActionModel GetAction() => GetRelated<ActionModel>(material_action_id)?.FirstOrDefault();

		public VisitActionModel GetVisitAction() => GetRelated<VisitActionModel>(material_visit_action_id)?.FirstOrDefault();

		public RequestActionModel GetRequestAction() => GetRelated<RequestActionModel>(material_request_action_id)?.FirstOrDefault();

		public TicketActionModel GetTicketAction() => GetRelated<TicketActionModel>(material_ticket_action_id)?.FirstOrDefault();

		public FmsSurveyActionModel GetFmsSurveyAction() => GetRelated<FmsSurveyActionModel>(material_fms_survey_action_id)?.FirstOrDefault();

		public UserModel GetUser() => GetRelated<UserModel>(material_user_id)?.FirstOrDefault();

		public ShopDepartmentModel GetShopDepartment() => GetRelated<ShopDepartmentModel>(material_shop_department_id)?.FirstOrDefault();

		/// <summary>
		/// Set to 1 by both AssignToShop and Pickup whenever delivery or pickup data changes;
		/// nothing in this class sets it back to 0.
		/// </summary>
		[Column("_is_pickup_unsynced"), JsonProperty("_is_pickup_unsynced"), JsonConverter(typeof(UnsignedIntConverter))]
		public uint _is_pickup_unsynced { get => GetPropertyValue<uint>(); set => SetPropertyValue(value); }

		[Column("material_action_id"), JsonProperty("material_action_id"), Indexed]
		public RowIdentifier material_action_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

		[Column("material_amount"), JsonProperty("material_amount"), JsonConverter(typeof(UnsignedIntConverter))]
		public uint material_amount { get => GetPropertyValue<uint>(); set => SetPropertyValue(value); }

		[Column("material_division_id"), JsonProperty("material_division_id"), Indexed]
		public RowIdentifier material_division_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

		[Column("material_fms_survey_action_id"), JsonProperty("material_fms_survey_action_id"), Indexed]
		public RowIdentifier material_fms_survey_action_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

		[Column("material_is_from_shop"), JsonProperty("material_is_from_shop"), JsonConverter(typeof(UnsignedIntConverter))]
		public uint material_is_from_shop { get => GetPropertyValue<uint>(); set => SetPropertyValue(value); }

		[Column("material_postool_id"), JsonProperty("material_postool_id"), Indexed]
		public RowIdentifier material_postool_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

		/// <summary>
		/// A stored null reads back as an empty string, so the null that AssignToShop writes here
		/// is later seen as empty.
		/// </summary>
		[Column("material_postool_port"), JsonProperty("material_postool_port")]
		public string material_postool_port { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

		[Column("material_request_action_id"), JsonProperty("material_request_action_id"), Indexed]
		public RowIdentifier material_request_action_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

		[Column("material_shop_asset_guid"), JsonProperty("material_shop_asset_guid")]
		public string material_shop_asset_guid { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

		[Column("material_shop_department_id"), JsonProperty("material_shop_department_id"), Indexed]
		public RowIdentifier material_shop_department_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

		[Column("material_shop_id"), JsonProperty("material_shop_id"), Indexed]
		public RowIdentifier material_shop_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

		[Column("material_status"), JsonProperty("material_status")]
		public string material_status { get => GetPropertyValue<string>() ?? string.Empty; set => SetPropertyValue(value); }

		[Column("material_ticket_action_id"), JsonProperty("material_ticket_action_id"), Indexed]
		public RowIdentifier material_ticket_action_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

		[Column("material_time_delivery"), JsonProperty("material_time_delivery"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp material_time_delivery { get => GetPropertyValue<UnixTimestamp>(); set => SetPropertyValue(value); }

		[Column("material_time_pickup"), JsonProperty("material_time_pickup"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp material_time_pickup { get => GetPropertyValue<UnixTimestamp>(); set => SetPropertyValue(value); }

		[Column("material_type_material_id"), JsonProperty("material_type_material_id"), Indexed]
		public RowIdentifier material_type_material_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

		/// <summary>
		/// Unlike the other id columns this one has no Indexed attribute, and its MaterialTable
		/// mapping passes no true flag either.
		/// </summary>
		[Column("material_user_id"), JsonProperty("material_user_id")]
		public RowIdentifier material_user_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

		[Column("material_visit_action_id"), JsonProperty("material_visit_action_id"), Indexed]
		public RowIdentifier material_visit_action_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

		/// <summary>
		/// Explicit interface member exposing material_shop_id as the shop reference; it is visible
		/// only through IShopReference.
		/// </summary>
		RowIdentifier IShopReference.shop_id => material_shop_id;

		/// <summary>
		/// Resolves the division through ListDivisionService, passing this row's server_id
		/// alongside the division id.
		/// </summary>
		public Division GetDivision() => Wrapper.Get<ListDivisionService>().Get(material_division_id, server_id);

		public override void OnSaving()
		{
			// Recomputed on every save from the type material's division, so a value set by hand
			// is overwritten; when no type material is found it becomes 0.
			material_division_id = GetListTypeMaterial()?.type_material_division_id ?? 0;
			if (string.IsNullOrEmpty(material_status)) material_status = "OK";

			// Both fields are set before base.OnSaving runs, so the base step works with the
			// derived division and the default status.
			base.OnSaving();
		}

		/// <summary>
		/// Builds the type's long label followed by the port in parentheses. Example: label
		/// "Router" and port "3" give "Router (Port 3)"; with no type only " (Port 3)" remains,
		/// leading space included; with neither the result is empty.
		/// </summary>
		protected override string _getDisplayNameLong()
		{
			var value = new StringBuilder();
			var material_type = GetListTypeMaterial();
			if (material_type != null)
			{
				value.Append(Table.ToLabelLong(material_type));
			}
			// IsNullOrWhiteSpace also skips a port made only of spaces, which the getter would
			// otherwise pass through unchanged.
			if (!string.IsNullOrWhiteSpace(material_postool_port))
			{
				value.Append(" (Port ");
				value.Append(material_postool_port);
				value.Append(")");
			}
			return value.ToString();
		}

		/// <summary>
		/// Same layout as the long name, but the type part comes from Table.ToLabelShort.
		/// </summary>
		protected override string _getDisplayNameShort()
		{
			var value = new StringBuilder();
			var material_type = GetListTypeMaterial();
			if (material_type != null)
			{
				value.Append(Table.ToLabelShort(material_type));
			}
			if (!string.IsNullOrWhiteSpace(material_postool_port))
			{
				value.Append(" (Port ");
				value.Append(material_postool_port);
				value.Append(")");
			}
			return value.ToString();
		}
		/// <summary>
		/// Places the item at a shop and restarts its delivery record, unless it is already at that
		/// shop and not yet picked up.
		/// </summary>
		public void AssignToShop(ShopModel shop, PostoolModel postool = null)
		{
			// The postool link is written before any early return, so it changes even when shop is
			// null or the item already sits at this shop; passing no postool sets it to 0.
			material_postool_id = postool?.id ?? 0;
			if (shop == null) return;
			// Returns with no further changes when the item already belongs to this shop and its
			// pickup time IsNull, so delivery time, user and the other fields keep their values.
			if (material_time_pickup.IsNull() && (material_shop_id == shop?.id)) return;
			material_shop_id = shop.id;
			material_time_delivery = UnixTimestamp.Now;
			// Pickup time is reset to Epoch for the new placement; Pickup later replaces it with
			// the current time.
			material_time_pickup = UnixTimestamp.Epoch;
			// The user id is chosen from the current user's ids by the shop's server_id.
			material_user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => shop.server_id];
			// Port, department and asset guid are cleared so no values carry over from the earlier
			// placement.
			material_postool_port = null;
			material_shop_department_id = 0;
			material_shop_asset_guid = string.Empty;
			if (string.IsNullOrEmpty(material_status)) material_status = "OK";
			// Marks the new delivery data as unsynced, the same flag Pickup raises.
			_is_pickup_unsynced = 1u;
		}
		/// <summary>
		/// Records the pickup at the current time and marks it unsynced; shop, delivery time and
		/// user are left unchanged.
		/// </summary>
		public void Pickup()
		{
			material_time_pickup = UnixTimestamp.Now;
			_is_pickup_unsynced = 1u;
		}
	}

	/// <summary>
	/// Declares the column names and types of the material table. Each name matches a Column
	/// attribute on MaterialModel, and the true flag is passed exactly for the columns marked
	/// Indexed there, so a new column needs both places updated.
	/// </summary>
	public sealed class MaterialTable : Table
	{
		public MaterialTable() : base("material", typeof(MaterialModel))
		{
			AddMapping("_is_pickup_unsynced", typeof(uint));
			AddMapping("material_action_id", typeof(RowIdentifier), true);
			AddMapping("material_amount", typeof(uint));
			AddMapping("material_division_id", typeof(RowIdentifier), true);
			AddMapping("material_fms_survey_action_id", typeof(RowIdentifier), true);
			AddMapping("material_is_from_shop", typeof(uint));
			AddMapping("material_postool_id", typeof(RowIdentifier), true);
			AddMapping("material_postool_port", typeof(string));
			AddMapping("material_request_action_id", typeof(RowIdentifier), true);
			AddMapping("material_shop_asset_guid", typeof(string));
			AddMapping("material_shop_department_id", typeof(RowIdentifier), true);
			AddMapping("material_shop_id", typeof(RowIdentifier), true);
			AddMapping("material_status", typeof(string));
			AddMapping("material_ticket_action_id", typeof(RowIdentifier), true);
			AddMapping("material_time_delivery", typeof(UnixTimestamp));
			AddMapping("material_time_pickup", typeof(UnixTimestamp));
			AddMapping("material_type_material_id", typeof(RowIdentifier), true);
			AddMapping("material_user_id", typeof(RowIdentifier));
			AddMapping("material_visit_action_id", typeof(RowIdentifier), true);
		}
	}
}
