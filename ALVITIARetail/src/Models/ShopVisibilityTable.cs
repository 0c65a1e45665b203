/*
 * Declares the shop_visibility schema for ShopVisibilityModel: the constructor names the table,
 * links the model type and registers twenty-two columns, one for each column-backed model
 * property. The three can_ columns, importance and order are uint, and the other seventeen are
 * string. None is indexed.
 */
#region Using Directives

using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

#endregion

namespace ALVITIA.Models
{
    public sealed partial class ShopVisibilityTable : Table
    {
        #region Constructors

        /// <summary>
        /// The mappings are listed in a different order from the one in which the model declares
        /// its properties.
        /// </summary>
        public ShopVisibilityTable() : base("shop_visibility", typeof(ShopVisibilityModel))
        {
            AddMapping("shop_visibility_can_edit_shop", typeof(uint));
            AddMapping("shop_visibility_can_enumerate_shop", typeof(uint));
            AddMapping("shop_visibility_can_see_shop", typeof(uint));
            AddMapping("shop_visibility_importance", typeof(uint));
            AddMapping("shop_visibility_order", typeof(uint));
            AddMapping("shop_visibility_rule", typeof(string));
            // Every source_ and target_ column is registered as string, which
            // ShopVisibilityModel.Load relies on when it reads them with GetPropertyValue<string>.
            AddMapping("shop_visibility_source_user_company", typeof(string));
            AddMapping("shop_visibility_source_user_role", typeof(string));
            AddMapping("shop_visibility_source_division_id", typeof(string));
            AddMapping("shop_visibility_source_division_cluster_id", typeof(string));
            AddMapping("shop_visibility_source_division_sub_id", typeof(string));
            AddMapping("shop_visibility_target_shop_account_id", typeof(string));
            AddMapping("shop_visibility_target_shop_channel", typeof(string));
            AddMapping("shop_visibility_target_shop_channel_cluster", typeof(string));
            AddMapping("shop_visibility_target_shop_addr_zip", typeof(string));
            AddMapping("shop_visibility_target_shop_addr_city", typeof(string));
            AddMapping("shop_visibility_target_shop_addr_country_id", typeof(string));
            AddMapping("shop_visibility_target_shop_name", typeof(string));
            AddMapping("shop_visibility_target_shop_param1", typeof(string));
            AddMapping("shop_visibility_target_shop_param2", typeof(string));
            AddMapping("shop_visibility_target_shop_param3", typeof(string));
            AddMapping("shop_visibility_target_shop_param4", typeof(string));
        }
        #endregion
    }
}
