/*
 * Maps the product table to a model whose columns are read and written through GetPropertyValue
 * and SetPropertyValue, keyed by the hash of each column name. ProductTable registers the same
 * column names and types. The Get* methods resolve the row's id columns to related models.
 * OnSaving normalises the serial text, derives the division from the product type and fills a
 * default status before the base save runs. AssignToShop places the product at a shop and Pickup
 * records its collection; both set _is_pickup_unsynced to 1.
 */
using System;
using System.Linq;
using System.Text;
using ALVITIA.Cruncher;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.MultiChoice;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	[Table("product")]
	public sealed class ProductModel : Model<ProductTable>, IShopReference
	{
		#region Construction

		public ProductModel(ModelParameters parameters)
			: base(parameters)
		{
		}

		/// <summary>
		/// Parameterless private constructor that builds the model in TemplateOnly mode, with no
		/// server or row id supplied.
		/// </summary>
		private ProductModel()
			: base(new ModelParameters { Mode = ModelCreationMode.TemplateOnly })
		{
		}

		/// <summary>
		/// Newtonsoft.Json calls this when deserialising; only server_id and id are taken here to
		/// bind the model to a server table row, and the remaining JsonProperty columns are then
		/// assigned through their setters.
		/// </summary>
		[JsonConstructor]
		private ProductModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id)
			: base(new ModelParameters { Mode = ModelCreationMode.ServerTableRow, server_id = server_id, id = id })
		{
		}

		#endregion
		#region Related Models

		/// <summary>
		/// Each Get* method below passes one id column to GetRelated and returns the first model
		/// found, or null when GetRelated returns null or an empty sequence.
		/// </summary>
		public ListDivisionModel GetListDivision()
		{
			return GetRelated<ListDivisionModel>(product_division_id)?.FirstOrDefault();
		}

		public ActionModel GetAction()
		{
			return GetRelated<ActionModel>(action_id)?.FirstOrDefault();
		}
		public VisitActionModel GetVisitAction()
		{
			return GetRelated<VisitActionModel>(product_visit_action_id)?.FirstOrDefault();
		}
		public RequestActionModel GetRequestAction()
		{
			return GetRelated<RequestActionModel>(product_request_action_id)?.FirstOrDefault();
		}
		public TicketActionModel GetTicketAction()
		{
			return GetRelated<TicketActionModel>(product_ticket_action_id)?.FirstOrDefault();
		}
		public FmsSurveyActionModel GetFmsSurveyAction()
		{
			return GetRelated<FmsSurveyActionModel>(product_fms_survey_action_id)?.FirstOrDefault();
		}

		public PostoolModel GetPostool()
		{
			return GetRelated<PostoolModel>(postool_id)?.FirstOrDefault();
		}
		public ShopModel GetShop()
		{
			return GetRelated<ShopModel>(shop_id)?.FirstOrDefault();
		}
		public ListTypeProductModel GetListTypeProduct()
		{
			return GetRelated<ListTypeProductModel>(type_product_id)?.FirstOrDefault();
		}
		public ListTypeProductSoftwareModel GetListTypeProductSoftware()
		{
			return GetRelated<ListTypeProductSoftwareModel>(product_type_product_software_id)?.FirstOrDefault();
		}
		public ShopDepartmentModel GetShopDepartment()
		{
			return GetRelated<ShopDepartmentModel>(product_shop_department_id)?.FirstOrDefault();
		}
		public UserModel GetUser()
		{
			return GetRelated<UserModel>(user_id)?.FirstOrDefault();
		}

		#endregion

		#region Columns

		/// <summary>
		/// Only AssignToShop and Pickup write this flag, and both set it to 1; nothing in this
		/// class sets it back to 0.
		/// </summary>
		[Column("_is_pickup_unsynced")]
		[JsonProperty("_is_pickup_unsynced")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint _is_pickup_unsynced
		{
			get { return GetPropertyValue<uint>("_is_pickup_unsynced".GetPropertyNameHash()); }
			set { SetPropertyValue("_is_pickup_unsynced".GetPropertyNameHash(), value); }
		}

		[Column("action_id")]
		[JsonProperty("action_id")]
		[Indexed]
		public RowIdentifier action_id
		{
			get { return GetPropertyValue<RowIdentifier>("action_id".GetPropertyNameHash()); }
			set { SetPropertyValue("action_id".GetPropertyNameHash(), value); }
		}

		[Column("postool_id")]
		[JsonProperty("postool_id")]
		[Indexed]
		public RowIdentifier postool_id
		{
			get { return GetPropertyValue<RowIdentifier>("postool_id".GetPropertyNameHash()); }
			set { SetPropertyValue("postool_id".GetPropertyNameHash(), value); }
		}

		/// <summary>
		/// String columns coalesce null to an empty string on read, so setting null reads back as
		/// "".
		/// </summary>
		[Column("postool_port")]
		[JsonProperty("postool_port")]
		public string postool_port
		{
			get { return GetPropertyValue<string>("postool_port".GetPropertyNameHash()) ?? string.Empty; }
			set { SetPropertyValue("postool_port".GetPropertyNameHash(), value); }
		}

		[Column("product_division_id")]
		[JsonProperty("product_division_id")]
		[Indexed]
		public RowIdentifier product_division_id
		{
			get { return GetPropertyValue<RowIdentifier>("product_division_id".GetPropertyNameHash()); }
			set { SetPropertyValue("product_division_id".GetPropertyNameHash(), value); }
		}

		[Column("product_fms_survey_action_id")]
		[JsonProperty("product_fms_survey_action_id")]
		[Indexed]
		public RowIdentifier product_fms_survey_action_id
		{
			get { return GetPropertyValue<RowIdentifier>("product_fms_survey_action_id".GetPropertyNameHash()); }
			set { SetPropertyValue("product_fms_survey_action_id".GetPropertyNameHash(), value); }
		}

		/// <summary>
		/// OnSaving rewrites this value (upper case, trimmed, sometimes without hyphens), so a
		/// value read after a save may differ from the one assigned.
		/// </summary>
		[Column("product_imei")]
		[JsonProperty("product_imei")]
		[Indexed]
		public string product_imei
		{
			get { return GetPropertyValue<string>("product_imei".GetPropertyNameHash()) ?? string.Empty; }
			set { SetPropertyValue("product_imei".GetPropertyNameHash(), value); }
		}

		[Column("product_is_from_shop")]
		[JsonProperty("product_is_from_shop")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint product_is_from_shop
		{
			get { return GetPropertyValue<uint>("product_is_from_shop".GetPropertyNameHash()); }
			set { SetPropertyValue("product_is_from_shop".GetPropertyNameHash(), value); }
		}

		[Column("product_is_rms")]
		[JsonProperty("product_is_rms")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint product_is_rms
		{
			get { return GetPropertyValue<uint>("product_is_rms".GetPropertyNameHash()); }
			set { SetPropertyValue("product_is_rms".GetPropertyNameHash(), value); }
		}

		[Column("product_request_action_id")]
		[JsonProperty("product_request_action_id")]
		[Indexed]
		public RowIdentifier product_request_action_id
		{
			get { return GetPropertyValue<RowIdentifier>("product_request_action_id".GetPropertyNameHash()); }
			set { SetPropertyValue("product_request_action_id".GetPropertyNameHash(), value); }
		}

		[Column("product_shop_asset_guid")]
		[JsonProperty("product_shop_asset_guid")]
		public string product_shop_asset_guid
		{
			get { return GetPropertyValue<string>("product_shop_asset_guid".GetPropertyNameHash()) ?? string.Empty; }
			set { SetPropertyValue("product_shop_asset_guid".GetPropertyNameHash(), value); }
		}

		[Column("product_shop_department_id")]
		[JsonProperty("product_shop_department_id")]
		[Indexed]
		public RowIdentifier product_shop_department_id
		{
			get { return GetPropertyValue<RowIdentifier>("product_shop_department_id".GetPropertyNameHash()); }
			set { SetPropertyValue("product_shop_department_id".GetPropertyNameHash(), value); }
		}

		[Column("product_status")]
		[JsonProperty("product_status")]
		public string product_status
		{
			get { return GetPropertyValue<string>("product_status".GetPropertyNameHash()) ?? string.Empty; }
			set { SetPropertyValue("product_status".GetPropertyNameHash(), value); }
		}

		[Column("product_ticket_action_id")]
		[JsonProperty("product_ticket_action_id")]
		[Indexed]
		public RowIdentifier product_ticket_action_id
		{
			get { return GetPropertyValue<RowIdentifier>("product_ticket_action_id".GetPropertyNameHash()); }
			set { SetPropertyValue("product_ticket_action_id".GetPropertyNameHash(), value); }
		}

		[Column("product_time_delivery")]
		[JsonProperty("product_time_delivery")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp product_time_delivery
		{
			get { return GetPropertyValue<UnixTimestamp>("product_time_delivery".GetPropertyNameHash()); }
			set { SetPropertyValue("product_time_delivery".GetPropertyNameHash(), value); }
		}

		[Column("product_time_pickup")]
		[JsonProperty("product_time_pickup")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp product_time_pickup
		{
			get { return GetPropertyValue<UnixTimestamp>("product_time_pickup".GetPropertyNameHash()); }
			set { SetPropertyValue("product_time_pickup".GetPropertyNameHash(), value); }
		}

		[Column("product_type_product_software_id")]
		[JsonProperty("product_type_product_software_id")]
		[Indexed]
		public RowIdentifier product_type_product_software_id
		{
			get { return GetPropertyValue<RowIdentifier>("product_type_product_software_id".GetPropertyNameHash()); }
			set { SetPropertyValue("product_type_product_software_id".GetPropertyNameHash(), value); }
		}

		[Column("product_visit_action_id")]
		[JsonProperty("product_visit_action_id")]
		[Indexed]
		public RowIdentifier product_visit_action_id
		{
			get { return GetPropertyValue<RowIdentifier>("product_visit_action_id".GetPropertyNameHash()); }
			set { SetPropertyValue("product_visit_action_id".GetPropertyNameHash(), value); }
		}

		[Column("shop_id")]
		[JsonProperty("shop_id")]
		[Indexed]
		public RowIdentifier shop_id
		{
			get { return GetPropertyValue<RowIdentifier>("shop_id".GetPropertyNameHash()); }
			set { SetPropertyValue("shop_id".GetPropertyNameHash(), value); }
		}

		[Column("type_product_id")]
		[JsonProperty("type_product_id")]
		[Indexed]
		public RowIdentifier type_product_id
		{
			get { return GetPropertyValue<RowIdentifier>("type_product_id".GetPropertyNameHash()); }
			set { SetPropertyValue("type_product_id".GetPropertyNameHash(), value); }
		}

		[Column("user_id")]
		[JsonProperty("user_id")]
		public RowIdentifier user_id
		{
			get { return GetPropertyValue<RowIdentifier>("user_id".GetPropertyNameHash()); }
			set { SetPropertyValue("user_id".GetPropertyNameHash(), value); }
		}

		#endregion

		#region Deprecated

		/// <summary>
		/// Fetches the Division for product_division_id on this model's server from
		/// ListDivisionService rather than through GetRelated.
		/// </summary>
		public Division GetDivision()
		{
			return Wrapper.Get<ListDivisionService>().Get(product_division_id, server_id);
		}

		#endregion

		/// <summary>
		/// Carries no Column or JsonProperty attribute and has no mapping in ProductTable.
		/// </summary>
		public string _stock_name { get; set; }


		public override void Load()
		{
			base.Load();
		}

		/// <summary>
		/// Runs before the base save and normalises the row so that stored serials and divisions
		/// follow one form.
		/// </summary>
		public override void OnSaving()
		{
			// A null serial becomes "" first, so the regex checks below always receive a string.
			product_imei = (product_imei ?? "").ToUpperInvariant().Trim();
			// Logs the results of the same two pattern tests that the next condition uses.
			Log.Debug("product Save: {0} {1}", System.Text.RegularExpressions.Regex.IsMatch(product_imei, "^(20[0-9]{2})-(01|02|03|04|05|06|07|08|09|10|11|12)-([0-3][0-9])"), System.Text.RegularExpressions.Regex.IsMatch(product_imei, "^[0-9: -]+$"));
			// Both tests must pass: the text starts with a date of the form 20YY-MM-DD, and every
			// character is a digit, colon, space or hyphen. For example, "2023-05-17 10:22"
			// becomes "20230517 10:22", but "2023-05-17X" keeps its hyphens because the X fails
			// the second test.
			if (System.Text.RegularExpressions.Regex.IsMatch(product_imei, "^(20[0-9]{2})-(01|02|03|04|05|06|07|08|09|10|11|12)-([0-3][0-9])") && System.Text.RegularExpressions.Regex.IsMatch(product_imei, "^[0-9: -]+$"))
			{
				product_imei = product_imei.Replace("-", "");
			}
			// The division always follows the product type on each save, so any division set
			// directly is overwritten; it becomes 0 when type_product_id resolves to no model.
			product_division_id = GetListTypeProduct()?.type_product_division_id ?? 0;
			if (string.IsNullOrEmpty(product_status)) product_status = "OK";
			base.OnSaving();
		}

		/// <summary>
		/// Builds the product type's long label, followed by the serial in brackets, or by "#" and
		/// the row id when the serial is blank. If no product type resolves, the result starts with
		/// a space, e.g. " [#42]".
		/// </summary>
		protected override string _getDisplayNameLong()
		{
			StringBuilder temp = new StringBuilder();

			ListTypeProductModel type_product = GetListTypeProduct();
			if (type_product != null)
				temp.Append(ALVITIA.DatabaseSchema.Table.ToLabelLong(type_product, "null"));

			if (!string.IsNullOrWhiteSpace(this.product_imei))
			{
				temp.Append(" [");
				temp.Append(this.product_imei);
				temp.Append("]");
			}
			else
			{
				temp.Append(" [#");
				temp.Append(this.id);
				temp.Append("]");
			}
			return temp.ToString();
		}

		/// <summary>
		/// Same layout as the long display name, except that it uses the short label of the product
		/// type.
		/// </summary>
		protected override string _getDisplayNameShort()
		{
			StringBuilder temp = new StringBuilder();

			ListTypeProductModel type_product = GetListTypeProduct();
			if (type_product != null)
				temp.Append(ALVITIA.DatabaseSchema.Table.ToLabelShort(type_product, "null"));

			if (!string.IsNullOrWhiteSpace(this.product_imei))
			{
				temp.Append(" [");
				temp.Append(this.product_imei);
				temp.Append("]");
			}
			else
			{
				temp.Append(" [#");
				temp.Append(this.id);
				temp.Append("]");
			}
			return temp.ToString();
		}

		/// <summary>
		/// Places the product at a shop and optionally on a postool. A new assignment stamps the
		/// delivery time, resets the pickup time and clears port, department and asset guid. A null
		/// shop does nothing.
		/// </summary>
		public void AssignToShop(ShopModel shop, PostoolModel postool = null)
		{
			if (shop == null) return;
			// Returns without changes when the pickup time IsNull, the product is already at this
			// shop, and either no postool is given or the product is already on that postool; this
			// keeps the original delivery time.
			if (product_time_pickup.IsNull() && shop_id == shop.id && (postool == null || postool_id == postool.id)) return;
			// Without a postool the link is cleared to 0, so reassigning to the same shop with no
			// postool also drops any previous postool.
			postool_id = postool?.id ?? 0;
			shop_id = shop.id;
			product_time_delivery = UnixTimestamp.Now;
			product_time_pickup = UnixTimestamp.Epoch;
			// The user id is taken from the current user's user_ids for the shop's server, so the
			// recorded user matches the shop's server.
			user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => shop.server_id];
			postool_port = String.Empty;
			product_shop_department_id = 0;
			product_shop_asset_guid = String.Empty;
			// Status gets the same "OK" default that OnSaving applies, so a product has a status
			// before it is saved.
			if (string.IsNullOrEmpty(product_status)) product_status = "OK";
			_is_pickup_unsynced = 1;
		}

		/// <summary>
		/// Stamps the current time as the pickup time and flags the pickup for sync; the shop and
		/// postool links stay unchanged.
		/// </summary>
		public void Pickup()
		{
			product_time_pickup = UnixTimestamp.Now;
			_is_pickup_unsynced = 1;
		}

		/// <summary>
		/// Delegates to the product type's rule and returns true when type_product_id resolves to
		/// no model, so a product without a type accepts any serial.
		/// </summary>
		public bool IsSerialValid(string value)
		{
			return GetListTypeProduct()?.IsSerialValid(value) ?? true;
		}
		public bool IsSerialValid()
		{
			return IsSerialValid(product_imei);
		}
	}

	public sealed class ProductTable : ALVITIA.DatabaseSchema.Table
	{
		/// <summary>
		/// Registers every column of ProductModel with its type. The third argument, true, appears
		/// on exactly the columns that ProductModel marks [Indexed], so a new indexed column needs
		/// both changes.
		/// </summary>
		public ProductTable()
			: base("product", typeof(ProductModel))
		{
			this.AddMapping("_is_pickup_unsynced", typeof(uint));
			this.AddMapping("action_id", typeof(RowIdentifier), true);
			this.AddMapping("postool_id", typeof(RowIdentifier), true);
			this.AddMapping("postool_port", typeof(string));
			this.AddMapping("product_division_id", typeof(RowIdentifier), true);
			this.AddMapping("product_fms_survey_action_id", typeof(RowIdentifier), true);
			this.AddMapping("product_imei", typeof(string), true);
			this.AddMapping("product_is_from_shop", typeof(uint));
			this.AddMapping("product_is_rms", typeof(uint));
			this.AddMapping("product_request_action_id", typeof(RowIdentifier), true);
			this.AddMapping("product_shop_asset_guid", typeof(string));
			this.AddMapping("product_shop_department_id", typeof(RowIdentifier), true);
			this.AddMapping("product_status", typeof(string));
			this.AddMapping("product_ticket_action_id", typeof(RowIdentifier), true);
			this.AddMapping("product_time_delivery", typeof(UnixTimestamp));
			this.AddMapping("product_time_pickup", typeof(UnixTimestamp));
			this.AddMapping("product_type_product_software_id", typeof(RowIdentifier), true);
			this.AddMapping("product_visit_action_id", typeof(RowIdentifier), true);
			this.AddMapping("shop_id", typeof(RowIdentifier), true);
			this.AddMapping("type_product_id", typeof(RowIdentifier), true);
			this.AddMapping("user_id", typeof(RowIdentifier));
		}
	}
}
