/*
 * Builds a schema requirement set for time tracking from its constructor, which names five tables
 * and lists each table's columns with a type string and an index option. time_record and
 * app_user_activity share a layout: start and stop timestamps, a comment and a source, five
 * numbered slots each of text, data, id and guid parameters, then user and app identity columns.
 * time_user holds per-user settings, and time_vehicle and time_list_type_vehicle hold vehicle
 * rows. No foreign keys or relations are declared, so tables are linked only through plain string
 * columns.
 */
using System;
using DateTime = System.DateTime;

namespace ALVITIA.Retail {
	/// <summary>
	/// Has no members besides its constructor, so its whole effect is the set of inherited calls
	/// made there.
	/// </summary>
	public class SchemaDeclaration_Time : ALVITIA.DatabaseSchema.AbstractSchemaDeclaration {

		/// <summary>
		/// Takes no arguments and makes the same declarations for every instance. Each
		/// RequireColumn repeats its table name as a literal instead of reusing it from the
		/// RequireTable call, so renaming a table means changing every one of its calls.
		/// </summary>
		public SchemaDeclaration_Time() {

			// Each table's RequireTable call comes right before its columns, and all five tables
			// in this constructor follow that grouping.
			this.RequireTable("time_record");
			// "string!" is the type string for every text-like column in this constructor; the id
			// slots use "long?" instead.
			this.RequireColumn("time_record", "time_record_type", "string!", DatabaseSchema.RequireIndex.None);
			// Start and stop are separate "UnixTimestamp" columns and no column stores a duration,
			// so elapsed time has to be worked out from the two values.
			this.RequireColumn("time_record", "time_record_time_start", "UnixTimestamp", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_time_stop", "UnixTimestamp", DatabaseSchema.RequireIndex.None);
			// Coordinates are split into "double" latitude and longitude columns, one pair for the
			// start point and one for the stop point, matching the two timestamps.
			this.RequireColumn("time_record", "time_record_geo_start_lat", "double", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_geo_start_lng", "double", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_geo_stop_lat", "double", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_geo_stop_lng", "double", DatabaseSchema.RequireIndex.None);
			// Postal code and city are stored per endpoint as two strings, beside the coordinate
			// pairs and separate from them.
			this.RequireColumn("time_record", "time_record_addr_start_zip", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_addr_start_city", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_addr_stop_zip", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_addr_stop_city", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_comment", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_source", "string!", DatabaseSchema.RequireIndex.None);
			// This is the first of four groups of five numbered slots, in the order text, data,
			// id, guid. The same twenty-slot layout appears again in app_user_activity under that
			// table's prefix.
			this.RequireColumn("time_record", "time_record_param_text_1", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_text_2", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_text_3", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_text_4", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_text_5", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_data_1", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_data_2", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_data_3", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_data_4", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_data_5", "string!", DatabaseSchema.RequireIndex.None);
			// The id slots are the only columns in this constructor with type "long?"; every other
			// slot group uses "string!".
			this.RequireColumn("time_record", "time_record_param_id_1", "long?", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_id_2", "long?", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_id_3", "long?", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_id_4", "long?", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_id_5", "long?", DatabaseSchema.RequireIndex.None);
			// Guid slots are declared as "string!" rather than as a separate guid type, the same
			// as user_guid below.
			this.RequireColumn("time_record", "time_record_param_guid_1", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_guid_2", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_guid_3", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_guid_4", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "time_record_param_guid_5", "string!", DatabaseSchema.RequireIndex.None);
			// This is the only column of time_record that asks for an index (RequireIndex.Normal);
			// every other column here passes RequireIndex.None.
			this.RequireColumn("time_record", "user_guid", "string!", DatabaseSchema.RequireIndex.Normal);
			// Device and app identity are stored as unindexed strings on each time row, not in a
			// table of their own.
			this.RequireColumn("time_record", "app_device_imei", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "app_device_name", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "app_name", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_record", "app_version_name", "string!", DatabaseSchema.RequireIndex.None);
			// Uses "uint", the same type string as every column whose name starts with is_ in this
			// constructor.
			this.RequireColumn("time_record", "time_record_is_autopaused", "uint", DatabaseSchema.RequireIndex.None);

			// time_vehicle declares no column that links it to a user or to time_record.
			this.RequireTable("time_vehicle");
			// Refers to time_list_type_vehicle only through a string guid column; no
			// RequireForeignKey or RequireRelation call ties the two tables together.
			this.RequireColumn("time_vehicle", "time_type_vehicle_guid", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_vehicle", "time_vehicle_is_current", "uint", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_vehicle", "time_vehicle_license_plate", "string!", DatabaseSchema.RequireIndex.None);
			// Aliases are a single string column next to the plate, so all aliases for a vehicle
			// share that one field.
			this.RequireColumn("time_vehicle", "time_vehicle_license_plate_aliases", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_vehicle", "time_vehicle_owner", "string!", DatabaseSchema.RequireIndex.None);

			// Per-user settings. user_guid appears here too, but unlike time_record's user_guid it
			// passes RequireIndex.None.
			this.RequireTable("time_user");
			this.RequireColumn("time_user", "user_guid", "string!", DatabaseSchema.RequireIndex.None);
			// Three numbered external id columns, all unindexed strings.
			this.RequireColumn("time_user", "user_ext_id1", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_user", "user_ext_id2", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_user", "user_ext_id3", "string!", DatabaseSchema.RequireIndex.None);
			// The is_ flags are "uint", and time_user_break_time_max, a count-like value, is also
			// "uint".
			this.RequireColumn("time_user", "time_user_is_time_enabled", "uint", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_user", "time_user_is_recording_enabled", "uint", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_user", "time_user_break_time_max", "uint", DatabaseSchema.RequireIndex.None);
			// Work start and stop are "string!" columns rather than "UnixTimestamp" like the
			// record times, so their format depends on whatever writes them.
			this.RequireColumn("time_user", "time_user_work_time_start", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_user", "time_user_work_time_stop", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_user", "time_user_is_mileage_required", "uint", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_user", "time_user_geotracking_mode", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("time_user", "time_user_is_timeicon_visible", "uint", DatabaseSchema.RequireIndex.None);

			// A lookup table with a single declared column; no other call in this constructor adds
			// to it.
			this.RequireTable("time_list_type_vehicle");
			this.RequireColumn("time_list_type_vehicle", "time_type_vehicle_name", "string!", DatabaseSchema.RequireIndex.None);

			// Has the same shape as time_record but without the geo, address, autopause and IMEI
			// columns. Every column here, the user guid included, carries the app_user_activity_
			// prefix.
			this.RequireTable("app_user_activity");
			this.RequireColumn("app_user_activity", "app_user_activity_type", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_time_start", "UnixTimestamp", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_time_stop", "UnixTimestamp", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_comment", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_source", "string!", DatabaseSchema.RequireIndex.None);
			// Twenty parameter slots with the same text, data, id, guid order and the same types
			// as in time_record.
			this.RequireColumn("app_user_activity", "app_user_activity_param_text_1", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_text_2", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_text_3", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_text_4", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_text_5", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_data_1", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_data_2", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_data_3", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_data_4", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_data_5", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_id_1", "long?", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_id_2", "long?", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_id_3", "long?", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_id_4", "long?", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_id_5", "long?", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_guid_1", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_guid_2", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_guid_3", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_guid_4", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_param_guid_5", "string!", DatabaseSchema.RequireIndex.None);
			// The only indexed column of this table, matching time_record, where the user guid is
			// also the only Normal index.
			this.RequireColumn("app_user_activity", "app_user_activity_user_guid", "string!", DatabaseSchema.RequireIndex.Normal);
			// Machine name has no counterpart in time_record; the three columns after it mirror
			// time_record's app_device_name, app_name and app_version_name.
			this.RequireColumn("app_user_activity", "app_user_activity_machine_name", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_app_device_name", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_app_name", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("app_user_activity", "app_user_activity_app_version_name", "string!", DatabaseSchema.RequireIndex.None);
		}
	}
}
