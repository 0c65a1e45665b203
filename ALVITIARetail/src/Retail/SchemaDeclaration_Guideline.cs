using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail
{
	public class SchemaDeclaration_Guideline : AbstractSchemaDeclaration
	{
		public SchemaDeclaration_Guideline()
		{
			this.RequireTable( "postool" );
			// Unlike most keys here, the three foreign keys of postool pass RequireIndex.Optional
			// rather than RequireIndex.Yes.
			this.RequireForeignKey( "postool", "type_postool_layout_id", RequireIndex.Optional );
			this.RequireRelation( "postool", "type_postool_layout_id", "list_type_postool_layout" );
			this.RequireForeignKey( "postool", "postool_postool_guideline_id", RequireIndex.Optional );
			this.RequireRelation( "postool", "postool_postool_guideline_id", "postool_guideline" );
			this.RequireForeignKey( "postool", "postool_postool_layout_id", RequireIndex.Optional );
			this.RequireRelation( "postool", "postool_postool_layout_id", "postool_layout" );

			this.RequireTable( "postool_guideline" );
			// This key is declared without a following RequireRelation call, so no target table is
			// named for it.
			this.RequireForeignKey( "postool_guideline", "postool_guideline_base_id", RequireIndex.Yes );
			this.RequireColumn( "postool_guideline", "postool_guideline_name", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_guideline", "postool_guideline_status", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_guideline", "postool_guideline_date_start", "UnixTimestamp", RequireIndex.Yes );
			this.RequireColumn( "postool_guideline", "postool_guideline_date_end", "UnixTimestamp", RequireIndex.Yes );

			this.RequireTable( "list_type_postool_layout" );
			this.RequireColumn( "list_type_postool_layout", "type_postool_layout_key", "string!", RequireIndex.Yes );
			this.RequireColumn( "list_type_postool_layout", "type_postool_layout_key", "string!", RequireIndex.Yes );
			this.RequireColumn( "list_type_postool_layout", "type_postool_layout_name", "string!", RequireIndex.Yes );

			// Join table between guidelines and layout types; besides the two keys, it stores a
			// layout group string and an is_active flag held as uint.
			this.RequireTable( "postool_guideline2type_postool_layout" );
			this.RequireForeignKey( "postool_guideline2type_postool_layout", "postool_guideline_id", RequireIndex.Yes );
			this.RequireRelation( "postool_guideline2type_postool_layout", "postool_guideline_id", "postool_guideline" );
			this.RequireForeignKey( "postool_guideline2type_postool_layout", "type_postool_layout_id", RequireIndex.Yes );
			this.RequireRelation( "postool_guideline2type_postool_layout", "type_postool_layout_id", "list_type_postool_layout" );
			// postool_layout_group also appears in postool_layout and postool_layout_rule with the
			// same string! type.
			this.RequireColumn( "postool_guideline2type_postool_layout", "postool_layout_group", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_guideline2type_postool_layout", "postool_guideline2type_postool_layout_is_active", "uint", RequireIndex.Yes );


			// Each layout row carries five numbered rendering file columns plus a separate plural
			// one, all declared with type string!.
			this.RequireTable( "postool_layout" );
			this.RequireForeignKey( "postool_layout", "postool_guideline_id", RequireIndex.Yes );
			this.RequireRelation( "postool_layout", "postool_guideline_id", "postool_guideline" );
			// type_postool_id is required as a foreign key with no RequireRelation after it,
			// unlike the other four keys of postool_layout.
			this.RequireForeignKey( "postool_layout", "type_postool_id", RequireIndex.Yes );
			this.RequireForeignKey( "postool_layout", "postool_layout_sis_id", RequireIndex.Yes );
			this.RequireRelation( "postool_layout", "postool_layout_sis_id", "sis" );
			this.RequireForeignKey( "postool_layout", "postool_layout_postool_id", RequireIndex.Yes );
			this.RequireRelation( "postool_layout", "postool_layout_postool_id", "postool" );
			this.RequireForeignKey( "postool_layout", "postool_layout_type_postool_layout_id", RequireIndex.Yes );
			this.RequireRelation( "postool_layout", "postool_layout_type_postool_layout_id", "list_type_postool_layout" );
			this.RequireColumn( "postool_layout", "postool_layout_group", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout", "postool_layout_rendering_file_guid1", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout", "postool_layout_rendering_file_guid2", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout", "postool_layout_rendering_file_guid3", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout", "postool_layout_rendering_file_guid4", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout", "postool_layout_rendering_file_guid5", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout", "postool_layout_rendering_file_guids", "string!", RequireIndex.Yes );

			// The port table declares foreign keys only, with no relations. Its product and
			// material type ids are kept in string! columns rather than as keys, and only the
			// layout key is marked RequireIndex.Optional.
			this.RequireTable( "postool_layout_port" );
			this.RequireForeignKey( "postool_layout_port", "postool_layout_port_postool_layout_id", RequireIndex.Optional );
			this.RequireForeignKey( "postool_layout_port", "postool_layout_port_division_id", RequireIndex.Yes );
			this.RequireForeignKey( "postool_layout_port", "postool_layout_port_type_postool_id", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_port", "postool_layout_port_type_product_ids", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_port", "postool_layout_port_type_material_ids", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_port", "postool_layout_port_postool_port", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_port", "postool_layout_port_comment", "string!", RequireIndex.Yes );

			// Rule rows hang off a guideline through postool_guideline_id, again without a
			// relation call, and hold a group, an int count of tools and ten numbered name
			// columns.
			this.RequireTable( "postool_layout_rule" );
			this.RequireForeignKey( "postool_layout_rule", "postool_guideline_id", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_rule", "postool_layout_group", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_rule", "postool_layout_count_postools", "int", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_rule", "postool_layout_name_1", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_rule", "postool_layout_name_2", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_rule", "postool_layout_name_3", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_rule", "postool_layout_name_4", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_rule", "postool_layout_name_5", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_rule", "postool_layout_name_6", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_rule", "postool_layout_name_7", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_rule", "postool_layout_name_8", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_rule", "postool_layout_name_9", "string!", RequireIndex.Yes );
			this.RequireColumn( "postool_layout_rule", "postool_layout_name_10", "string!", RequireIndex.Yes );
		}
	}
}
