/*
 * Describes the request_orderlimit_rule database table for the schema layer. The constructor gives
 * the base Table the table name and the model type that its rows become, then registers each
 * column with the CLR type its values take. Every column is a string except importance and order,
 * which are unsigned integers.
 */
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
    public sealed partial class RequestOrderlimitRuleTable : Table
    {
        /// <summary>
        /// The base constructor gets the table name and model type together, which ties
        /// request_orderlimit_rule rows to RequestOrderlimitRuleModel. The mappings in the body are
        /// added only after this base call has run.
        /// </summary>
        public RequestOrderlimitRuleTable() : base("request_orderlimit_rule", typeof(RequestOrderlimitRuleModel))
        {
            // Columns are registered one per call. The entity columns are all mapped as strings:
            // amount operator and param, division, family with its cluster and sub, generation,
            // group, id, title and type. Because the amount parameter is a string too, any number
            // in it stays text at this layer.
            AddMapping("request_orderlimit_rule_entity_amount_operator", typeof(string));
            AddMapping("request_orderlimit_rule_entity_amount_param", typeof(string));
            AddMapping("request_orderlimit_rule_entity_division_id", typeof(string));
            AddMapping("request_orderlimit_rule_entity_family", typeof(string));
            AddMapping("request_orderlimit_rule_entity_family_cluster", typeof(string));
            AddMapping("request_orderlimit_rule_entity_family_sub", typeof(string));
            AddMapping("request_orderlimit_rule_entity_generation", typeof(string));
            AddMapping("request_orderlimit_rule_entity_group", typeof(string));
            AddMapping("request_orderlimit_rule_entity_id", typeof(string));
            AddMapping("request_orderlimit_rule_entity_title", typeof(string));
            AddMapping("request_orderlimit_rule_entity_type", typeof(string));
            // Importance and order are the only unsigned integer columns in this table, so neither
            // can hold a negative value.
            AddMapping("request_orderlimit_rule_importance", typeof(uint));
            AddMapping("request_orderlimit_rule_order", typeof(uint));
            // The layout, rule code, shop and user columns below are strings again. The shop
            // columns cover the address, channel, criteria, three external ids and four free
            // parameters.
            AddMapping("request_orderlimit_rule_postool_layout_group", typeof(string));
            AddMapping("request_orderlimit_rule_request_rule_code", typeof(string));
            AddMapping("request_orderlimit_rule_rule", typeof(string));
            AddMapping("request_orderlimit_rule_shop_account_id", typeof(string));
            AddMapping("request_orderlimit_rule_shop_addr_city", typeof(string));
            AddMapping("request_orderlimit_rule_shop_addr_country_id", typeof(string));
            AddMapping("request_orderlimit_rule_shop_addr_zip", typeof(string));
            AddMapping("request_orderlimit_rule_shop_channel", typeof(string));
            AddMapping("request_orderlimit_rule_shop_channel_cluster", typeof(string));
            AddMapping("request_orderlimit_rule_shop_criteria", typeof(string));
            AddMapping("request_orderlimit_rule_shop_detail_channel", typeof(string));
            AddMapping("request_orderlimit_rule_shop_ext_id1", typeof(string));
            AddMapping("request_orderlimit_rule_shop_ext_id2", typeof(string));
            AddMapping("request_orderlimit_rule_shop_ext_id3", typeof(string));
            AddMapping("request_orderlimit_rule_shop_id", typeof(string));
            AddMapping("request_orderlimit_rule_shop_name", typeof(string));
            AddMapping("request_orderlimit_rule_shop_name_short", typeof(string));
            AddMapping("request_orderlimit_rule_shop_param1", typeof(string));
            AddMapping("request_orderlimit_rule_shop_param2", typeof(string));
            AddMapping("request_orderlimit_rule_shop_param3", typeof(string));
            AddMapping("request_orderlimit_rule_shop_param4", typeof(string));
            AddMapping("request_orderlimit_rule_table_name", typeof(string));
            AddMapping("request_orderlimit_rule_type_postool_layout_id", typeof(string));
            AddMapping("request_orderlimit_rule_user_company", typeof(string));
            AddMapping("request_orderlimit_rule_user_division_cluster_id", typeof(string));
            AddMapping("request_orderlimit_rule_user_division_id", typeof(string));
            AddMapping("request_orderlimit_rule_user_division_sub_id", typeof(string));
            AddMapping("request_orderlimit_rule_user_role", typeof(string));
        }
    }
}
