/*
 * Declares the rmd_space table schema by mapping each column name to a CLR type and linking the
 * table to RmdSpaceModel. Four columns are registered with mustBeCoveredByServerQueryResult set to
 * true. What that flag does is decided by the Table base class.
 */
using System;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models {
	public sealed class RmdSpaceTable : Table {
		public RmdSpaceTable() : base("rmd_space", typeof(RmdSpaceModel)) {
			// The graphic and space sizes use double?, so a missing size can be held as null
			// instead of being forced to zero.
			this.AddMapping( "rmd_graphic_height", typeof(double?) );
			this.AddMapping( "rmd_graphic_height_sight", typeof(double?) );
			this.AddMapping( "rmd_graphic_width", typeof(double?) );
			this.AddMapping( "rmd_graphic_width_sight", typeof(double?) );
			this.AddMapping( "rmd_space_comment", typeof(String) );
			// Both availability bounds are stored as UnixTimestamp values.
			this.AddMapping( "rmd_space_date_available_from", typeof( UnixTimestamp ) );
			this.AddMapping( "rmd_space_date_available_to", typeof( UnixTimestamp ) );
			this.AddMapping( "rmd_space_division_cluster_id", typeof( RowIdentifier ) );
			this.AddMapping( "rmd_space_division_id", typeof( RowIdentifier ) );
			// The group is mapped twice: once as the text column rmd_space_group and once as the
			// RowIdentifier column rmd_space_rmd_space_group_id, and both carry the flag.
			this.AddMapping( "rmd_space_group", typeof(String), mustBeCoveredByServerQueryResult:true);
			this.AddMapping( "rmd_space_group_sub", typeof(String) );
			this.AddMapping( "rmd_space_height", typeof(double?) );
			this.AddMapping( "rmd_space_installation_by", typeof( String ) );
			this.AddMapping( "rmd_space_location", typeof(String) );
			this.AddMapping( "rmd_space_location_name", typeof(String) );
			this.AddMapping( "rmd_space_location_sub", typeof(String) );
			this.AddMapping( "rmd_space_name", typeof(String) );
			this.AddMapping( "rmd_space_param1", typeof(String) );
			this.AddMapping( "rmd_space_param2", typeof(String) );
			this.AddMapping( "rmd_space_position", typeof(String) );
			this.AddMapping( "rmd_space_position_sub", typeof(String) );
			this.AddMapping( "rmd_space_postool_id", typeof( RowIdentifier ) );
			// The priority is unsigned, so negative values cannot be represented in this column.
			this.AddMapping( "rmd_space_prio", typeof(uint) );
			this.AddMapping( "rmd_space_rmd_space_group_id", typeof( RowIdentifier ), mustBeCoveredByServerQueryResult:true);
			this.AddMapping( "rmd_space_serial", typeof(String), mustBeCoveredByServerQueryResult:true);
			this.AddMapping( "rmd_space_shape", typeof(String) );
			this.AddMapping( "rmd_space_shop_department_id", typeof( RowIdentifier ) );
			this.AddMapping( "rmd_space_shop_id", typeof( RowIdentifier ) );
			this.AddMapping( "rmd_space_sis_id", typeof( RowIdentifier ) );
			this.AddMapping( "rmd_space_status", typeof(String) );
			this.AddMapping( "rmd_space_type_material_id", typeof( RowIdentifier ) );
			// The material requirement is also unsigned and sits next to its type material
			// RowIdentifier.
			this.AddMapping( "rmd_space_type_material_requirement", typeof( uint ) );
			this.AddMapping( "rmd_space_type_rmd_space_id", typeof( RowIdentifier ), mustBeCoveredByServerQueryResult:true);
			this.AddMapping( "rmd_space_user_id", typeof( RowIdentifier ) );
			this.AddMapping( "rmd_space_width", typeof(double?) );
		}
	}
}
