/*
 * Declares the competitor_postool table for the model layer: its name, its model type and each of
 * its ten columns with the .NET type the model stores. Every name here must match a Column
 * attribute on CompetitorPostoolModel.
 */
using System;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    public sealed class CompetitorPostoolTable : Table
    {
        /// <summary>
        /// Hands the table name and the model type to the base table.
        /// </summary>
        public CompetitorPostoolTable() : base("competitor_postool", typeof(CompetitorPostoolModel))
        {
            // Mapped types follow the model's properties, e.g. location score as String and amount
            // as UInt32.
            AddMapping("competitor_postool_amount", typeof(UInt32));
            AddMapping("competitor_postool_comment", typeof(String));
            AddMapping("competitor_postool_competitor_id", typeof(RowIdentifier));
            AddMapping("competitor_postool_location_score", typeof(String));
            AddMapping("competitor_postool_photo_count", typeof(UInt32));
            AddMapping("competitor_postool_shop_asset_guid", typeof(String));
            AddMapping("competitor_postool_shop_id", typeof(RowIdentifier));
            AddMapping("competitor_postool_time_delivery", typeof(UnixTimestamp));
            AddMapping("competitor_postool_time_pickup", typeof(UnixTimestamp));
            AddMapping("competitor_postool_type_competitor_postool_id", typeof(RowIdentifier));
        }
    }
}
