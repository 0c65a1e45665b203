/*
 * Maps one row of the list_type_rmd_space table to an object whose properties read and write
 * column values through GetPropertyValue and SetPropertyValue, keyed by NameOf entries. The model
 * is paired with ListTypeRmdSpaceTable, which registers the same column names and types, so the
 * two must be changed together when a column is added or renamed. Five foreign-key properties feed
 * the GetRelated lookups. The division and division cluster ids are also resolved through services
 * fetched from Wrapper. The display-name overrides build the short and long labels from the name,
 * group, sub-group and the resolved division's title.
 */
using System.Linq;
using System.Text;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.Standard;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    /// <summary>
    /// The table name here matches the one the paired table class passes to its base constructor.
    /// </summary>
    [Table("list_type_rmd_space")]
    public sealed class ListTypeRmdSpaceModel : Model<ListTypeRmdSpaceTable>
    {
        /// <summary>
        /// The caller's parameters decide the creation mode and the row identity.
        /// </summary>
        public ListTypeRmdSpaceModel( ModelParameters parameters ) : base( parameters ) {}

        /// <summary>
        /// Private parameterless constructor that builds the model with ModelCreationMode.Invalid
        /// and no server or row id.
        /// </summary>
        ListTypeRmdSpaceModel() : base( new ModelParameters { Mode = ModelCreationMode.Invalid } ) {}

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserialising: the server_id and id JSON
        /// values select an existing row, and the remaining JSON properties are then applied
        /// through the property setters.
        /// </summary>
        [JsonConstructor]
        ListTypeRmdSpaceModel( [JsonProperty( "server_id" )] ServerIdentifier server_id, [JsonProperty( "id" )] RowIdentifier id )
            : base( new ModelParameters { Mode = ModelCreationMode.Existing, server_id = server_id, id = id } ) {}

        /// <summary>
        /// Each of the five relation methods passes one foreign-key column to GetRelated and
        /// returns the first match. The null-conditional call makes the result null both when
        /// GetRelated returns null and when it yields nothing.
        /// </summary>
        public ListDivisionClusterModel GetListDivisionCluster()
        {
            var result = GetRelated<ListDivisionClusterModel>( type_rmd_space_division_cluster_id );

            return result?.FirstOrDefault();
        }

        /// <summary>
        /// Returns a ListDivisionModel for the same division id that GetDivision resolves through
        /// ListDivisionService, so changing type_rmd_space_division_id changes both results.
        /// </summary>
        public ListDivisionModel GetListDivision()
        {
            var result = GetRelated<ListDivisionModel>( type_rmd_space_division_id );

            return result?.FirstOrDefault();
        }

        public UserModel GetUser()
        {
            var result = GetRelated<UserModel>( type_rmd_space_user_id );

            return result?.FirstOrDefault();
        }

        public ListTypeMaterialModel GetListTypeMaterial()
        {
            var result = GetRelated<ListTypeMaterialModel>( type_rmd_space_type_material_id );

            return result?.FirstOrDefault();
        }

        public ListTypePostoolModel GetListTypePostool()
        {
            var result = GetRelated<ListTypePostoolModel>( type_rmd_space_type_postool_id );

            return result?.FirstOrDefault();
        }

        /// <summary>
        /// Every column property below follows one pattern: the Column attribute names the database
        /// field, JsonProperty names the JSON key, and the accessors go through the base class
        /// storage by the NameOf key. The nullable doubles and the uints pass through the named
        /// JSON converters.
        /// </summary>
        [Column( "rmd_graphic_height" )]
        [JsonProperty( "rmd_graphic_height" )]
        [JsonConverter( typeof(NullableDoubleConverter) )]
        public double? rmd_graphic_height
        {
            get { return GetPropertyValue<double?>( NameOf.rmd_graphic_height ); }
            set { SetPropertyValue( NameOf.rmd_graphic_height, value ); }
        }

        [Column( "rmd_graphic_height_sight" )]
        [JsonProperty( "rmd_graphic_height_sight" )]
        [JsonConverter( typeof(NullableDoubleConverter) )]
        public double? rmd_graphic_height_sight
        {
            get { return GetPropertyValue<double?>( NameOf.rmd_graphic_height_sight ); }
            set { SetPropertyValue( NameOf.rmd_graphic_height_sight, value ); }
        }
        [Column( "rmd_graphic_width" )]
        [JsonProperty( "rmd_graphic_width" )]
        [JsonConverter( typeof(NullableDoubleConverter) )]
        public double? rmd_graphic_width
        {
            get { return GetPropertyValue<double?>( NameOf.rmd_graphic_width ); }
            set { SetPropertyValue( NameOf.rmd_graphic_width, value ); }
        }

        [Column( "rmd_graphic_width_sight" )]
        [JsonProperty( "rmd_graphic_width_sight" )]
        [JsonConverter( typeof(NullableDoubleConverter) )]
        public double? rmd_graphic_width_sight
        {
            get { return GetPropertyValue<double?>( NameOf.rmd_graphic_width_sight ); }
            set { SetPropertyValue( NameOf.rmd_graphic_width_sight, value ); }
        }

        [Column( "rmd_space_has_serial" )]
        [JsonProperty( "rmd_space_has_serial" )]
        [JsonConverter( typeof(UnsignedIntConverter) )]
        public uint rmd_space_has_serial
        {
            get { return GetPropertyValue<uint>( NameOf.rmd_space_has_serial ); }
            set { SetPropertyValue( NameOf.rmd_space_has_serial, value ); }
        }
        /// <summary>
        /// String getters turn a stored null into an empty string, so readers never receive null
        /// from these properties. The setter still stores whatever is assigned, null included.
        /// </summary>
        [Column( "type_postool_filter" )]
        [JsonProperty( "type_postool_filter" )]
        public string type_postool_filter
        {
            get { return GetPropertyValue<string>( NameOf.type_postool_filter ) ?? string.Empty; }
            set { SetPropertyValue( NameOf.type_postool_filter, value ); }
        }

        [Column( "type_rmd_space_amount" )]
        [JsonProperty( "type_rmd_space_amount" )]
        [JsonConverter( typeof(UnsignedIntConverter) )]
        public uint type_rmd_space_amount
        {
            get { return GetPropertyValue<uint>( NameOf.type_rmd_space_amount ); }
            set { SetPropertyValue( NameOf.type_rmd_space_amount, value ); }
        }

        [Column( "type_rmd_space_bg_color" )]
        [JsonProperty( "type_rmd_space_bg_color" )]
        public string type_rmd_space_bg_color
        {
            get { return GetPropertyValue<string>( NameOf.type_rmd_space_bg_color ) ?? string.Empty; }
            set { SetPropertyValue( NameOf.type_rmd_space_bg_color, value ); }
        }

        [Column( "type_rmd_space_comment" )]
        [JsonProperty( "type_rmd_space_comment" )]
        public string type_rmd_space_comment
        {
            get { return GetPropertyValue<string>( NameOf.type_rmd_space_comment ) ?? string.Empty; }
            set { SetPropertyValue( NameOf.type_rmd_space_comment, value ); }
        }

        [Column( "type_rmd_space_costs_production1" )]
        [JsonProperty( "type_rmd_space_costs_production1" )]
        [JsonConverter( typeof(NullableDoubleConverter) )]
        public double? type_rmd_space_costs_production1
        {
            get { return GetPropertyValue<double?>( NameOf.type_rmd_space_costs_production1 ); }
            set { SetPropertyValue( NameOf.type_rmd_space_costs_production1, value ); }
        }

        [Column( "type_rmd_space_costs_production2" )]
        [JsonProperty( "type_rmd_space_costs_production2" )]
        [JsonConverter( typeof(NullableDoubleConverter) )]
        public double? type_rmd_space_costs_production2
        {
            get { return GetPropertyValue<double?>( NameOf.type_rmd_space_costs_production2 ); }
            set { SetPropertyValue( NameOf.type_rmd_space_costs_production2, value ); }
        }

        [Column( "type_rmd_space_costs_production3" )]
        [JsonProperty( "type_rmd_space_costs_production3" )]
        [JsonConverter( typeof(NullableDoubleConverter) )]
        public double? type_rmd_space_costs_production3
        {
            get { return GetPropertyValue<double?>( NameOf.type_rmd_space_costs_production3 ); }
            set { SetPropertyValue( NameOf.type_rmd_space_costs_production3, value ); }
        }

        /// <summary>
        /// Id column used by both GetListDivisionCluster and GetDivisionCluster.
        /// </summary>
        [Column( "type_rmd_space_division_cluster_id" )]
        [JsonProperty( "type_rmd_space_division_cluster_id" )]
        public RowIdentifier type_rmd_space_division_cluster_id
        {
            get { return GetPropertyValue<RowIdentifier>( NameOf.type_rmd_space_division_cluster_id ); }
            set { SetPropertyValue( NameOf.type_rmd_space_division_cluster_id, value ); }
        }

        /// <summary>
        /// Id column read by GetListDivision and GetDivision, and written by the OTHER factory with
        /// the given division's id.
        /// </summary>
        [Column( "type_rmd_space_division_id" )]
        [JsonProperty( "type_rmd_space_division_id" )]
        public RowIdentifier type_rmd_space_division_id
        {
            get { return GetPropertyValue<RowIdentifier>( NameOf.type_rmd_space_division_id ); }
            set { SetPropertyValue( NameOf.type_rmd_space_division_id, value ); }
        }

        [Column( "type_rmd_space_file_guid" )]
        [JsonProperty( "type_rmd_space_file_guid" )]
        public string type_rmd_space_file_guid
        {
            get { return GetPropertyValue<string>( NameOf.type_rmd_space_file_guid ) ?? string.Empty; }
            set { SetPropertyValue( NameOf.type_rmd_space_file_guid, value ); }
        }

        /// <summary>
        /// Marked Indexed; the paired table registers this column with its third AddMapping
        /// argument set to true, as it does for type_rmd_space_type.
        /// </summary>
        [Column( "type_rmd_space_group" )]
        [JsonProperty( "type_rmd_space_group" )]
        [Indexed]
        public string type_rmd_space_group
        {
            get { return GetPropertyValue<string>( NameOf.type_rmd_space_group ) ?? string.Empty; }
            set { SetPropertyValue( NameOf.type_rmd_space_group, value ); }
        }

        /// <summary>
        /// The long display name compares this value against type_rmd_space_group and
        /// type_rmd_space_name to decide whether to show it.
        /// </summary>
        [Column( "type_rmd_space_group_sub" )]
        [JsonProperty( "type_rmd_space_group_sub" )]
        public string type_rmd_space_group_sub
        {
            get { return GetPropertyValue<string>( NameOf.type_rmd_space_group_sub ) ?? string.Empty; }
            set { SetPropertyValue( NameOf.type_rmd_space_group_sub, value ); }
        }

        [Column( "type_rmd_space_height" )]
        [JsonProperty( "type_rmd_space_height" )]
        [JsonConverter( typeof(NullableDoubleConverter) )]
        public double? type_rmd_space_height
        {
            get { return GetPropertyValue<double?>( NameOf.type_rmd_space_height ); }
            set { SetPropertyValue( NameOf.type_rmd_space_height, value ); }
        }

        /// <summary>
        /// Used alone as the short display name and as the last part of the long one.
        /// </summary>
        [Column( "type_rmd_space_name" )]
        [JsonProperty( "type_rmd_space_name" )]
        public string type_rmd_space_name
        {
            get { return GetPropertyValue<string>( NameOf.type_rmd_space_name ) ?? string.Empty; }
            set { SetPropertyValue( NameOf.type_rmd_space_name, value ); }
        }

        [Column( "type_rmd_space_param1" )]
        [JsonProperty( "type_rmd_space_param1" )]
        public string type_rmd_space_param1
        {
            get { return GetPropertyValue<string>( NameOf.type_rmd_space_param1 ) ?? string.Empty; }
            set { SetPropertyValue( NameOf.type_rmd_space_param1, value ); }
        }
        [Column( "type_rmd_space_param2" )]
        [JsonProperty( "type_rmd_space_param2" )]
        public string type_rmd_space_param2
        {
            get { return GetPropertyValue<string>( NameOf.type_rmd_space_param2 ) ?? string.Empty; }
            set { SetPropertyValue( NameOf.type_rmd_space_param2, value ); }
        }

        [Column( "type_rmd_space_type" )]
        [JsonProperty( "type_rmd_space_type" )]
        [Indexed]
        public string type_rmd_space_type
        {
            get { return GetPropertyValue<string>( NameOf.type_rmd_space_type ) ?? string.Empty; }
            set { SetPropertyValue( NameOf.type_rmd_space_type, value ); }
        }

        [Column( "type_rmd_space_type_material_id" )]
        [JsonProperty( "type_rmd_space_type_material_id" )]
        public RowIdentifier type_rmd_space_type_material_id
        {
            get { return GetPropertyValue<RowIdentifier>( NameOf.type_rmd_space_type_material_id ); }
            set { SetPropertyValue( NameOf.type_rmd_space_type_material_id, value ); }
        }

        [Column( "type_rmd_space_type_postool_id" )]
        [JsonProperty( "type_rmd_space_type_postool_id" )]
        public RowIdentifier type_rmd_space_type_postool_id
        {
            get { return GetPropertyValue<RowIdentifier>( NameOf.type_rmd_space_type_postool_id ); }
            set { SetPropertyValue( NameOf.type_rmd_space_type_postool_id, value ); }
        }

        [Column( "type_rmd_space_user_id" )]
        [JsonProperty( "type_rmd_space_user_id" )]
        public RowIdentifier type_rmd_space_user_id
        {
            get { return GetPropertyValue<RowIdentifier>( NameOf.type_rmd_space_user_id ); }
            set { SetPropertyValue( NameOf.type_rmd_space_user_id, value ); }
        }

        [Column( "type_rmd_space_width" )]
        [JsonProperty( "type_rmd_space_width" )]
        [JsonConverter( typeof(NullableDoubleConverter) )]
        public double? type_rmd_space_width
        {
            get { return GetPropertyValue<double?>( NameOf.type_rmd_space_width ); }
            set { SetPropertyValue( NameOf.type_rmd_space_width, value ); }
        }

        /// <summary>
        /// Builds a model over row id 0 via TableInstance.FromExisting and fills in only the name
        /// and division id. The name is the translated key, followed by ": " and the division title
        /// only when division_id is above zero. For a division with id 7 and title Food, the name
        /// becomes the translated text plus ": Food"; id 0 gives the translated text alone.
        /// </summary>
        public static ListTypeRmdSpaceModel OTHER( Wrapper wrapper, ServerIdentifier server_id, Division d )
        {
            return new ListTypeRmdSpaceModel( TableInstance.FromExisting( wrapper, server_id, 0 ) ) { type_rmd_space_name = "#type_rmd_space_name_other".Translate() + ( d.division_id > 0 ? ": " + d.division_title : "" ), type_rmd_space_division_id = d.division_id };
        }

        /// <summary>
        /// Resolves the division through ListDivisionService using the stored id and this model's
        /// server_id, unlike GetListDivision, which uses GetRelated.
        /// </summary>
        public Division GetDivision()
        {
            return Wrapper.Get<ListDivisionService>().Get( type_rmd_space_division_id, server_id );
        }

        /// <summary>
        /// Same service lookup as GetDivision, keyed by the cluster id column.
        /// </summary>
        public DivisionCluster GetDivisionCluster()
        {
            return Wrapper.Get<ListDivisionClusterService>().Get( type_rmd_space_division_cluster_id, server_id );
        }

        /// <summary>
        /// Joins the division title, group, sub-group and name with " - " separators; the division
        /// title is always the first part and the name always the last.
        /// </summary>
        protected override string _getDisplayNameLong()
        {
            if(this.type_rmd_space_name==null)
                this.type_rmd_space_name=string.Empty;
            var sb = new StringBuilder();
            // The division title is read straight from the service result and is appended even
            // when it is empty, in which case the label begins with " - ".
            var div = this.GetDivision();
            sb.Append( div.division_title );
            sb.Append( " - " );
            // The group is added only when it is non-empty, followed by its own separator.
            if ( !string.IsNullOrEmpty( type_rmd_space_group ) )
            {
                sb.Append( type_rmd_space_group );
                sb.Append( " - " );
            }
            // The sub-group is skipped when it is empty, when it equals the group, or when the
            // name already contains it (a case-sensitive ordinal check). Example: division North,
            // group Shelf, sub-group Top and name Shelf A give "North - Shelf - Top - Shelf A".
            // With the name Top Shelf the sub-group is dropped, giving "North - Shelf - Top
            // Shelf".
            if ( !string.IsNullOrEmpty( type_rmd_space_group_sub )
                 && type_rmd_space_group_sub != type_rmd_space_group
                 && !type_rmd_space_name.Contains(type_rmd_space_group_sub))
            {
                sb.Append( type_rmd_space_group_sub );
                sb.Append( " - " );
            }
            sb.Append( type_rmd_space_name );
            return sb.ToString();
        }

        /// <summary>
        /// Returns the name alone, with no division lookup.
        /// </summary>
        protected override string _getDisplayNameShort()
        {
            return type_rmd_space_name ?? string.Empty;
        }
    }
}
