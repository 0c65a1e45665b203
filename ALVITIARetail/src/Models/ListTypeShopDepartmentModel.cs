/*
 * Maps a list_type_shop_department row to a model with four string columns: three division-related
 * id columns held as text and one title. The getters turn a stored null into an empty string. Both
 * display-name overrides fall back to a translated label plus the row id when NullIfEmpty turns
 * the title into null.
 */
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using Newtonsoft.Json;


namespace ALVITIA.Models
{
    [Table("list_type_shop_department")]
    public sealed class ListTypeShopDepartmentModel : Model<ListTypeShopDepartmentTable>
    {
        
		public ListTypeShopDepartmentModel( ModelParameters parameters ) : base( parameters ) {}

        /// <summary>
        /// Private constructor in Invalid mode; the JSON constructor below instead binds server_id
        /// and id to an existing row.
        /// </summary>
        ListTypeShopDepartmentModel() : base( new ModelParameters { Mode = ModelCreationMode.Invalid } ) {}

        [JsonConstructor]
        ListTypeShopDepartmentModel( [JsonProperty( "server_id" )] ServerIdentifier server_id, [JsonProperty( "id" )] RowIdentifier id )
            : base( new ModelParameters { Mode = ModelCreationMode.Existing, server_id = server_id, id = id } ) {}
			
		/// <summary>
		/// The id columns are stored and returned as raw strings; the model does no parsing of
		/// them.
		/// </summary>
		[Column("type_shop_department_division_cluster_ids")]
		[JsonProperty("type_shop_department_division_cluster_ids")]
		public string type_shop_department_division_cluster_ids
		{
			get { return GetPropertyValue<string>(NameOf.type_shop_department_division_cluster_ids) ?? string.Empty; }
			set { SetPropertyValue(NameOf.type_shop_department_division_cluster_ids, value); }
		}
			
		[Column("type_shop_department_division_ids")]
		[JsonProperty("type_shop_department_division_ids")]
		public string type_shop_department_division_ids
		{
			get { return GetPropertyValue<string>(NameOf.type_shop_department_division_ids) ?? string.Empty; }
			set { SetPropertyValue(NameOf.type_shop_department_division_ids, value); }
		}
			
		[Column("type_shop_department_division_sub_ids")]
		[JsonProperty("type_shop_department_division_sub_ids")]
		public string type_shop_department_division_sub_ids
		{
			get { return GetPropertyValue<string>(NameOf.type_shop_department_division_sub_ids) ?? string.Empty; }
			set { SetPropertyValue(NameOf.type_shop_department_division_sub_ids, value); }
		}
			
		[Column("type_shop_department_title")]
		[JsonProperty("type_shop_department_title")]
		public string type_shop_department_title
		{
			get { return GetPropertyValue<string>(NameOf.type_shop_department_title) ?? string.Empty; }
			set { SetPropertyValue(NameOf.type_shop_department_title, value); }
		}

        protected override string _getDisplayNameLong()
        {
            // Because + binds tighter than ??, the fallback is the translated text with the id
            // appended: for id 42 it is the translated text followed by 42. The short form below
            // returns the same string.
            return type_shop_department_title.NullIfEmpty() ?? "#shop_department short ".Translate() + id.ToString();
        }

        protected override string _getDisplayNameShort()
        {
            return type_shop_department_title.NullIfEmpty() ?? "#shop_department short ".Translate() + id.ToString();
        }
      	
	}
}
