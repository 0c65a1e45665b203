/*
 * Declares the shop_file schema for ShopFileModel: the table name, the model type and eight typed
 * columns, of which shop_file_division_id and shop_file_shop_id are indexed. The names are the
 * ones the model's Column attributes use.
 */
#region Using Directives

using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

#endregion

namespace ALVITIA.Models
{
    public sealed class ShopFileTable : Table
    {
        #region Constructors

        public ShopFileTable() : base("shop_file", typeof(ShopFileModel))
        {
            AddMapping("shop_file_category", typeof(string));
            AddMapping("shop_file_description", typeof(string));
            AddMapping("shop_file_division_id", typeof(RowIdentifier), hasIndex: true);
            AddMapping("shop_file_file_guid", typeof(string));
            AddMapping("shop_file_mime", typeof(string));
            AddMapping("shop_file_shop_asset_guid", typeof(string));
            AddMapping("shop_file_shop_id", typeof(RowIdentifier), hasIndex: true);
            AddMapping("shop_file_title", typeof(string));
        }

        #endregion
    }
}
