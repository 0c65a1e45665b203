using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    /// The names of the table and its columns, for the attributes and queries that name them, and
    /// the hashes the model keeps the column values under.
    /// </summary>
    public sealed partial class RequestOrderlimitRuleTable
    {
        public const string Name = "request_orderlimit_rule";
        public const string request_orderlimit_rule_entity_amount_operatorKey = "request_orderlimit_rule_entity_amount_operator";
        public const string request_orderlimit_rule_entity_amount_paramKey = "request_orderlimit_rule_entity_amount_param";
        public const string request_orderlimit_rule_entity_division_idKey = "request_orderlimit_rule_entity_division_id";
        public const string request_orderlimit_rule_entity_familyKey = "request_orderlimit_rule_entity_family";
        public const string request_orderlimit_rule_entity_family_clusterKey = "request_orderlimit_rule_entity_family_cluster";
        public const string request_orderlimit_rule_entity_family_subKey = "request_orderlimit_rule_entity_family_sub";
        public const string request_orderlimit_rule_entity_generationKey = "request_orderlimit_rule_entity_generation";
        public const string request_orderlimit_rule_entity_groupKey = "request_orderlimit_rule_entity_group";
        public const string request_orderlimit_rule_entity_idKey = "request_orderlimit_rule_entity_id";
        public const string request_orderlimit_rule_entity_titleKey = "request_orderlimit_rule_entity_title";
        public const string request_orderlimit_rule_entity_typeKey = "request_orderlimit_rule_entity_type";
        public const string request_orderlimit_rule_importanceKey = "request_orderlimit_rule_importance";
        public const string request_orderlimit_rule_orderKey = "request_orderlimit_rule_order";
        public const string request_orderlimit_rule_postool_layout_groupKey = "request_orderlimit_rule_postool_layout_group";
        public const string request_orderlimit_rule_request_rule_codeKey = "request_orderlimit_rule_request_rule_code";
        public const string request_orderlimit_rule_ruleKey = "request_orderlimit_rule_rule";
        public const string request_orderlimit_rule_shop_account_idKey = "request_orderlimit_rule_shop_account_id";
        public const string request_orderlimit_rule_shop_addr_cityKey = "request_orderlimit_rule_shop_addr_city";
        public const string request_orderlimit_rule_shop_addr_country_idKey = "request_orderlimit_rule_shop_addr_country_id";
        public const string request_orderlimit_rule_shop_addr_zipKey = "request_orderlimit_rule_shop_addr_zip";
        public const string request_orderlimit_rule_shop_channelKey = "request_orderlimit_rule_shop_channel";
        public const string request_orderlimit_rule_shop_channel_clusterKey = "request_orderlimit_rule_shop_channel_cluster";
        public const string request_orderlimit_rule_shop_criteriaKey = "request_orderlimit_rule_shop_criteria";
        public const string request_orderlimit_rule_shop_detail_channelKey = "request_orderlimit_rule_shop_detail_channel";
        public const string request_orderlimit_rule_shop_ext_id1Key = "request_orderlimit_rule_shop_ext_id1";
        public const string request_orderlimit_rule_shop_ext_id2Key = "request_orderlimit_rule_shop_ext_id2";
        public const string request_orderlimit_rule_shop_ext_id3Key = "request_orderlimit_rule_shop_ext_id3";
        public const string request_orderlimit_rule_shop_idKey = "request_orderlimit_rule_shop_id";
        public const string request_orderlimit_rule_shop_nameKey = "request_orderlimit_rule_shop_name";
        public const string request_orderlimit_rule_shop_name_shortKey = "request_orderlimit_rule_shop_name_short";
        public const string request_orderlimit_rule_shop_param1Key = "request_orderlimit_rule_shop_param1";
        public const string request_orderlimit_rule_shop_param2Key = "request_orderlimit_rule_shop_param2";
        public const string request_orderlimit_rule_shop_param3Key = "request_orderlimit_rule_shop_param3";
        public const string request_orderlimit_rule_shop_param4Key = "request_orderlimit_rule_shop_param4";
        public const string request_orderlimit_rule_table_nameKey = "request_orderlimit_rule_table_name";
        public const string request_orderlimit_rule_type_postool_layout_idKey = "request_orderlimit_rule_type_postool_layout_id";
        public const string request_orderlimit_rule_user_companyKey = "request_orderlimit_rule_user_company";
        public const string request_orderlimit_rule_user_division_cluster_idKey = "request_orderlimit_rule_user_division_cluster_id";
        public const string request_orderlimit_rule_user_division_idKey = "request_orderlimit_rule_user_division_id";
        public const string request_orderlimit_rule_user_division_sub_idKey = "request_orderlimit_rule_user_division_sub_id";
        public const string request_orderlimit_rule_user_roleKey = "request_orderlimit_rule_user_role";

        public static readonly PropertyNameHash request_orderlimit_rule_entity_amount_operatorHash = PropertyNameHashes.Of(request_orderlimit_rule_entity_amount_operatorKey);
        public static readonly PropertyNameHash request_orderlimit_rule_entity_amount_paramHash = PropertyNameHashes.Of(request_orderlimit_rule_entity_amount_paramKey);
        public static readonly PropertyNameHash request_orderlimit_rule_entity_division_idHash = PropertyNameHashes.Of(request_orderlimit_rule_entity_division_idKey);
        public static readonly PropertyNameHash request_orderlimit_rule_entity_familyHash = PropertyNameHashes.Of(request_orderlimit_rule_entity_familyKey);
        public static readonly PropertyNameHash request_orderlimit_rule_entity_family_clusterHash = PropertyNameHashes.Of(request_orderlimit_rule_entity_family_clusterKey);
        public static readonly PropertyNameHash request_orderlimit_rule_entity_family_subHash = PropertyNameHashes.Of(request_orderlimit_rule_entity_family_subKey);
        public static readonly PropertyNameHash request_orderlimit_rule_entity_generationHash = PropertyNameHashes.Of(request_orderlimit_rule_entity_generationKey);
        public static readonly PropertyNameHash request_orderlimit_rule_entity_groupHash = PropertyNameHashes.Of(request_orderlimit_rule_entity_groupKey);
        public static readonly PropertyNameHash request_orderlimit_rule_entity_idHash = PropertyNameHashes.Of(request_orderlimit_rule_entity_idKey);
        public static readonly PropertyNameHash request_orderlimit_rule_entity_titleHash = PropertyNameHashes.Of(request_orderlimit_rule_entity_titleKey);
        public static readonly PropertyNameHash request_orderlimit_rule_entity_typeHash = PropertyNameHashes.Of(request_orderlimit_rule_entity_typeKey);
        public static readonly PropertyNameHash request_orderlimit_rule_importanceHash = PropertyNameHashes.Of(request_orderlimit_rule_importanceKey);
        public static readonly PropertyNameHash request_orderlimit_rule_orderHash = PropertyNameHashes.Of(request_orderlimit_rule_orderKey);
        public static readonly PropertyNameHash request_orderlimit_rule_postool_layout_groupHash = PropertyNameHashes.Of(request_orderlimit_rule_postool_layout_groupKey);
        public static readonly PropertyNameHash request_orderlimit_rule_request_rule_codeHash = PropertyNameHashes.Of(request_orderlimit_rule_request_rule_codeKey);
        public static readonly PropertyNameHash request_orderlimit_rule_ruleHash = PropertyNameHashes.Of(request_orderlimit_rule_ruleKey);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_account_idHash = PropertyNameHashes.Of(request_orderlimit_rule_shop_account_idKey);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_addr_cityHash = PropertyNameHashes.Of(request_orderlimit_rule_shop_addr_cityKey);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_addr_country_idHash = PropertyNameHashes.Of(request_orderlimit_rule_shop_addr_country_idKey);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_addr_zipHash = PropertyNameHashes.Of(request_orderlimit_rule_shop_addr_zipKey);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_channelHash = PropertyNameHashes.Of(request_orderlimit_rule_shop_channelKey);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_channel_clusterHash = PropertyNameHashes.Of(request_orderlimit_rule_shop_channel_clusterKey);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_criteriaHash = PropertyNameHashes.Of(request_orderlimit_rule_shop_criteriaKey);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_detail_channelHash = PropertyNameHashes.Of(request_orderlimit_rule_shop_detail_channelKey);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_ext_id1Hash = PropertyNameHashes.Of(request_orderlimit_rule_shop_ext_id1Key);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_ext_id2Hash = PropertyNameHashes.Of(request_orderlimit_rule_shop_ext_id2Key);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_ext_id3Hash = PropertyNameHashes.Of(request_orderlimit_rule_shop_ext_id3Key);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_idHash = PropertyNameHashes.Of(request_orderlimit_rule_shop_idKey);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_nameHash = PropertyNameHashes.Of(request_orderlimit_rule_shop_nameKey);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_name_shortHash = PropertyNameHashes.Of(request_orderlimit_rule_shop_name_shortKey);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_param1Hash = PropertyNameHashes.Of(request_orderlimit_rule_shop_param1Key);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_param2Hash = PropertyNameHashes.Of(request_orderlimit_rule_shop_param2Key);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_param3Hash = PropertyNameHashes.Of(request_orderlimit_rule_shop_param3Key);
        public static readonly PropertyNameHash request_orderlimit_rule_shop_param4Hash = PropertyNameHashes.Of(request_orderlimit_rule_shop_param4Key);
        public static readonly PropertyNameHash request_orderlimit_rule_table_nameHash = PropertyNameHashes.Of(request_orderlimit_rule_table_nameKey);
        public static readonly PropertyNameHash request_orderlimit_rule_type_postool_layout_idHash = PropertyNameHashes.Of(request_orderlimit_rule_type_postool_layout_idKey);
        public static readonly PropertyNameHash request_orderlimit_rule_user_companyHash = PropertyNameHashes.Of(request_orderlimit_rule_user_companyKey);
        public static readonly PropertyNameHash request_orderlimit_rule_user_division_cluster_idHash = PropertyNameHashes.Of(request_orderlimit_rule_user_division_cluster_idKey);
        public static readonly PropertyNameHash request_orderlimit_rule_user_division_idHash = PropertyNameHashes.Of(request_orderlimit_rule_user_division_idKey);
        public static readonly PropertyNameHash request_orderlimit_rule_user_division_sub_idHash = PropertyNameHashes.Of(request_orderlimit_rule_user_division_sub_idKey);
        public static readonly PropertyNameHash request_orderlimit_rule_user_roleHash = PropertyNameHashes.Of(request_orderlimit_rule_user_roleKey);
    }
}
