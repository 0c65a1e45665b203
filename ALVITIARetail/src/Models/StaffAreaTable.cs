/*
 * Declares the staff_area table for StaffAreaModel with one mapping per model property. Each name
 * and type here must agree with the model's ColumnAttribute and property type.
 */
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
    public sealed class StaffAreaTable : DatabaseSchema.Table
    {
        public StaffAreaTable() : base("staff_area", typeof(StaffAreaModel))
        {
            // None of these mappings passes the true flag that SisTable uses.
            AddMapping("staff_area_geo_lat", typeof(double));
            AddMapping("staff_area_geo_lng", typeof(double));
            AddMapping("staff_area_range", typeof(uint));
            AddMapping("staff_area_staff_user_id", typeof(RowIdentifier));
            AddMapping("staff_area_zip", typeof(string));
        }
    }
}
