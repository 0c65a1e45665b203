/*
 * Registers the list_type_rmd_space columns and their .NET types with the base Table, naming
 * ListTypeRmdSpaceModel as the model class for its rows. Every name and type here mirrors a Column
 * property on that model, so the two lists must change together.
 */
using System;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
    public sealed class ListTypeRmdSpaceTable : ALVITIA.DatabaseSchema.Table
    {
        /// <summary>
        /// The table name passed here matches the Table attribute on the model.
        /// </summary>
        public ListTypeRmdSpaceTable() : base( "list_type_rmd_space", typeof(ListTypeRmdSpaceModel) )
        {
            // Nullable doubles let the column hold no value; the model exposes them as double?
            // properties.
            AddMapping( "rmd_graphic_height", typeof(double?) );
            AddMapping( "rmd_graphic_height_sight", typeof(double?) );
            AddMapping( "rmd_graphic_width", typeof(double?) );
            AddMapping( "rmd_graphic_width_sight", typeof(double?) );
            AddMapping( "rmd_space_has_serial", typeof(UInt32) );
            AddMapping( "type_postool_filter", typeof(String) );
            AddMapping( "type_rmd_space_amount", typeof(UInt32) );
            AddMapping( "type_rmd_space_bg_color", typeof(String) );
            AddMapping( "type_rmd_space_comment", typeof(String) );
            AddMapping( "type_rmd_space_costs_production1", typeof(double?) );
            AddMapping( "type_rmd_space_costs_production2", typeof(double?) );
            AddMapping( "type_rmd_space_costs_production3", typeof(double?) );
            // These row identifiers are the foreign keys that the model's relation lookups read.
            AddMapping( "type_rmd_space_division_cluster_id", typeof(ALVITIA.Standard.RowIdentifier) );
            AddMapping( "type_rmd_space_division_id", typeof(ALVITIA.Standard.RowIdentifier) );
            AddMapping( "type_rmd_space_file_guid", typeof(String) );
            // The third argument is true only for the group and type columns, the same two the
            // model marks Indexed.
            AddMapping( "type_rmd_space_group", typeof(String), true );
            AddMapping( "type_rmd_space_group_sub", typeof(String) );
            AddMapping( "type_rmd_space_height", typeof(double?) );
            AddMapping( "type_rmd_space_name", typeof(String) );
            AddMapping( "type_rmd_space_param1", typeof(String) );
            AddMapping( "type_rmd_space_param2", typeof(String) );
            AddMapping( "type_rmd_space_type", typeof(String), true );
            AddMapping( "type_rmd_space_type_material_id", typeof(ALVITIA.Standard.RowIdentifier) );
            AddMapping( "type_rmd_space_type_postool_id", typeof(ALVITIA.Standard.RowIdentifier) );
            AddMapping( "type_rmd_space_user_id", typeof(ALVITIA.Standard.RowIdentifier) );
            AddMapping( "type_rmd_space_width", typeof(double?) );

        }
    }
}
