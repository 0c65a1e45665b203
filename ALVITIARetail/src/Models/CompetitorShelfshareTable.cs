/*
 * Declares the competitor_shelfshare table with its model type and five columns, each paired with
 * the .NET type the model stores; the names must match the model's Column attributes.
 */
using System;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    public sealed class CompetitorShelfshareTable : Table
    {
        /// <summary>
        /// Gives the base the table name and the model type.
        /// </summary>
        public CompetitorShelfshareTable() : base("competitor_shelfshare", typeof(CompetitorShelfshareModel))
        {
            // Link columns use RowIdentifier, the share uses UInt32 and the date uses
            // UnixTimestamp, as in the model.
            AddMapping("competitor_shelfshare_competitor_id", typeof(RowIdentifier));
            AddMapping("competitor_shelfshare_date", typeof(UnixTimestamp));
            AddMapping("competitor_shelfshare_share", typeof(UInt32));
            AddMapping("competitor_shelfshare_shop_id", typeof(RowIdentifier));
            AddMapping("competitor_shelfshare_type_competitor_shelfzone_id", typeof(RowIdentifier));
        }
    }
}
