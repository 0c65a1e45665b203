/*
 * Declares the shop_event schema for ShopEventModel: the constructor names the table, links the
 * model type and registers eight columns with their .NET types, indexing only shop_event_shop_id.
 */
#region Using Directives

using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

#endregion

namespace ALVITIA.Models
{
    public sealed class ShopEventTable : Table
    {
        #region Constructors

        public ShopEventTable() : base("shop_event", typeof(ShopEventModel))
        {
            AddMapping("shop_event_category", typeof(string));
            AddMapping("shop_event_division_cluster_id", typeof(RowIdentifier));
            AddMapping("shop_event_division_id", typeof(RowIdentifier));
            AddMapping("shop_event_division_sub_id", typeof(RowIdentifier));
            AddMapping("shop_event_message", typeof(string));
            // Only indexed column, matching the Indexed attribute on the model property.
            AddMapping("shop_event_shop_id", typeof(RowIdentifier), hasIndex: true);
            AddMapping("shop_event_title", typeof(string));
            AddMapping("shop_event_user_id", typeof(RowIdentifier));
        }

        #endregion
    }
}
