/*
 * Declares the tourplanner_density table for TourplannerDensityModel. The operation group column
 * is typed as RowIdentifier, matching the model property GetOperationGroup uses for its lookup.
 * Coordinates are double, and the radius and value are int.
 */
namespace ALVITIA.Models {

	public sealed class TourplannerDensityTable : ALVITIA.DatabaseSchema.Table {

		public TourplannerDensityTable() : base("tourplanner_density", typeof(TourplannerDensityModel)) {

			AddMapping("tourplanner_density_addr_city", typeof(string));
			AddMapping("tourplanner_density_addr_zip", typeof(string));
			AddMapping("tourplanner_density_geo_lat", typeof(double));
			AddMapping("tourplanner_density_geo_lng", typeof(double));
			AddMapping("tourplanner_density_operation_group_id", typeof(ALVITIA.Standard.RowIdentifier));
			AddMapping("tourplanner_density_radius_meters", typeof(int));
			AddMapping("tourplanner_density_title", typeof(string));
			AddMapping("tourplanner_density_value", typeof(int));

		}

	}

}
