/*
 * Registers the time_list_type_vehicle table for TimeListTypeVehicleModel with its one string name
 * column.
 */
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models {
	public sealed class TimeListTypeVehicleTable : Table {
		public TimeListTypeVehicleTable(
		) : base("time_list_type_vehicle", typeof(TimeListTypeVehicleModel)) {
			base.AddMapping("time_type_vehicle_name", typeof(string));
		}
	}
}
