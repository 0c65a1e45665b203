/*
 * Declares a retail schema entirely inside one constructor by calling the inherited
 * AbstractSchemaDeclaration methods RequireTable, RequireForeignKey, RequireRelation and
 * RequireColumn. The class adds no fields or methods of its own, so its whole effect lies in what
 * those inherited calls do with the arguments given here. Every block opens with RequireTable for
 * its table before any key or column of that table. Each RequireRelation here comes directly after
 * the RequireForeignKey for the same column, pairing a key column with the table it points to.
 * Column types are passed as strings such as "string!", "int", "uint", "double?", "double",
 * "UnixTimestamp" and "RowIdentifier", and every key and column call also passes RequireIndex.Yes
 * or RequireIndex.No.
 */
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail {
    /// <summary>
    /// The parameterless constructor is the only member added, so creating an instance is what runs
    /// every declaration below. There is nothing else to call afterwards.
    /// </summary>
    public class SchemaDeclarationValteria :AbstractSchemaDeclaration {
        /// <summary>
        /// The calls run in file order on every construction. A second instance repeats all of
        /// them, and the base class decides how repeated declarations are handled.
        /// </summary>
        public SchemaDeclarationValteria() {

            #region Table: shop
            // shop is the table most others here point at, through shop_id, ticket_ce_shop_id,
            // rmd_media_shop_id, rmd_space_shop_id and the competitor_*_shop_id keys. Renaming it
            // means changing every one of those RequireRelation targets as well.
            this.RequireTable("shop");

            // The country key is passed RequireIndex.No. Its relation names list_country, whose
            // RequireTable call comes only at the end of this constructor. A relation in this
            // constructor may therefore name a table before that table's own block.
            this.RequireForeignKey("shop", "shop_addr_country_id", RequireIndex.No);
            this.RequireRelation("shop", "shop_addr_country_id", "list_country");
            // shop_ext_id1 and shop_paceline_id are the two indexed shop columns.
            // ticket_ce_target_shop_paceline_id further down is a plain unindexed string, not a
            // foreign key, so no relation from tickets to shops by that value is declared.
            this.RequireColumn("shop", "shop_ext_id1", "string!", RequireIndex.Yes);
            this.RequireColumn("shop", "shop_paceline_id", "string!", RequireIndex.Yes);
            // The floor level bounds use "int", as does postool_prio. The flag and count columns
            // elsewhere use "uint". Nothing here requires the min value to stay at or below the
            // max.
            this.RequireColumn("shop", "shop_floor_level_min", "int", RequireIndex.No);
            this.RequireColumn("shop", "shop_floor_level_max", "int", RequireIndex.No);
            // The shop asset GUID is kept as "string!" text. The same kind of column repeats as
            // shop_contact_shop_asset_guid, product_shop_asset_guid, postool_shop_asset_guid and
            // the competitor asset GUID columns, and none of these is declared as a foreign key or
            // relation.
            this.RequireColumn("shop", "shop_asset_guid", "string!", RequireIndex.No);

            #endregion Table: shop

            #region Table: CMS
            // cms declares no foreign key or relation, so its rows stand alone in this schema.
            // cms_date is its only timestamp, and none of its columns is indexed.
            this.RequireTable("cms");

            this.RequireColumn("cms", "cms_date", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("cms", "cms_heading", "string!", RequireIndex.No);
            this.RequireColumn("cms", "cms_sub_heading", "string!", RequireIndex.No);
            this.RequireColumn("cms", "cms_info", "string!", RequireIndex.No);
            this.RequireColumn("cms", "cms_content", "string!", RequireIndex.No);

            this.RequireColumn("cms", "cms_type", "string!", RequireIndex.No);

            #endregion Table: CMS

            #region Table: shop_contact

            this.RequireTable("shop_contact");

            // The indexed shop_id key and its relation tie each contact row to a shop row.
            // ticket_ce refers back to contacts through its own shop_contact_id key.
            this.RequireForeignKey("shop_contact", "shop_id", RequireIndex.Yes);
            this.RequireRelation("shop_contact", "shop_id", "shop");

            this.RequireColumn("shop_contact", "shop_contact_title", "string!", RequireIndex.No);
            this.RequireColumn("shop_contact", "shop_contact_type", "string!", RequireIndex.No);   // (SalesRep, Leader, Manager)
            this.RequireColumn("shop_contact", "shop_contact_first", "string!", RequireIndex.No);
            this.RequireColumn("shop_contact", "shop_contact_last", "string!", RequireIndex.No);
            this.RequireColumn("shop_contact", "shop_contact_phone", "string!", RequireIndex.No);
            this.RequireColumn("shop_contact", "shop_contact_phone2", "string!", RequireIndex.No);
            this.RequireColumn("shop_contact", "shop_contact_fax", "string!", RequireIndex.No);
            this.RequireColumn("shop_contact", "shop_contact_email", "string!", RequireIndex.No);
            // This asset GUID is a separate string column from shop.shop_asset_guid, and no key or
            // relation connects the two.
            this.RequireColumn("shop_contact", "shop_contact_shop_asset_guid", "string!", RequireIndex.No);

            // shop_contact2shop_department is a link table with two indexed keys, one to
            // shop_contact and one to shop_department, plus a type string. One contact can be
            // linked to several departments and one department to several contacts, and each link
            // carries its own type value.
            this.RequireTable("shop_contact2shop_department");
            this.RequireForeignKey("shop_contact2shop_department", "shop_contact_id", RequireIndex.Yes);
            this.RequireRelation("shop_contact2shop_department", "shop_contact_id", "shop_contact");
            this.RequireForeignKey("shop_contact2shop_department", "shop_department_id", RequireIndex.Yes);
            this.RequireRelation("shop_contact2shop_department", "shop_department_id", "shop_department");
            this.RequireColumn("shop_contact2shop_department", "shop_contact2shop_department_type", "string!", RequireIndex.No);
            #endregion Table: shop_contact


            #region Table: product
            // product uses the same five action tables as postool, namely action, visit_action,
            // request_action, ticket_action and fms_survey_action, each through its own indexed
            // key. A single product row can therefore reference one row of each kind at once.
            this.RequireTable("product");

            this.RequireForeignKey("product", "product_division_id", RequireIndex.Yes);
            this.RequireRelation("product", "product_division_id", "list_division");

            this.RequireForeignKey("product", "action_id", RequireIndex.Yes);
            this.RequireRelation("product", "action_id", "action");

            this.RequireForeignKey("product", "product_visit_action_id", RequireIndex.Yes);
            this.RequireRelation("product", "product_visit_action_id", "visit_action");

            this.RequireForeignKey("product", "product_request_action_id", RequireIndex.Yes);
            this.RequireRelation("product", "product_request_action_id", "request_action");

            this.RequireForeignKey("product", "product_ticket_action_id", RequireIndex.Yes);
            this.RequireRelation("product", "product_ticket_action_id", "ticket_action");

            this.RequireForeignKey("product", "product_fms_survey_action_id", RequireIndex.Yes);
            this.RequireRelation("product", "product_fms_survey_action_id", "fms_survey_action");

            // postool_id links a product to a postool row. postool_port, declared further down, is
            // a free string with no index or relation.
            this.RequireForeignKey("product", "postool_id", RequireIndex.Yes);
            this.RequireRelation("product", "postool_id", "postool");

            this.RequireForeignKey("product", "shop_id", RequireIndex.Yes);
            this.RequireRelation("product", "shop_id", "shop");

			this.RequireForeignKey("product", "type_product_id", RequireIndex.Yes);
            this.RequireRelation("product", "type_product_id", "list_type_product");

            // The software type key points at list_type_product_software, which has its own key to
            // list_type_product. A product thus names a product type both directly and through its
            // software type, and nothing here makes the two agree.
            this.RequireForeignKey("product", "product_type_product_software_id", RequireIndex.Yes);
            this.RequireRelation("product", "product_type_product_software_id", "list_type_product_software");

            this.RequireForeignKey("product", "product_shop_department_id", RequireIndex.Yes);
            this.RequireRelation("product", "product_shop_department_id", "shop_department");

            // user_id is the only product key passed RequireIndex.No, and postool.user_id below is
            // declared the same way. Lookups of products or postools by user get no index from
            // this declaration.
            this.RequireForeignKey("product", "user_id", RequireIndex.No);
            this.RequireRelation("product", "user_id", "user");

            this.RequireColumn("product", "postool_port", "string!", RequireIndex.No);
            // product_is_from_shop and product_is_rms are "uint" columns, like the other *_is_*
            // and *_has_* columns in this schema.
            this.RequireColumn("product", "product_is_from_shop", "uint", RequireIndex.No);
            // product_imei is the only indexed plain column on product. Apart from the indexed
            // keys, it is the one product lookup backed by an index declared here.
            this.RequireColumn("product", "product_imei", "string!", RequireIndex.Yes);
            this.RequireColumn("product", "product_status", "string!", RequireIndex.No);
            // Delivery and pickup times are "UnixTimestamp" columns. The same time_delivery and
            // time_pickup pair appears on postool, rmd_media, competitor, competitor_postool,
            // competitor_sis and competitor_popmaterial.
            this.RequireColumn("product", "product_time_delivery", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("product", "product_time_pickup", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("product", "product_is_rms", "uint", RequireIndex.No);
            this.RequireColumn("product", "product_shop_asset_guid", "string!", RequireIndex.No);


            #endregion Table: product

            #region Table: postool

            // postool carries the five action keys that product also has, plus division, parent,
            // department, shop, type and user keys. Every key except user_id is indexed.
            this.RequireTable("postool");
            this.RequireForeignKey("postool", "action_id", RequireIndex.Yes);
            this.RequireRelation("postool", "action_id", "action");

            this.RequireForeignKey("postool", "postool_visit_action_id", RequireIndex.Yes);
            this.RequireRelation("postool", "postool_visit_action_id", "visit_action");

            this.RequireForeignKey("postool", "postool_request_action_id", RequireIndex.Yes);
            this.RequireRelation("postool", "postool_request_action_id", "request_action");

            this.RequireForeignKey("postool", "postool_ticket_action_id", RequireIndex.Yes);
            this.RequireRelation("postool", "postool_ticket_action_id", "ticket_action");

			this.RequireForeignKey("postool", "postool_fms_survey_action_id", RequireIndex.Yes);
			this.RequireRelation("postool", "postool_fms_survey_action_id", "fms_survey_action");

            this.RequireForeignKey("postool", "postool_division_id", RequireIndex.Yes);
            this.RequireRelation("postool", "postool_division_id", "list_division");

            // parent_postool_id relates postool to itself, so postool rows can form a tree. This
            // declaration sets no limit on depth and does not exclude cycles, so any code that
            // walks up through parents has to guard against loops itself.
            this.RequireForeignKey("postool", "parent_postool_id", RequireIndex.Yes);
            this.RequireRelation("postool", "parent_postool_id", "postool");

			this.RequireForeignKey("postool", "postool_shop_department_id", RequireIndex.Yes);
            this.RequireRelation("postool", "postool_shop_department_id", "shop_department");

            this.RequireForeignKey("postool", "shop_id", RequireIndex.Yes);
            this.RequireRelation("postool", "shop_id", "shop");

			// type_postool_id points at list_type_postool, whose type_postool_has_* flags line up
			// by name with the postool_alarm_kumoh_* columns and the panel, signagepole and header
			// configuration columns declared below.
			this.RequireForeignKey("postool", "type_postool_id", RequireIndex.Yes);
            this.RequireRelation("postool", "type_postool_id", "list_type_postool");

            this.RequireForeignKey("postool", "user_id", RequireIndex.No);
            this.RequireRelation("postool", "user_id", "user");

            // ixdetra_order_id and type_postool_group lack the postool_ prefix of the other
            // columns. Both are plain unindexed strings rather than keys, even though
            // type_postool_group shares its prefix with the type_postool_id key.
            this.RequireColumn("postool", "ixdetra_order_id", "string!", RequireIndex.No);
            this.RequireColumn("postool", "type_postool_group", "string!", RequireIndex.No);
            this.RequireColumn("postool", "postool_prio", "int", RequireIndex.No);
            this.RequireColumn("postool", "postool_location", "string!", RequireIndex.No);
            // postool_serial is the single indexed plain column of postool, alongside the indexed
            // keys above.
            this.RequireColumn("postool", "postool_serial", "string!", RequireIndex.Yes);
            this.RequireColumn("postool", "postool_title", "string!", RequireIndex.No);
            this.RequireColumn("postool", "postool_status", "string!", RequireIndex.No);
            // The kumoh columns are numbered 1, 3, 5 and 6, the same numbers as the four
            // type_postool_has_alarm_kumoh_* flags on list_type_postool. Only _5 has an extra
            // _version string.
            this.RequireColumn("postool", "postool_alarm_kumoh_1", "string!", RequireIndex.No);
            this.RequireColumn("postool", "postool_alarm_kumoh_3", "string!", RequireIndex.No);
            this.RequireColumn("postool", "postool_alarm_kumoh_5", "string!", RequireIndex.No);
            this.RequireColumn("postool", "postool_alarm_kumoh_5_version", "string!", RequireIndex.No);
            this.RequireColumn("postool", "postool_alarm_kumoh_6", "string!", RequireIndex.No);
            this.RequireColumn("postool", "postool_time_delivery", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("postool", "postool_time_pickup", "UnixTimestamp", RequireIndex.No);
            // couch, table and bench each come as a pair with a _b twin, while pillar and stele
            // have a single column. All eight are "uint", unlike panel, signagepole and header
            // just below, which are strings.
            this.RequireColumn("postool", "postool_configuration_couch", "uint", RequireIndex.No);
            this.RequireColumn("postool", "postool_configuration_couch_b", "uint", RequireIndex.No);
            this.RequireColumn("postool", "postool_configuration_table", "uint", RequireIndex.No);
            this.RequireColumn("postool", "postool_configuration_table_b", "uint", RequireIndex.No);
            this.RequireColumn("postool", "postool_configuration_bench", "uint", RequireIndex.No);
            this.RequireColumn("postool", "postool_configuration_bench_b", "uint", RequireIndex.No);
            this.RequireColumn("postool", "postool_configuration_pillar", "uint", RequireIndex.No);
            this.RequireColumn("postool", "postool_configuration_stele", "uint", RequireIndex.No);
            this.RequireColumn("postool", "postool_configuration_panel", "string!", RequireIndex.No);
            this.RequireColumn("postool", "postool_configuration_signagepole", "string!", RequireIndex.No);
            this.RequireColumn("postool", "postool_configuration_header", "string!", RequireIndex.No);
            this.RequireColumn("postool", "postool_adaption", "string!", RequireIndex.No);
            // dim1 and dim2 each hold width, height and depth as "double?". That is the same type
            // string used for the floor size, the rmd sizes and the inquiry and rmd costs.
            this.RequireColumn("postool", "postool_dim1_w", "double?", RequireIndex.No);
            this.RequireColumn("postool", "postool_dim1_h", "double?", RequireIndex.No);
            this.RequireColumn("postool", "postool_dim1_d", "double?", RequireIndex.No);
            this.RequireColumn("postool", "postool_dim2_w", "double?", RequireIndex.No);
            this.RequireColumn("postool", "postool_dim2_h", "double?", RequireIndex.No);
            this.RequireColumn("postool", "postool_dim2_d", "double?", RequireIndex.No);
            // postool_has_floor is a "uint" flag with postool_floor_w and postool_floor_d beside
            // it. Nothing in this declaration links the size columns to the flag.
            this.RequireColumn("postool", "postool_has_floor", "uint", RequireIndex.No);
            this.RequireColumn("postool", "postool_floor_w", "double?", RequireIndex.No);
            this.RequireColumn("postool", "postool_floor_d", "double?", RequireIndex.No);
            // The three placement columns are independent "uint" columns, so the declaration lets
            // a postool carry any combination of main floor, escalator and entrance.
            this.RequireColumn("postool", "postool_placement_mainfloor", "uint", RequireIndex.No);
            this.RequireColumn("postool", "postool_placement_escalator", "uint", RequireIndex.No);
            this.RequireColumn("postool", "postool_placement_entrance", "uint", RequireIndex.No);
            this.RequireColumn("postool", "postool_shop_asset_guid", "string!", RequireIndex.No);
            this.RequireColumn("postool", "postool_app_layout_diagnostics", "string!", RequireIndex.No); 

            #endregion Table: postool

            #region Table: list_type_postool
            // list_type_postool gets seven "uint" flag columns here and no keys. It is the
            // relation target of postool.type_postool_id, inquiry.type_postool_id and
            // list_type_rmd_space.type_rmd_space_type_postool_id.
            this.RequireTable("list_type_postool");
            this.RequireColumn("list_type_postool", "type_postool_has_alarm_kumoh_1", "uint", RequireIndex.No);
            this.RequireColumn("list_type_postool", "type_postool_has_alarm_kumoh_3", "uint", RequireIndex.No); 
            this.RequireColumn("list_type_postool", "type_postool_has_alarm_kumoh_5", "uint", RequireIndex.No);
            this.RequireColumn("list_type_postool", "type_postool_has_alarm_kumoh_6", "uint", RequireIndex.No);
            // These three configuration flags pair by name with postool_configuration_panel,
            // _signagepole and _header. On postool those are "string!" columns, while here they
            // are "uint".
            this.RequireColumn("list_type_postool", "type_postool_has_configuration_panel", "uint", RequireIndex.No);
            this.RequireColumn("list_type_postool", "type_postool_has_configuration_signagepole", "uint", RequireIndex.No);
            this.RequireColumn("list_type_postool", "type_postool_has_configuration_header", "uint", RequireIndex.No); 
            #endregion Table: list_type_postool

            #region Table: ticket_ce

            // ticket_ce references a division cluster, a division and a shop through indexed keys.
            // Its keys to a survey action, postool, product, contact and user are unindexed.
            this.RequireTable("ticket_ce");
            this.RequireForeignKey("ticket_ce", "ticket_ce_division_cluster_id", RequireIndex.Yes);
            this.RequireRelation("ticket_ce", "ticket_ce_division_cluster_id", "list_division_cluster");

            this.RequireForeignKey("ticket_ce", "ticket_ce_division_id", RequireIndex.Yes);
            this.RequireRelation("ticket_ce", "ticket_ce_division_id", "list_division");

			this.RequireForeignKey("ticket_ce", "fms_survey_action_id", RequireIndex.No);
			this.RequireRelation("ticket_ce", "fms_survey_action_id", "fms_survey_action");

			this.RequireForeignKey("ticket_ce", "postool_id", RequireIndex.No);
            this.RequireRelation("ticket_ce", "postool_id", "postool");

            this.RequireForeignKey("ticket_ce", "product_id", RequireIndex.No);
            this.RequireRelation("ticket_ce", "product_id", "product");

            this.RequireForeignKey("ticket_ce", "shop_contact_id", RequireIndex.No);
            this.RequireRelation("ticket_ce", "shop_contact_id", "shop_contact");

            this.RequireForeignKey("ticket_ce", "ticket_ce_shop_id", RequireIndex.Yes);
            this.RequireRelation("ticket_ce", "ticket_ce_shop_id", "shop");

            this.RequireForeignKey("ticket_ce", "user_id", RequireIndex.No);
            this.RequireRelation("ticket_ce", "user_id", "user");

            // ticket_ce_email_cc_user_id is declared as a key with no RequireRelation after it.
            // Unlike user_id just above, no target table is named for it.
            this.RequireForeignKey("ticket_ce", "ticket_ce_email_cc_user_id", RequireIndex.No);

            this.RequireColumn("ticket_ce", "ticket_ce_target_shop_paceline_id", "string!", RequireIndex.No);
            // ticket_ce_id_followup is a "RowIdentifier" column, not a foreign key, so it carries
            // an id with no declared relation or index. inquiry_delivery_user_address_id and the
            // inquiry delivery country and state ids use the same type.
            this.RequireColumn("ticket_ce", "ticket_ce_id_followup", "RowIdentifier", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_user_company_technician", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_todo", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_todo_description", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_todo_reason", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_assigned_to", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_priority", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_status", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_label", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_comment", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_comment2", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_comment3", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_comment4", "string!", RequireIndex.No);
            // The comment columns run comment, comment2, comment3, comment4, comment6 and
            // comment7, all unindexed "string!" columns.
            this.RequireColumn("ticket_ce", "ticket_ce_comment6", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_comment7", "string!", RequireIndex.No);
            // The created, technician-done and done times are "UnixTimestamp" columns. The desired
            // pickup, target and confirm dates below are "string!", so those three carry text
            // rather than the timestamp type.
            this.RequireColumn("ticket_ce", "ticket_ce_time_created", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_time_technician_done", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_time_done", "UnixTimestamp", RequireIndex.No);
            // Planned and actual work time sit side by side as "uint", along with the planned
            // technician count. Nothing here relates the planned values to the actual ones.
            this.RequireColumn("ticket_ce", "ticket_ce_worktime_planned", "uint", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_worktime", "uint", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_technicians_planned", "uint", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_spare_parts", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_pickup_date_desired", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_target_date", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_confirm_date", "string!", RequireIndex.No);
            this.RequireColumn("ticket_ce", "ticket_ce_category", "string!", RequireIndex.No);

            #endregion Table: ticket_ce

            #region Table: inquiry
            // inquiry has the widest set of keys in this schema. Its division, shop and ticket_ce
            // keys are indexed. Its operation, postool, product, type, layout, user and extra
            // product type keys are not.
            this.RequireTable("inquiry");

            // The key column is spelled devision_id, and the relation to list_division uses that
            // same spelling. Any mapping or query must match it exactly.
            this.RequireForeignKey("inquiry", "devision_id", RequireIndex.Yes);
            this.RequireRelation("inquiry", "devision_id", "list_division");
            // inquiry_check_user_id and, further down, salesforce_user_id are keys without a
            // relation, so no target table is named for either.
            this.RequireForeignKey("inquiry", "inquiry_check_user_id", RequireIndex.No);

            this.RequireForeignKey("inquiry", "operation_id", RequireIndex.No);
            this.RequireRelation("inquiry", "operation_id", "operation");

            this.RequireForeignKey("inquiry", "postool_id", RequireIndex.No);
            this.RequireRelation("inquiry", "postool_id", "postool");

            this.RequireForeignKey("inquiry", "product_id", RequireIndex.No);
            this.RequireRelation("inquiry", "product_id", "product");

            this.RequireForeignKey("inquiry", "salesforce_user_id", RequireIndex.No);

            this.RequireForeignKey("inquiry", "shop_id", RequireIndex.Yes);
            this.RequireRelation("inquiry", "shop_id", "shop");

            // The indexed ticket_ce_id key collects inquiries per ticket. ticket_ce itself has no
            // key back to inquiry.
            this.RequireForeignKey("inquiry", "ticket_ce_id", RequireIndex.Yes);
            this.RequireRelation("inquiry", "ticket_ce_id", "ticket_ce");

            this.RequireForeignKey("inquiry", "type_postool_id", RequireIndex.No);
            this.RequireRelation("inquiry", "type_postool_id", "list_type_postool");

            this.RequireForeignKey("inquiry", "type_postool_layout_id", RequireIndex.No);
            this.RequireRelation("inquiry", "type_postool_layout_id", "list_type_postool_layout");

            this.RequireForeignKey("inquiry", "type_product_id", RequireIndex.No);
            this.RequireRelation("inquiry", "type_product_id", "list_type_product");

            this.RequireForeignKey("inquiry", "user_id", RequireIndex.No);
            this.RequireRelation("inquiry", "user_id", "user");

            this.RequireColumn("inquiry", "inquiry_dfd_order_id", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_type", "string!", RequireIndex.No);
            // type_product_id_2 through type_product_id_12 add eleven unindexed keys to
            // type_product_id above, giving room for at most twelve product type ids per inquiry.
            // Only type_product_id is paired with a relation to list_type_product.
            this.RequireForeignKey("inquiry", "type_product_id_2", RequireIndex.No);
            this.RequireForeignKey("inquiry", "type_product_id_3", RequireIndex.No);
            this.RequireForeignKey("inquiry", "type_product_id_4", RequireIndex.No);
            this.RequireForeignKey("inquiry", "type_product_id_5", RequireIndex.No);
            this.RequireForeignKey("inquiry", "type_product_id_6", RequireIndex.No);
            this.RequireForeignKey("inquiry", "type_product_id_7", RequireIndex.No);
            this.RequireForeignKey("inquiry", "type_product_id_8", RequireIndex.No);
            this.RequireForeignKey("inquiry", "type_product_id_9", RequireIndex.No);
            this.RequireForeignKey("inquiry", "type_product_id_10", RequireIndex.No);
            this.RequireForeignKey("inquiry", "type_product_id_11", RequireIndex.No);
            this.RequireForeignKey("inquiry", "type_product_id_12", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_comment", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_comment_dfd", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_comment_customer", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_material_required", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_action", "string!", RequireIndex.No);
            // inquiry_duration is a "uint". inquiry_costs and inquiry_costs_external below are
            // "double?", so the schema keeps time and money in different type strings.
            this.RequireColumn("inquiry", "inquiry_duration", "uint", RequireIndex.No);
            // inquiry_status is the only indexed plain column of inquiry. Filtering inquiries by
            // status is therefore the one indexed column lookup beside the keys.
            this.RequireColumn("inquiry", "inquiry_status", "string!", RequireIndex.Yes);
            this.RequireColumn("inquiry", "inquiry_request_from", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_assigned_to", "string!", RequireIndex.No);
            // inquiry_targetdate is a "string!" and inquiry_targetdate2 is a "UnixTimestamp". They
            // are declared independently, and nothing here keeps them in step.
            this.RequireColumn("inquiry", "inquiry_targetdate", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_targetdate2", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_date_created", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_date_finished", "UnixTimestamp", RequireIndex.No);
            // inquiry_is_finished is a "uint" flag next to the inquiry_date_finished timestamp.
            // The declaration does not tie one to the other.
            this.RequireColumn("inquiry", "inquiry_is_finished", "uint", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_costs", "double?", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_costs_external", "double?", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_extrabilling", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_budget", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_review_dfd", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_is_print", "uint", RequireIndex.No);
            // inquiry_check, inquiry_check_date and the inquiry_check_user_id key above share the
            // inquiry_check prefix but are declared separately. Only the date uses the timestamp
            // type.
            this.RequireColumn("inquiry", "inquiry_check", "uint", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_check_date", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_provider", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_delivery_user_address_id", "RowIdentifier", RequireIndex.No); // Delivery Address ID in user_address
            // The delivery name and address columns use the same layout as user_address: name,
            // name_more, street, street2, zip and city. This lets an address chosen through
            // inquiry_delivery_user_address_id be held on the inquiry row itself.
            this.RequireColumn("inquiry", "inquiry_delivery_name", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_delivery_name_more", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_delivery_addr_street", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_delivery_addr_street2", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_delivery_addr_zip", "string!", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_delivery_addr_city", "string!", RequireIndex.No);
            // Country and state are plain "RowIdentifier" columns here, whereas user_address
            // declares its country and state as foreign keys. No relation to list_country or
            // list_country_state is declared for either column.
            this.RequireColumn("inquiry", "inquiry_delivery_addr_country_id", "RowIdentifier", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_delivery_addr_country_state_id", "RowIdentifier", RequireIndex.No);
            this.RequireColumn("inquiry", "inquiry_desired_date", "string!", RequireIndex.No);

            #endregion Table: inquiry

            #region Table: rmd_graphic
            // All six rmd_graphic keys are unindexed and each has a relation: to list_division,
            // list_division_cluster, rmd_theme, rmd_space, list_type_material and
            // list_type_rmd_space.
            this.RequireTable("rmd_graphic");

            this.RequireForeignKey("rmd_graphic", "rmd_graphic_division_id", RequireIndex.No);
            this.RequireRelation("rmd_graphic", "rmd_graphic_division_id", "list_division");

            this.RequireForeignKey("rmd_graphic", "rmd_graphic_division_cluster_id", RequireIndex.No);
            this.RequireRelation("rmd_graphic", "rmd_graphic_division_cluster_id", "list_division_cluster");

            this.RequireForeignKey("rmd_graphic", "rmd_graphic_rmd_theme_id", RequireIndex.No);
            // rmd_theme and rmd_space are named as relation targets before their own blocks
            // further down, in the same way shop names list_country before that table's block.
            this.RequireRelation("rmd_graphic", "rmd_graphic_rmd_theme_id", "rmd_theme");

            this.RequireForeignKey("rmd_graphic", "rmd_graphic_rmd_space_id", RequireIndex.No);
            this.RequireRelation("rmd_graphic", "rmd_graphic_rmd_space_id", "rmd_space");

            this.RequireForeignKey("rmd_graphic", "rmd_graphic_type_material_id", RequireIndex.No);
            this.RequireRelation("rmd_graphic", "rmd_graphic_type_material_id", "list_type_material");

            this.RequireForeignKey("rmd_graphic", "rmd_graphic_type_rmd_space_id", RequireIndex.No);
            this.RequireRelation("rmd_graphic", "rmd_graphic_type_rmd_space_id", "list_type_rmd_space");

            this.RequireColumn("rmd_graphic", "rmd_graphic_file_guid", "string!", RequireIndex.No);
            this.RequireColumn("rmd_graphic", "rmd_graphic_group", "string!", RequireIndex.No);
            this.RequireColumn("rmd_graphic", "rmd_graphic_group_sub", "string!", RequireIndex.No);
            this.RequireColumn("rmd_graphic", "rmd_graphic_status", "string!", RequireIndex.No);
            this.RequireColumn("rmd_graphic", "rmd_graphic_name", "string!", RequireIndex.No);
            this.RequireColumn("rmd_graphic", "rmd_graphic_name_short", "string!", RequireIndex.No);
            this.RequireColumn("rmd_graphic", "rmd_graphic_name_suffix", "string!", RequireIndex.No);
            // rmd_graphic_type_postool_ids is a single "string!" column under a plural name and is
            // not a key. The ids it holds are covered by no relation.
            this.RequireColumn("rmd_graphic", "rmd_graphic_type_postool_ids", "string!", RequireIndex.No);
            // Width and height come twice, once plain and once with _sight, all as "double?".
            // rmd_space and list_type_rmd_space declare columns under these exact rmd_graphic_*
            // names too.
            this.RequireColumn("rmd_graphic", "rmd_graphic_width", "double?", RequireIndex.No);
            this.RequireColumn("rmd_graphic", "rmd_graphic_height", "double?", RequireIndex.No);
            this.RequireColumn("rmd_graphic", "rmd_graphic_width_sight", "double?", RequireIndex.No);
            this.RequireColumn("rmd_graphic", "rmd_graphic_height_sight", "double?", RequireIndex.No);
            // The license end date is a "UnixTimestamp", as is rmd_theme_license_date_end. Nothing
            // here relates a graphic's license end to its theme's.
            this.RequireColumn("rmd_graphic", "rmd_graphic_license_date_end", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("rmd_graphic", "rmd_graphic_opendata_filename", "string!", RequireIndex.No);
            this.RequireColumn("rmd_graphic", "rmd_graphic_tagging", "string!", RequireIndex.No);
            this.RequireColumn("rmd_graphic", "rmd_graphic_bg_color", "string!", RequireIndex.No);
            this.RequireColumn("rmd_graphic", "rmd_graphic_source", "string!", RequireIndex.No);

            #endregion Table: rmd_graphic

            #region Table: rmd_media
            // rmd_media references a postool, a graphic, a job, a job item, a space and a shop
            // through indexed keys. Only its user key is unindexed.
            this.RequireTable("rmd_media");
            this.RequireForeignKey("rmd_media", "postool_id", RequireIndex.Yes);
            this.RequireRelation("rmd_media", "postool_id", "postool");

            this.RequireForeignKey("rmd_media", "rmd_media_rmd_graphic_id", RequireIndex.Yes);
            this.RequireRelation("rmd_media", "rmd_media_rmd_graphic_id", "rmd_graphic");

            // rmd_media_rmd_job_id here and rmd_media_rmd_job_item_id below are indexed keys with
            // no relation, so they name no target table in this declaration.
            this.RequireForeignKey("rmd_media", "rmd_media_rmd_job_id", RequireIndex.Yes);

			this.RequireForeignKey("rmd_media", "rmd_media_rmd_job_item_id", RequireIndex.Yes);

            this.RequireForeignKey("rmd_media", "rmd_media_user_id", RequireIndex.No);
            this.RequireRelation("rmd_media", "rmd_media_user_id", "user");

            this.RequireForeignKey("rmd_media", "rmd_media_rmd_space_id", RequireIndex.Yes);
            this.RequireRelation("rmd_media", "rmd_media_rmd_space_id", "rmd_space");

			this.RequireForeignKey("rmd_media", "rmd_media_shop_id", RequireIndex.Yes);
			this.RequireRelation("rmd_media", "rmd_media_shop_id", "shop");

			// rmd_media repeats the delivery and pickup timestamp pair used on product and
			// postool, plus a free "string!" status.
			this.RequireColumn("rmd_media", "rmd_media_time_delivery", "UnixTimestamp", RequireIndex.No);
			this.RequireColumn("rmd_media", "rmd_media_time_pickup", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("rmd_media", "rmd_media_status", "string!", RequireIndex.No);

			#endregion Table: rmd_media

			#region Table: rmd_space_group
			// None of the five rmd_space_group keys is indexed or has a relation, so the shop,
			// department, cluster, division and user ids name no target tables. rmd_space points
			// into this table through its indexed rmd_space_rmd_space_group_id.
			this.RequireTable("rmd_space_group");
			this.RequireForeignKey("rmd_space_group", "rmd_space_group_shop_id", RequireIndex.No);
			this.RequireForeignKey("rmd_space_group", "rmd_space_group_shop_department_id", RequireIndex.No);
			this.RequireForeignKey("rmd_space_group", "rmd_space_group_division_cluster_id", RequireIndex.No);
			this.RequireForeignKey("rmd_space_group", "rmd_space_group_division_id", RequireIndex.No);
			this.RequireForeignKey("rmd_space_group", "rmd_space_group_user_id", RequireIndex.No);
            this.RequireColumn("rmd_space_group", "rmd_space_group_location_name", "string!", RequireIndex.No);
            this.RequireColumn("rmd_space_group", "rmd_space_group_name", "string!", RequireIndex.No);
            #endregion Table: rmd_space_group

            #region Table: rmd_space
            // rmd_space references a postool, cluster, division, user, shop, department, material
            // type, space type and space group, each with a relation. It also has one key without
            // a relation.
            this.RequireTable("rmd_space");
            this.RequireForeignKey("rmd_space", "rmd_space_postool_id", RequireIndex.No);
            this.RequireRelation("rmd_space", "rmd_space_postool_id", "postool");
            this.RequireForeignKey("rmd_space", "rmd_space_division_cluster_id", RequireIndex.No);
            this.RequireRelation("rmd_space", "rmd_space_division_cluster_id", "list_division_cluster");
            this.RequireForeignKey("rmd_space", "rmd_space_division_id", RequireIndex.No);
            this.RequireRelation("rmd_space", "rmd_space_division_id", "list_division");
            this.RequireForeignKey("rmd_space", "rmd_space_user_id", RequireIndex.No);
            this.RequireRelation("rmd_space", "rmd_space_user_id", "user");
            this.RequireForeignKey("rmd_space", "rmd_space_shop_id", RequireIndex.No);
            this.RequireRelation("rmd_space", "rmd_space_shop_id", "shop");
            this.RequireForeignKey("rmd_space", "rmd_space_shop_department_id", RequireIndex.No);
            this.RequireRelation("rmd_space", "rmd_space_shop_department_id", "shop_department");
            // rmd_space_sis_id is the only rmd_space key declared without a relation.
            this.RequireForeignKey("rmd_space", "rmd_space_sis_id", RequireIndex.No);
            this.RequireForeignKey("rmd_space", "rmd_space_type_material_id", RequireIndex.No);
            this.RequireRelation("rmd_space", "rmd_space_type_material_id", "list_type_material");
            // The space type key and the space group key below are the only indexed rmd_space
            // keys. All the others are passed RequireIndex.No.
            this.RequireForeignKey("rmd_space", "rmd_space_type_rmd_space_id", RequireIndex.Yes);
            this.RequireRelation("rmd_space", "rmd_space_type_rmd_space_id", "list_type_rmd_space");
            this.RequireForeignKey("rmd_space", "rmd_space_rmd_space_group_id", RequireIndex.Yes);
            this.RequireRelation("rmd_space", "rmd_space_rmd_space_group_id", "rmd_space_group");

            // rmd_space_type_material_requirement is a "uint" next to the
            // rmd_space_type_material_id key. The declaration does not connect the two.
            this.RequireColumn("rmd_space", "rmd_space_type_material_requirement", "uint", RequireIndex.No);
            // rmd_space_serial and rmd_space_group are indexed strings. rmd_space_group is a text
            // column separate from the rmd_space_rmd_space_group_id key above, so the two can
            // differ.
            this.RequireColumn("rmd_space", "rmd_space_serial", "string!", RequireIndex.Yes);
            this.RequireColumn("rmd_space", "rmd_space_group", "string!", RequireIndex.Yes);
			this.RequireColumn("rmd_space", "rmd_space_group_sub", "string!", RequireIndex.No);
			this.RequireColumn("rmd_space", "rmd_space_prio", "uint", RequireIndex.No);
			this.RequireColumn("rmd_space", "rmd_space_name", "string!", RequireIndex.No);
			this.RequireColumn("rmd_space", "rmd_space_comment", "string!", RequireIndex.No);
			this.RequireColumn("rmd_space", "rmd_space_status", "string!", RequireIndex.No);
			// The availability window is two independent "UnixTimestamp" columns. Nothing in this
			// declaration orders the start before the end.
			this.RequireColumn("rmd_space", "rmd_space_date_available_from", "UnixTimestamp", RequireIndex.No);
			this.RequireColumn("rmd_space", "rmd_space_date_available_to", "UnixTimestamp", RequireIndex.No);
			this.RequireColumn("rmd_space", "rmd_space_param1", "string!", RequireIndex.No);
			this.RequireColumn("rmd_space", "rmd_space_param2", "string!", RequireIndex.No);
            this.RequireColumn("rmd_space", "rmd_space_location_name", "string!", RequireIndex.No);
            this.RequireColumn("rmd_space", "rmd_space_location", "string!", RequireIndex.No);
			this.RequireColumn("rmd_space", "rmd_space_location_sub", "string!", RequireIndex.No);
            this.RequireColumn("rmd_space", "rmd_space_position", "string!", RequireIndex.No);
            this.RequireColumn("rmd_space", "rmd_space_position_sub", "string!", RequireIndex.No);
            this.RequireColumn("rmd_space", "rmd_space_installation_by", "string!", RequireIndex.No);
            this.RequireColumn("rmd_space", "rmd_space_shape", "string!", RequireIndex.No);
			// The space's own width and height come first, followed by four rmd_graphic_* size
			// columns with the same names as on rmd_graphic. A query joining rmd_space to
			// rmd_graphic must qualify these column names with their table.
			this.RequireColumn("rmd_space", "rmd_space_width", "double?", RequireIndex.No);
			this.RequireColumn("rmd_space", "rmd_space_height", "double?", RequireIndex.No);
			this.RequireColumn("rmd_space", "rmd_graphic_width", "double?", RequireIndex.No);
			this.RequireColumn("rmd_space", "rmd_graphic_height", "double?", RequireIndex.No);
			this.RequireColumn("rmd_space", "rmd_graphic_width_sight", "double?", RequireIndex.No);
			this.RequireColumn("rmd_space", "rmd_graphic_height_sight", "double?", RequireIndex.No);
			#endregion Table: rmd_space

			#region Table: rmd_theme
			// rmd_theme's three keys are unindexed and relate to list_division,
			// list_division_cluster and user. rmd_graphic refers to themes through
			// rmd_graphic_rmd_theme_id.
			this.RequireTable("rmd_theme");
			this.RequireForeignKey("rmd_theme", "rmd_theme_division_id", RequireIndex.No);
            this.RequireRelation("rmd_theme", "rmd_theme_division_id", "list_division");
            this.RequireForeignKey("rmd_theme", "rmd_theme_division_cluster_id", RequireIndex.No);
            this.RequireRelation("rmd_theme", "rmd_theme_division_cluster_id", "list_division_cluster");
            this.RequireForeignKey("rmd_theme", "rmd_theme_user_id", RequireIndex.No);
			this.RequireRelation("rmd_theme", "rmd_theme_user_id", "user");
            this.RequireColumn("rmd_theme", "rmd_theme_name", "string!", RequireIndex.No);
            this.RequireColumn("rmd_theme", "rmd_theme_name_short", "string!", RequireIndex.No);
			this.RequireColumn("rmd_theme", "rmd_theme_group", "string!", RequireIndex.No);
			this.RequireColumn("rmd_theme", "rmd_theme_group_sub", "string!", RequireIndex.No);
			this.RequireColumn("rmd_theme", "rmd_theme_source", "string!", RequireIndex.No);
			// rmd_theme_source and rmd_theme_source_ref are plain strings. rmd_graphic has a
			// rmd_graphic_source column but no matching _ref.
			this.RequireColumn("rmd_theme", "rmd_theme_source_ref", "string!", RequireIndex.No);
			this.RequireColumn("rmd_theme", "rmd_theme_license_date_end", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("rmd_theme", "rmd_theme_tagging", "string!", RequireIndex.No);
			this.RequireColumn("rmd_theme", "rmd_theme_file_guid", "string!", RequireIndex.No);
			#endregion Table: rmd_theme

            // Unlike the other blocks, this one has no #region markers, but it keeps the same
            // order of table, related keys, then columns. All five of its keys are unindexed and
            // each has a relation.
            this.RequireTable("list_type_rmd_space");
            this.RequireForeignKey("list_type_rmd_space", "type_rmd_space_division_cluster_id", RequireIndex.No);
            this.RequireRelation("list_type_rmd_space", "type_rmd_space_division_cluster_id", "list_division_cluster");
            this.RequireForeignKey("list_type_rmd_space", "type_rmd_space_division_id", RequireIndex.No);
            this.RequireRelation("list_type_rmd_space", "type_rmd_space_division_id", "list_division");
            this.RequireForeignKey("list_type_rmd_space", "type_rmd_space_user_id", RequireIndex.No);
            this.RequireRelation("list_type_rmd_space", "type_rmd_space_user_id", "user");
            this.RequireForeignKey("list_type_rmd_space", "type_rmd_space_type_material_id", RequireIndex.No);
            this.RequireRelation("list_type_rmd_space", "type_rmd_space_type_material_id", "list_type_material");
            this.RequireForeignKey("list_type_rmd_space", "type_rmd_space_type_postool_id", RequireIndex.No);
            this.RequireRelation("list_type_rmd_space", "type_rmd_space_type_postool_id", "list_type_postool");

            this.RequireColumn("list_type_rmd_space", "type_rmd_space_file_guid", "string!", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "type_rmd_space_bg_color", "string!", RequireIndex.No);
            // rmd_space_has_serial and type_postool_filter lack the type_rmd_space_ prefix of the
            // other columns. The flag shares its name stem with rmd_space_serial, and the filter
            // is a free string beside the type_rmd_space_type_postool_id key.
            this.RequireColumn("list_type_rmd_space", "rmd_space_has_serial", "uint", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "type_postool_filter", "string!", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "type_rmd_space_comment", "string!", RequireIndex.No);
            // The three production cost columns are numbered "double?" values. Nothing here says
            // which one applies to a given space.
            this.RequireColumn("list_type_rmd_space", "type_rmd_space_costs_production1", "double?", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "type_rmd_space_costs_production2", "double?", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "type_rmd_space_costs_production3", "double?", RequireIndex.No);
            // type_rmd_space_type and type_rmd_space_group are the two indexed columns of this
            // table, in line with rmd_space, where rmd_space_group is indexed as well.
            this.RequireColumn("list_type_rmd_space", "type_rmd_space_type", "string!", RequireIndex.Yes);
            this.RequireColumn("list_type_rmd_space", "type_rmd_space_group", "string!", RequireIndex.Yes);
            this.RequireColumn("list_type_rmd_space", "type_rmd_space_group_sub", "string!", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "type_rmd_space_name", "string!", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "type_rmd_space_amount", "uint", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "type_rmd_space_param1", "string!", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "type_rmd_space_param2", "string!", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "type_rmd_space_width", "double?", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "type_rmd_space_height", "double?", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "rmd_graphic_width", "double?", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "rmd_graphic_height", "double?", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "rmd_graphic_width_sight", "double?", RequireIndex.No);
            this.RequireColumn("list_type_rmd_space", "rmd_graphic_height_sight", "double?", RequireIndex.No);

			#region Table: list_account
			// list_account has five columns and no keys, and no relation in this constructor
			// points at it.
			this.RequireTable("list_account");
			this.RequireColumn("list_account", "account_channel", "string!", RequireIndex.No);
			this.RequireColumn("list_account", "account_detail_channel", "string!", RequireIndex.No);
			this.RequireColumn("list_account", "account_name", "string!", RequireIndex.No);
			this.RequireColumn("list_account", "account_cluster", "string!", RequireIndex.No);
            this.RequireColumn("list_account", "account_is_active", "uint", RequireIndex.No);
			#endregion Table: list_account

			#region Table: list_type_product_software
			// list_type_product_software holds a title and an unindexed key to list_type_product.
			// product refers to it through the indexed product_type_product_software_id.
			this.RequireTable("list_type_product_software");
            this.RequireForeignKey("list_type_product_software", "type_product_software_type_product_id", RequireIndex.No);
            this.RequireRelation("list_type_product_software", "type_product_software_type_product_id", "list_type_product");
            this.RequireColumn("list_type_product_software", "type_product_software_title", "string!", RequireIndex.No);          
            #endregion Table: list_type_product_software

            #region Table: list_type_competitor
            // list_type_competitor, list_type_competitor_postool and
            // list_type_competitor_popmaterial each hold a title and a file GUID.
            // list_type_competitor_shelfzone holds only a title.
            this.RequireTable("list_type_competitor");
            this.RequireColumn("list_type_competitor", "type_competitor_title", "string!", RequireIndex.No);
            this.RequireColumn("list_type_competitor", "type_competitor_file_guid", "string!", RequireIndex.No);
            #endregion Table: list_type_competitor

            #region Table: list_type_competitor_postool
            this.RequireTable("list_type_competitor_postool");
            this.RequireColumn("list_type_competitor_postool", "type_competitor_postool_title", "string!", RequireIndex.No);
            this.RequireColumn("list_type_competitor_postool", "type_competitor_postool_file_guid", "string!", RequireIndex.No);
            #endregion Table: list_type_competitor_postool

            #region Table: list_type_competitor_popmaterial
            this.RequireTable("list_type_competitor_popmaterial");
            this.RequireColumn("list_type_competitor_popmaterial", "type_competitor_popmaterial_title", "string!", RequireIndex.No);
            this.RequireColumn("list_type_competitor_popmaterial", "type_competitor_popmaterial_file_guid", "string!", RequireIndex.No);
            #endregion Table: list_type_competitor_popmaterial

            #region Table: list_type_competitor_shelfzone
            this.RequireTable("list_type_competitor_shelfzone");
            this.RequireColumn("list_type_competitor_shelfzone", "type_competitor_shelfzone_title", "string!", RequireIndex.No);
            #endregion Table: list_type_competitor_shelfzone

            #region Table: competitor
            // competitor relates to a competitor type, a division, a department and a shop, all
            // without an index. competitor_postool, competitor_sis, competitor_popmaterial and
            // competitor_shelfshare each point back here through their own competitor_id key.
            this.RequireTable("competitor");
			this.RequireForeignKey("competitor", "competitor_type_competitor_id", RequireIndex.No);
            this.RequireRelation("competitor", "competitor_type_competitor_id", "list_type_competitor");
            this.RequireForeignKey("competitor", "competitor_division_id", RequireIndex.No);
            this.RequireRelation("competitor", "competitor_division_id", "list_division");
            this.RequireForeignKey("competitor", "competitor_shop_department_id", RequireIndex.No);
            this.RequireRelation("competitor", "competitor_shop_department_id", "shop_department");
            this.RequireForeignKey("competitor", "competitor_shop_id", RequireIndex.No);
            this.RequireRelation("competitor", "competitor_shop_id", "shop");
			this.RequireColumn("competitor", "competitor_title", "string!", RequireIndex.No);
            this.RequireColumn("competitor", "competitor_comment", "string!", RequireIndex.No);
            this.RequireColumn("competitor", "competitor_time_delivery", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("competitor", "competitor_time_pickup", "UnixTimestamp", RequireIndex.No);
            // competitor_size_sqm is a "uint", like competitor_sis_size_sqm below.
            this.RequireColumn("competitor", "competitor_size_sqm", "uint", RequireIndex.No);
            #endregion Table: competitor

            #region Table: competitor_postool
            // competitor_postool references a shop, a competitor and a competitor postool type,
            // all unindexed. It also keeps its own asset GUID string.
            this.RequireTable("competitor_postool");
            this.RequireForeignKey("competitor_postool", "competitor_postool_shop_id", RequireIndex.No);
            this.RequireRelation("competitor_postool", "competitor_postool_shop_id", "shop");
            this.RequireForeignKey("competitor_postool", "competitor_postool_competitor_id", RequireIndex.No);
            this.RequireRelation("competitor_postool", "competitor_postool_competitor_id", "competitor");
            this.RequireForeignKey("competitor_postool", "competitor_postool_type_competitor_postool_id", RequireIndex.No);
            this.RequireRelation("competitor_postool", "competitor_postool_type_competitor_postool_id", "list_type_competitor_postool");          
            this.RequireColumn("competitor_postool", "competitor_postool_shop_asset_guid", "string!", RequireIndex.No);
            this.RequireColumn("competitor_postool", "competitor_postool_time_delivery", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("competitor_postool", "competitor_postool_time_pickup", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("competitor_postool", "competitor_postool_comment", "string!", RequireIndex.No);
            // Amount and photo count are "uint" counters. The location score is stored as a
            // "string!", as it is on competitor_sis.
            this.RequireColumn("competitor_postool", "competitor_postool_amount", "uint", RequireIndex.No);
            this.RequireColumn("competitor_postool", "competitor_postool_photo_count", "uint", RequireIndex.No);
            this.RequireColumn("competitor_postool", "competitor_postool_location_score", "string!", RequireIndex.No);
            #endregion Table: competitor_postool

            #region Table: competitor_sis
            // competitor_sis has only shop and competitor keys and no type list. Its rating
            // columns below are all free strings.
            this.RequireTable("competitor_sis");
            this.RequireForeignKey("competitor_sis", "competitor_sis_shop_id", RequireIndex.No);
            this.RequireRelation("competitor_sis", "competitor_sis_shop_id", "shop");
            this.RequireForeignKey("competitor_sis", "competitor_sis_competitor_id", RequireIndex.No);
            this.RequireRelation("competitor_sis", "competitor_sis_competitor_id", "competitor");
            this.RequireColumn("competitor_sis", "competitor_sis_shop_asset_guid", "string!", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_time_delivery", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_time_pickup", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_comment", "string!", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_photo_count", "uint", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_size_sqm", "uint", RequireIndex.No);
            // Both distances are "uint" columns, so the schema records them as whole numbers.
            this.RequireColumn("competitor_sis", "competitor_sis_distance_own_sis", "uint", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_distance_entry", "uint", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_location_from_entry", "string!", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_current_campaign", "string!", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_customer_magnet", "string!", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_customer_effect", "string!", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_visibility", "string!", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_innovation", "string!", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_pros", "string!", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_cons", "string!", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_alarm", "string!", RequireIndex.No);
            // competitor_sis_staff_presence_hex is stored as plain "string!" text. This
            // declaration gives it no further structure.
            this.RequireColumn("competitor_sis", "competitor_sis_staff_presence_hex", "string!", RequireIndex.No);
            this.RequireColumn("competitor_sis", "competitor_sis_location_score", "string!", RequireIndex.No);
            #endregion Table: competitor_sis

            #region Table: competitor_popmaterial
            this.RequireTable("competitor_popmaterial");
            this.RequireForeignKey("competitor_popmaterial", "competitor_popmaterial_shop_id", RequireIndex.No);
            this.RequireRelation("competitor_popmaterial", "competitor_popmaterial_shop_id", "shop");
            this.RequireForeignKey("competitor_popmaterial", "competitor_popmaterial_competitor_id", RequireIndex.No);
            this.RequireRelation("competitor_popmaterial", "competitor_popmaterial_competitor_id", "competitor");
            this.RequireForeignKey("competitor_popmaterial", "competitor_popmaterial_type_competitor_popmaterial_id", RequireIndex.No);
            this.RequireRelation("competitor_popmaterial", "competitor_popmaterial_type_competitor_popmaterial_id", "list_type_competitor_popmaterial");          
            this.RequireColumn("competitor_popmaterial", "competitor_popmaterial_shop_asset_guid", "string!", RequireIndex.No);
            this.RequireColumn("competitor_popmaterial", "competitor_popmaterial_time_delivery", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("competitor_popmaterial", "competitor_popmaterial_time_pickup", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("competitor_popmaterial", "competitor_popmaterial_comment", "string!", RequireIndex.No);
            this.RequireColumn("competitor_popmaterial", "competitor_popmaterial_photo_count", "uint", RequireIndex.No);
            this.RequireColumn("competitor_popmaterial", "competitor_popmaterial_title", "string!", RequireIndex.No);
            #endregion Table: competitor_popmaterial

            #region Table: competitor_shelfshare
            // competitor_shelfshare has a single date instead of the delivery and pickup pair of
            // the other competitor tables. Its share is a "uint" with no bound declared here.
            this.RequireTable("competitor_shelfshare");
            this.RequireForeignKey("competitor_shelfshare", "competitor_shelfshare_shop_id", RequireIndex.No);
            this.RequireRelation("competitor_shelfshare", "competitor_shelfshare_shop_id", "shop");
            this.RequireForeignKey("competitor_shelfshare", "competitor_shelfshare_competitor_id", RequireIndex.No);
            this.RequireRelation("competitor_shelfshare", "competitor_shelfshare_competitor_id", "competitor");
            this.RequireForeignKey("competitor_shelfshare", "competitor_shelfshare_type_competitor_shelfzone_id", RequireIndex.No);
            this.RequireRelation("competitor_shelfshare", "competitor_shelfshare_type_competitor_shelfzone_id", "list_type_competitor_shelfzone");
            this.RequireColumn("competitor_shelfshare", "competitor_shelfshare_date", "UnixTimestamp", RequireIndex.No);
            this.RequireColumn("competitor_shelfshare", "competitor_shelfshare_share", "uint", RequireIndex.No);
            #endregion Table: competitor_shelfshare


            #region Table: user_address

            // None of the three user_address keys has a relation, so the user, country and state
            // ids name no target tables, even though list_country and list_country_state are
            // required just below.
            this.RequireTable("user_address");

            this.RequireForeignKey("user_address", "user_address_user_id", RequireIndex.No);
            this.RequireForeignKey("user_address", "user_address_addr_country_id", RequireIndex.No);
            this.RequireForeignKey("user_address", "user_address_addr_country_state_id", RequireIndex.No);
            this.RequireColumn("user_address", "user_address_type", "string!", RequireIndex.No);          // (Work, Home, Delivery, ...)
            this.RequireColumn("user_address", "user_address_name", "string!", RequireIndex.No);
            this.RequireColumn("user_address", "user_address_name_more", "string!", RequireIndex.No);
            this.RequireColumn("user_address", "user_address_addr_street", "string!", RequireIndex.No);
            this.RequireColumn("user_address", "user_address_addr_street2", "string!", RequireIndex.No);
            this.RequireColumn("user_address", "user_address_addr_zip", "string!", RequireIndex.No);
            this.RequireColumn("user_address", "user_address_addr_city", "string!", RequireIndex.No);
            // user_address_is_current is a plain "uint". Nothing in the declaration limits a user
            // to one current address.
            this.RequireColumn("user_address", "user_address_is_current", "uint", RequireIndex.No);
            // Latitude and longitude use "double" without the trailing ? carried by the size and
            // cost columns. They are the only two columns in this constructor declared with that
            // type string.
            this.RequireColumn("user_address", "user_address_geo_lat", "double", RequireIndex.No);
            this.RequireColumn("user_address", "user_address_geo_lng", "double", RequireIndex.No);

            #endregion Table: user_address

            #region Table: list_country

            // list_country is the relation target of shop.shop_addr_country_id. It carries two
            // code columns and titles suffixed _DE and _EN, none of them indexed.
            this.RequireTable("list_country");
            this.RequireColumn("list_country", "country_iso2", "string!", RequireIndex.No);
            this.RequireColumn("list_country", "country_iso3", "string!", RequireIndex.No);
            this.RequireColumn("list_country", "country_title_DE", "string!", RequireIndex.No);
            this.RequireColumn("list_country", "country_title_EN", "string!", RequireIndex.No);

            #endregion Table: list_country

            #region Table: list_country_state

            // list_country_state holds only its two titles and no key to list_country, so this
            // declaration does not tie a state to a country. user_address and inquiry carry
            // country and state ids side by side instead.
            this.RequireTable("list_country_state");
            this.RequireColumn("list_country_state", "country_state_title_DE", "string!", RequireIndex.No);
            this.RequireColumn("list_country_state", "country_state_title_EN", "string!", RequireIndex.No);


            #endregion Table: list_country_state
        }
    }
}
