using System;
using System.Linq;
using Newtonsoft.Json;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
	/// <summary>
	/// Database model that represents a "shop_contact2shop_department" in the Shop API ("api/shop.php").<para>
	/// Shop API resource: "shop_contact2shop_department"</para>
	/// </summary>
	[Table("shop_contact2shop_department")]
	public class ShopContact2shopDepartmentModel : Model<ShopContact2shopDepartmentTable>
	{
		#region Constructors

		/// <summary>
		/// Creates a new ShopContact2shopDepartmentModel with parameters.
		/// </summary>
		/// <param name="parameters">Model parameters.</param>
		public ShopContact2shopDepartmentModel(ModelParameters parameters) : base(parameters)
		{

		}

		/// <summary>
		/// This constructor is private so it cannot be used. It is needed for the QueryResult<ShopContact2shopDepartmentModel>
		/// to compile(needs a parameterless constructor).
		/// </summary>
		private ShopContact2shopDepartmentModel() : base(new ModelParameters { Mode = ModelCreationMode.NotSet })
		{

		}

		/// <summary>
		/// This constructor is for JSON.
		/// </summary>
		[JsonConstructor]
		private ShopContact2shopDepartmentModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.Database, server_id = server_id, id = id })
		{

		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns null when the linked contact cannot be found, whether GetRelated returns null or
		/// an empty result.
		/// </summary>
		public ShopContactModel GetShopContact()
		{
			return GetRelated<ShopContactModel>(shop_contact_id)?.FirstOrDefault();
		}
		/// <summary>
		/// Same null rule for the department end of the link.
		/// </summary>
		public ShopDepartmentModel GetShopDepartment()
		{
			return GetRelated<ShopDepartmentModel>(shop_department_id)?.FirstOrDefault();
		}

		#endregion

		#region Database: Columns

		/// <summary>
		/// shop_contact_id<para>Index: 1<para>Type: RowIdentifier</para></para>
		/// </summary>
		[Column("shop_contact_id")]
		[JsonProperty("shop_contact_id")]
		[Indexed]
		public RowIdentifier shop_contact_id
		{ 
			// Each row links one contact to one department through shop_contact_id and
			// shop_department_id. The key must match between getter and setter and must not be
			// reused by another property.
			get { return GetPropertyValue<RowIdentifier>(-1844748450997260505L); }
			set { SetPropertyValue<RowIdentifier>(-1844748450997260505L, value); }
		}

		/// <summary>
		/// Index: 2<para>Type: string(NOT NULL)</para>
		/// </summary>
		[Column("shop_contact2shop_department_type")]
		[JsonProperty("shop_contact2shop_department_type")]
		public string shop_contact2shop_department_type
		{
			// Returns an empty string instead of null to respect the NOT NULL column.
			get { return GetPropertyValue<string>(335126334139739482L) ?? string.Empty; }
			set { SetPropertyValue<string>(335126334139739482L, value); }
		}

		/// <summary>
		/// shop_department_id<para>Index: 3<para>Type: RowIdentifier</para></para>
		/// </summary>
		[Column("shop_department_id")]
		[JsonProperty("shop_department_id")]
		[Indexed]
		public RowIdentifier shop_department_id
		{ 
			get { return GetPropertyValue<RowIdentifier>(-6948900714901951985L); }
			set { SetPropertyValue<RowIdentifier>(-6948900714901951985L, value); }
		}

		#endregion
	}
}
