/*
 * Declares the time_record table for TimeRecordModel. The constructor passes the table name and
 * model type to the base Table, then registers each column name together with the type its values
 * take.
 */
namespace ALVITIA.Models {

	public sealed partial class TimeRecordTable : ALVITIA.DatabaseSchema.Table {

		public TimeRecordTable() : base("time_record", typeof(TimeRecordModel)) {

			// Coordinates are double and the autopaused flag is uint. The five param_id columns
			// are nullable long, so an unset id can stay null rather than 0, and the start and
			// stop times use UnixTimestamp. Every other column is a string.
			AddMapping("app_device_imei", typeof(string));
			AddMapping("app_device_name", typeof(string));
			AddMapping("app_name", typeof(string));
			AddMapping("app_version_name", typeof(string));
			AddMapping("time_record_addr_start_city", typeof(string));
			AddMapping("time_record_addr_start_zip", typeof(string));
			AddMapping("time_record_addr_stop_city", typeof(string));
			AddMapping("time_record_addr_stop_zip", typeof(string));
			AddMapping("time_record_comment", typeof(string));
			AddMapping("time_record_geo_start_lat", typeof(double));
			AddMapping("time_record_geo_start_lng", typeof(double));
			AddMapping("time_record_geo_stop_lat", typeof(double));
			AddMapping("time_record_geo_stop_lng", typeof(double));
			AddMapping("time_record_is_autopaused", typeof(uint));
			AddMapping("time_record_param_data_1", typeof(string));
			AddMapping("time_record_param_data_2", typeof(string));
			AddMapping("time_record_param_data_3", typeof(string));
			AddMapping("time_record_param_data_4", typeof(string));
			AddMapping("time_record_param_data_5", typeof(string));
			AddMapping("time_record_param_guid_1", typeof(string));
			AddMapping("time_record_param_guid_2", typeof(string));
			AddMapping("time_record_param_guid_3", typeof(string));
			AddMapping("time_record_param_guid_4", typeof(string));
			AddMapping("time_record_param_guid_5", typeof(string));
			AddMapping("time_record_param_id_1", typeof(long?));
			AddMapping("time_record_param_id_2", typeof(long?));
			AddMapping("time_record_param_id_3", typeof(long?));
			AddMapping("time_record_param_id_4", typeof(long?));
			AddMapping("time_record_param_id_5", typeof(long?));
			AddMapping("time_record_param_text_1", typeof(string));
			AddMapping("time_record_param_text_2", typeof(string));
			AddMapping("time_record_param_text_3", typeof(string));
			AddMapping("time_record_param_text_4", typeof(string));
			AddMapping("time_record_param_text_5", typeof(string));
			AddMapping("time_record_source", typeof(string));
			AddMapping("time_record_time_start", typeof(UnixTimestamp));
			AddMapping("time_record_time_stop", typeof(UnixTimestamp));
			AddMapping("time_record_type", typeof(string));
			// user_guid is the only column in this table registered with a third argument, set to
			// true. Keep that argument if the mapping is renamed or moved.
			AddMapping("user_guid", typeof(string), true);

		}

	}

}
