/*
 * Declares the competitor_popmaterial table for the model layer: its name, its model type and the
 * name and .NET type of each of its nine columns. The names must match the Column attributes on
 * CompetitorPopmaterialModel.
 */
using System;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    public sealed class CompetitorPopmaterialTable : Table
    {
        /// <summary>
        /// The base receives the table name and the model type it produces.
        /// </summary>
        public CompetitorPopmaterialTable() : base("competitor_popmaterial", typeof(CompetitorPopmaterialModel))
        {
            // Each mapping pairs a column name with its .NET type; the types match the model's
            // property types, e.g. UInt32 for the photo count.
            AddMapping("competitor_popmaterial_comment", typeof(String));
            AddMapping("competitor_popmaterial_competitor_id", typeof(RowIdentifier));
            AddMapping("competitor_popmaterial_photo_count", typeof(UInt32));
            AddMapping("competitor_popmaterial_shop_asset_guid", typeof(String));
            AddMapping("competitor_popmaterial_shop_id", typeof(RowIdentifier));
            AddMapping("competitor_popmaterial_time_delivery", typeof(UnixTimestamp));
            AddMapping("competitor_popmaterial_time_pickup", typeof(UnixTimestamp));
            AddMapping("competitor_popmaterial_title", typeof(String));
            AddMapping("competitor_popmaterial_type_competitor_popmaterial_id", typeof(RowIdentifier));
        }
    }
}
