/*
 * Declares the time_user table for TimeUserModel, pairing each column name with the type that
 * model's matching property uses. A change to one side needs the same change on the other.
 */
namespace ALVITIA.Models {

	public sealed class TimeUserTable : ALVITIA.DatabaseSchema.Table {

		public TimeUserTable() : base("time_user", typeof(TimeUserModel)) {

			AddMapping("time_user_break_time_max", typeof(uint));
			AddMapping("time_user_geotracking_mode", typeof(string));
			AddMapping("time_user_is_mileage_required", typeof(uint));
			AddMapping("time_user_is_recording_enabled", typeof(uint));
			AddMapping("time_user_is_time_enabled", typeof(uint));
			AddMapping("time_user_is_timeicon_visible", typeof(uint));
			AddMapping("time_user_work_time_start", typeof(string));
			AddMapping("time_user_work_time_stop", typeof(string));
			AddMapping("user_ext_id1", typeof(string));
			AddMapping("user_ext_id2", typeof(string));
			AddMapping("user_ext_id3", typeof(string));
			AddMapping("user_guid", typeof(string));

		}

	}

}
