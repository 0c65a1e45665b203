namespace ALVITIA.Standard
{
    /// <summary>
    /// Property (column) names the models address their values by.
    /// </summary>
    public static class NameOf
    {
        public const string rmd_graphic_height = "rmd_graphic_height";
        public const string rmd_graphic_height_sight = "rmd_graphic_height_sight";
        public const string rmd_graphic_width = "rmd_graphic_width";
        public const string rmd_graphic_width_sight = "rmd_graphic_width_sight";
        public const string rmd_space_has_serial = "rmd_space_has_serial";
        public const string type_postool_filter = "type_postool_filter";
        public const string type_rmd_space_amount = "type_rmd_space_amount";
        public const string type_rmd_space_bg_color = "type_rmd_space_bg_color";
        public const string type_rmd_space_comment = "type_rmd_space_comment";
        public const string type_rmd_space_costs_production1 = "type_rmd_space_costs_production1";
        public const string type_rmd_space_costs_production2 = "type_rmd_space_costs_production2";
        public const string type_rmd_space_costs_production3 = "type_rmd_space_costs_production3";
        public const string type_rmd_space_division_cluster_id = "type_rmd_space_division_cluster_id";
        public const string type_rmd_space_division_id = "type_rmd_space_division_id";
        public const string type_rmd_space_file_guid = "type_rmd_space_file_guid";
        public const string type_rmd_space_group = "type_rmd_space_group";
        public const string type_rmd_space_group_sub = "type_rmd_space_group_sub";
        public const string type_rmd_space_height = "type_rmd_space_height";
        public const string type_rmd_space_name = "type_rmd_space_name";
        public const string type_rmd_space_param1 = "type_rmd_space_param1";
        public const string type_rmd_space_param2 = "type_rmd_space_param2";
        public const string type_rmd_space_type = "type_rmd_space_type";
        public const string type_rmd_space_type_material_id = "type_rmd_space_type_material_id";
        public const string type_rmd_space_type_postool_id = "type_rmd_space_type_postool_id";
        public const string type_rmd_space_user_id = "type_rmd_space_user_id";
        public const string type_rmd_space_width = "type_rmd_space_width";
        public const string type_shop_department_division_cluster_ids = "type_shop_department_division_cluster_ids";
        public const string type_shop_department_division_ids = "type_shop_department_division_ids";
        public const string type_shop_department_division_sub_ids = "type_shop_department_division_sub_ids";
        public const string type_shop_department_title = "type_shop_department_title";
        public const string type_sis_name = "type_sis_name";
        public const string type_sis_type = "type_sis_type";
        public const string type_validator_regex = "type_validator_regex";
        public const string type_validator_title = "type_validator_title";
    }
}
