namespace ALVITIA.Models
{
    /// <summary>
    /// Table mapping for shop_visibility records; the column names listed here must match the names
    /// the model and the JSON use.
    /// </summary>
    public sealed class ShopVisibilityTable : DatabaseSchema.Table
    {
        /// <summary>
        /// Binds the table name to ShopVisibilityModel so rows of "shop_visibility" are built as
        /// that type.
        /// </summary>
        public ShopVisibilityTable() : base("shop_visibility", typeof(ShopVisibilityModel))
        {
            // The flag, importance and order columns are stored as unsigned integers, so negative
            // values cannot be represented.
            AddMapping("shop_visibility_can_edit_shop", typeof(uint));
            AddMapping("shop_visibility_can_enumerate_shop", typeof(uint));
            AddMapping("shop_visibility_can_see_shop", typeof(uint));
            AddMapping("shop_visibility_importance", typeof(uint));
            AddMapping("shop_visibility_order", typeof(uint));
            AddMapping("shop_visibility_rule", typeof(string));
            // Source columns describe who a rule applies to and target columns which shops it
            // covers; all are plain strings.
            AddMapping("shop_visibility_source_division_cluster_id", typeof(string));
            AddMapping("shop_visibility_source_division_id", typeof(string));
            AddMapping("shop_visibility_source_division_sub_id", typeof(string));
            AddMapping("shop_visibility_source_user_company", typeof(string));
            AddMapping("shop_visibility_source_user_role", typeof(string));
            AddMapping("shop_visibility_target_shop_account_id", typeof(string));
            AddMapping("shop_visibility_target_shop_addr_city", typeof(string));
            AddMapping("shop_visibility_target_shop_addr_country_id", typeof(string));
            AddMapping("shop_visibility_target_shop_addr_zip", typeof(string));
            AddMapping("shop_visibility_target_shop_channel", typeof(string));
            AddMapping("shop_visibility_target_shop_channel_cluster", typeof(string));
            AddMapping("shop_visibility_target_shop_name", typeof(string));
            AddMapping("shop_visibility_target_shop_param1", typeof(string));
            AddMapping("shop_visibility_target_shop_param2", typeof(string));
            AddMapping("shop_visibility_target_shop_param3", typeof(string));
            AddMapping("shop_visibility_target_shop_param4", typeof(string));
        }
    }
}
