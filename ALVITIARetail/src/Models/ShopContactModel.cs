using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Retail;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
	/// <summary>
	/// Database model that represents a "shop_contact" in the Shop API ("api/shop.php").<para>
	/// Shop API resource: "shop_contact"</para>
	/// </summary>
	[Table("shop_contact")]
	public sealed class ShopContactModel : Model<ShopContactTable>
	{
		#region Constructors

		/// <summary>
		/// Creates a new ShopContactModel with parameters.
		/// </summary>
		/// <param name="parameters">Model parameters.</param>
		public ShopContactModel(ModelParameters parameters) : base(parameters)
		{

		}

		/// <summary>
		/// This constructor is private so it cannot be used. It is needed for the QueryResult<ShopContactModel>
		/// to compile(needs a parameterless constructor).
		/// </summary>
		private ShopContactModel() : base(new ModelParameters { Mode = ModelCreationMode.NotSet })
		{

		}

		/// <summary>
		/// This constructor is for JSON.
		/// </summary>
		[JsonConstructor]
		private ShopContactModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.Database, server_id = server_id, id = id })
		{

		}

		#endregion

		#region General accessing

		/// <summary>
		/// Gets the shop this contact belongs to.
		/// </summary>
		public ShopModel GetShop()
		{
			// GetRelated may return null or an empty result, and in both cases the caller gets
			// null, so callers must handle a contact whose shop cannot be found.
			var shops = GetRelated<ShopModel>(shop_id);
			return shops?.FirstOrDefault();
		}
		#endregion

		#region Database: Columns

		/// <summary>
		/// Index: 1<para>Type: string(NOT NULL)</para>
		/// </summary>
		[Column("shop_contact_email")]
		[JsonProperty("shop_contact_email")]
		public string shop_contact_email
		{
			// Every string getter falls back to an empty string, so these NOT NULL columns never
			// surface null. The long number is the property's key: it must be the same in the
			// getter and setter and differ from every other property's key.
			get { return GetPropertyValue<string>(326488584630658283L) ?? string.Empty; }
			set { SetPropertyValue<string>(326488584630658283L, value); }
		}

		/// <summary>
		/// Index: 2<para>Type: string(NOT NULL)</para>
		/// </summary>
		[Column("shop_contact_fax")]
		[JsonProperty("shop_contact_fax")]
		public string shop_contact_fax
		{
			get { return GetPropertyValue<string>(-7534226429177644004L) ?? string.Empty; }
			set { SetPropertyValue<string>(-7534226429177644004L, value); }
		}

		/// <summary>
		/// Index: 3<para>Type: string(NOT NULL)</para>
		/// </summary>
		[Column("shop_contact_first")]
		[JsonProperty("shop_contact_first")]
		public string shop_contact_first
		{
			get { return GetPropertyValue<string>(-465554800311889853L) ?? string.Empty; }
			set { SetPropertyValue<string>(-465554800311889853L, value); }
		}

		/// <summary>
		/// Index: 4<para>Type: string(NOT NULL)</para>
		/// </summary>
		[Column("shop_contact_last")]
		[JsonProperty("shop_contact_last")]
		public string shop_contact_last
		{
			get { return GetPropertyValue<string>(-7693299480417304498L) ?? string.Empty; }
			set { SetPropertyValue<string>(-7693299480417304498L, value); }
		}

		/// <summary>
		/// Index: 5<para>Type: string(NOT NULL)</para>
		/// </summary>
		[Column("shop_contact_phone")]
		[JsonProperty("shop_contact_phone")]
		public string shop_contact_phone
		{
			get { return GetPropertyValue<string>(8367900690198525415L) ?? string.Empty; }
			set { SetPropertyValue<string>(8367900690198525415L, value); }
		}

		/// <summary>
		/// Index: 6<para>Type: string(NOT NULL)</para>
		/// </summary>
		[Column("shop_contact_phone2")]
		[JsonProperty("shop_contact_phone2")]
		public string shop_contact_phone2
		{
			get { return GetPropertyValue<string>(1015047726036133886L) ?? string.Empty; }
			set { SetPropertyValue<string>(1015047726036133886L, value); }
		}

		/// <summary>
		/// Index: 7<para>Type: string(NOT NULL)</para>
		/// </summary>
		[Column("shop_contact_shop_asset_guid")]
		[JsonProperty("shop_contact_shop_asset_guid")]
		public string shop_contact_shop_asset_guid
		{
			get { return GetPropertyValue<string>(-5413162769931098616L) ?? string.Empty; }
			set { SetPropertyValue<string>(-5413162769931098616L, value); }
		}

		/// <summary>
		/// Index: 8<para>Type: string(NOT NULL)</para>
		/// </summary>
		[Column("shop_contact_title")]
		[JsonProperty("shop_contact_title")]
		public string shop_contact_title
		{
			get { return GetPropertyValue<string>(-3307326285180234811L) ?? string.Empty; }
			set { SetPropertyValue<string>(-3307326285180234811L, value); }
		}

		/// <summary>
		/// Index: 9<para>Type: string(NOT NULL)</para>
		/// </summary>
		[Column("shop_contact_type")]
		[JsonProperty("shop_contact_type")]
		public string shop_contact_type
		{
			get { return GetPropertyValue<string>(8537084740209390193L) ?? string.Empty; }
			set { SetPropertyValue<string>(8537084740209390193L, value); }
		}

		/// <summary>
		/// shop_id<para>Index: 10<para>Type: RowIdentifier</para></para>
		/// </summary>
		[Column("shop_id")]
		[JsonProperty("shop_id")]
		[Indexed]
		public RowIdentifier shop_id
		{ 
			// Unlike the string columns, shop_id has no fallback and returns whatever
			// GetPropertyValue yields for this key.
			get { return GetPropertyValue<RowIdentifier>(-4296231602623516905L); }
			set { SetPropertyValue<RowIdentifier>(-4296231602623516905L, value); }
		}

		#endregion

		#region Methods

		public override void OnSaving()
		{
			base.OnSaving();
		}
		protected override string _getDisplayNameLong()
		{
			// The name is first and last joined by a space and trimmed, so a missing part leaves
			// no stray blank. When both are empty, the trimmed result is "" and the translated
			// placeholder is used. Phone wins over e-mail and only one is appended, e.g. phone
			// "0123" gives "<name> (0123)". Whitespace-only values count as absent.
			return ((string.Concat(shop_contact_first, " ", shop_contact_last)?.Trim()).NullIfEmpty() ?? "#shop_contact without name".Translate()) + 
				(!string.IsNullOrWhiteSpace(shop_contact_phone) ?
				" (" + shop_contact_phone + ")" :
				(!string.IsNullOrWhiteSpace(shop_contact_email) ?
				" (" + shop_contact_email + ")" : string.Empty));
		}
		protected override string _getDisplayNameShort()
		{
			// Same name rule as the long form, without phone or e-mail.
			return (string.Concat(shop_contact_first, " ", shop_contact_last)?.Trim()).NullIfEmpty() ?? "#shop_contact without name".Translate();
		}
		protected override async Task _preloadAsync(Item item)
		{
			await base._preloadAsync(item);

			var shopdepartments = _wrapper.Get<ShopDepartmentService>().GetByShopID(server_id, shop_id);
			
			// One tuple per department of this contact's shop, pairing it with this contact's link
			// record for that department. Both lists are looked up with the same server_id and
			// shop_id, so they describe the same shop.
			IReadOnlyList<(ShopDepartmentModel, ShopContact2shopDepartmentModel)> shopcontactsdepartments =
				_wrapper.Get<ShopDepartmentService>().GetByShopID(server_id, shop_id).Select(shop_department => (shop_department, Wrapper.Get<ShopContact2shopDepartmentService>().GetByShopContact(this,shop_department,false))).ToArray();

			item.SetParam(shopdepartments);
			item.SetParam(shopcontactsdepartments);
		}
		#endregion
	}
}
