namespace ALVITIA.Models
{
    /// <summary>
    /// The names of the table and its columns, for the attributes and queries that name them.
    /// </summary>
    public sealed partial class TimeRecordTable
    {
        public const string App_device_imei = "app_device_imei";
        public const string App_device_name = "app_device_name";
        public const string App_name = "app_name";
        public const string App_version_name = "app_version_name";
        public const string Time_record_addr_start_city = "time_record_addr_start_city";
        public const string Time_record_addr_start_zip = "time_record_addr_start_zip";
        public const string Time_record_addr_stop_city = "time_record_addr_stop_city";
        public const string Time_record_addr_stop_zip = "time_record_addr_stop_zip";
        public const string Time_record_comment = "time_record_comment";
        public const string Time_record_geo_start_lat = "time_record_geo_start_lat";
        public const string Time_record_geo_start_lng = "time_record_geo_start_lng";
        public const string Time_record_geo_stop_lat = "time_record_geo_stop_lat";
        public const string Time_record_geo_stop_lng = "time_record_geo_stop_lng";
        public const string Time_record_is_autopaused = "time_record_is_autopaused";
        public const string Time_record_param_data_1 = "time_record_param_data_1";
        public const string Time_record_param_data_2 = "time_record_param_data_2";
        public const string Time_record_param_data_3 = "time_record_param_data_3";
        public const string Time_record_param_data_4 = "time_record_param_data_4";
        public const string Time_record_param_data_5 = "time_record_param_data_5";
        public const string Time_record_param_guid_1 = "time_record_param_guid_1";
        public const string Time_record_param_guid_2 = "time_record_param_guid_2";
        public const string Time_record_param_guid_3 = "time_record_param_guid_3";
        public const string Time_record_param_guid_4 = "time_record_param_guid_4";
        public const string Time_record_param_guid_5 = "time_record_param_guid_5";
        public const string Time_record_param_id_1 = "time_record_param_id_1";
        public const string Time_record_param_id_2 = "time_record_param_id_2";
        public const string Time_record_param_id_3 = "time_record_param_id_3";
        public const string Time_record_param_id_4 = "time_record_param_id_4";
        public const string Time_record_param_id_5 = "time_record_param_id_5";
        public const string Time_record_param_text_1 = "time_record_param_text_1";
        public const string Time_record_param_text_2 = "time_record_param_text_2";
        public const string Time_record_param_text_3 = "time_record_param_text_3";
        public const string Time_record_param_text_4 = "time_record_param_text_4";
        public const string Time_record_param_text_5 = "time_record_param_text_5";
        public const string Time_record_source = "time_record_source";
        public const string Time_record_time_start = "time_record_time_start";
        public const string Time_record_time_stop = "time_record_time_stop";
        public const string Time_record_type = "time_record_type";
        public const string User_guid = "user_guid";
    }
}
