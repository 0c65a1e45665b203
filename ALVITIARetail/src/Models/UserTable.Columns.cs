namespace ALVITIA.Models
{
    /// <summary>
    /// The names of the table and its columns, for the attributes and queries that name them.
    /// </summary>
    public sealed partial class UserTable
    {
        public const string TableString = "user";
        public const string dummy1 = "dummy1";
        public const string shop_id = "shop_id";
        public const string user_addr_city = "user_addr_city";
        public const string user_addr_street = "user_addr_street";
        public const string user_addr_zip = "user_addr_zip";
        public const string user_cellphone = "user_cellphone";
        public const string user_company = "user_company";
        public const string user_devision_default = "user_devision_default";
        public const string user_division_cluster_ids = "user_division_cluster_ids";
        public const string user_division_ids = "user_division_ids";
        public const string user_division_sub_ids = "user_division_sub_ids";
        public const string user_email = "user_email";
        public const string user_first = "user_first";
        public const string user_group = "user_group";
        public const string user_inactivity_timeout_app = "user_inactivity_timeout_app";
        public const string user_last = "user_last";
        public const string user_name = "user_name";
        public const string user_name_alias = "user_name_alias";
        public const string user_name_alias2 = "user_name_alias2";
        public const string user_name_alias3 = "user_name_alias3";
        public const string user_pass_hash = "user_pass_hash";
        public const string user_pass_hash2 = "user_pass_hash2";
        public const string user_pass_is_expired = "user_pass_is_expired";
        public const string user_phone = "user_phone";
        public const string user_pseudonym = "user_pseudonym";
        public const string user_role = "user_role";
        public const string user_team = "user_team";
    }
}
