/*
 * Declares the time_vehicle table for TimeVehicleModel. Each column name and type must match the
 * [Column] property of the same name there.
 */
namespace ALVITIA.Models {

	public sealed class TimeVehicleTable : ALVITIA.DatabaseSchema.Table {

		public TimeVehicleTable() : base("time_vehicle", typeof(TimeVehicleModel)) {

			AddMapping("time_type_vehicle_guid", typeof(string));
			AddMapping("time_vehicle_is_current", typeof(uint));
			AddMapping("time_vehicle_license_plate", typeof(string));
			AddMapping("time_vehicle_license_plate_aliases", typeof(string));
			AddMapping("time_vehicle_owner", typeof(string));

		}

	}

}
