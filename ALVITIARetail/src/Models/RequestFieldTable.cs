/*
 * Declares the request_field table schema for RequestFieldModel as 26 column mappings: 11 String
 * columns and 15 UInt32 columns. Each call pairs a column name with the value type that columns
 * are read and written as.
 */
using System;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;



namespace ALVITIA.Models
{
	public sealed class RequestFieldTable : Table
	{
		public RequestFieldTable() : base( "request_field", typeof( RequestFieldModel ) )
		{
			AddMapping( "request_field_barcode_scanner_getrow_code", typeof( String ) );
			// Six cachekey_include columns stored as UInt32; their names list field, formdata,
			// issue, lifecycleevent, shop and status.
			AddMapping( "request_field_cachekey_include_field", typeof( UInt32 ) );
			AddMapping( "request_field_cachekey_include_formdata", typeof( UInt32 ) );
			AddMapping( "request_field_cachekey_include_issue", typeof( UInt32 ) );
			AddMapping( "request_field_cachekey_include_lifecycleevent", typeof( UInt32 ) );
			AddMapping( "request_field_cachekey_include_shop", typeof( UInt32 ) );
			AddMapping( "request_field_cachekey_include_status", typeof( UInt32 ) );
			AddMapping( "request_field_has_barcode_scanner", typeof( UInt32 ) );
			AddMapping( "request_field_helptext", typeof( String ) );
			AddMapping( "request_field_in_database", typeof( UInt32 ) );
			AddMapping( "request_field_is_assignee", typeof( UInt32 ) );
			// Four is_shared columns, all UInt32, covering allow_inconsistency, ask_confirmation,
			// on_create and on_edit.
			AddMapping( "request_field_is_shared_allow_inconsistency", typeof( UInt32 ) );
			AddMapping( "request_field_is_shared_ask_confirmation", typeof( UInt32 ) );
			AddMapping( "request_field_is_shared_on_create", typeof( UInt32 ) );
			AddMapping( "request_field_is_shared_on_edit", typeof( UInt32 ) );
			AddMapping( "request_field_is_watcher", typeof( UInt32 ) );
			AddMapping( "request_field_name", typeof( String ) );
			AddMapping( "request_field_source", typeof( String ) );
			AddMapping( "request_field_source_transform_label_request_rule_code", typeof( String ) );
			AddMapping( "request_field_source_transform_row_request_rule_code", typeof( String ) );
			// source2 to source4 are String columns alongside request_field_source, each mapped on
			// its own.
			AddMapping( "request_field_source2", typeof( String ) );
			AddMapping( "request_field_source3", typeof( String ) );
			AddMapping( "request_field_source4", typeof( String ) );
			AddMapping( "request_field_title", typeof( String ) );
			AddMapping( "request_field_type", typeof( String ) );
			// The last mapping; like the other UInt32 columns it is read with that type rather
			// than bool.
			AddMapping( "request_field_use_app_cell_layout", typeof( UInt32 ) );
		}
	}
}
