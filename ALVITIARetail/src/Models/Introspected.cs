/*
 * Describes database tables and the models that hold their rows. Each Table subclass passes its
 * table name and row model type to the base class, then calls AddMapping once per column with that
 * column's CLR type. Some calls pass a third argument of true. Each Model subclass exposes the
 * same columns as properties whose values sit in a store inherited from Model<T>, keyed by a
 * PropertyNameHash constant. A model and its table refer to each other: CompetitorModel derives
 * from Model<CompetitorTable>, and CompetitorTable passes typeof(CompetitorModel) to its base. So
 * a column name appears in AddMapping, [Column] and [JsonProperty] alike. CompetitorModel also
 * resolves its foreign keys and falls back to its competitor type's title when its own title is
 * empty.
 */
using System;
using System.Linq;
using ALVITIA.AppFramework;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.Extensions;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    /// <summary>
    /// Maps app_notification to AppNotificationModel: eighteen columns, of which only
    /// app_notification_user_id gets the true third argument.
    /// </summary>
    public sealed class AppNotificationTable : Table
    {
        public AppNotificationTable() : base("app_notification", typeof(AppNotificationModel))
        {
            base.AddMapping("app_notification_category", typeof(string));
            base.AddMapping("app_notification_color", typeof(string));
            base.AddMapping("app_notification_group", typeof(string));
            base.AddMapping("app_notification_icon_color", typeof(string));
            // The is_ flags here and secrecy below are mapped as uint, not bool, so their values
            // are typed as unsigned integers.
            base.AddMapping("app_notification_is_cancelled", typeof(uint));
            base.AddMapping("app_notification_is_group_summary", typeof(uint));
            base.AddMapping("app_notification_is_high_priority", typeof(uint));
            base.AddMapping("app_notification_is_ongoing", typeof(uint));
            base.AddMapping("app_notification_machine_names_displayed", typeof(string));
            base.AddMapping("app_notification_machine_names_seen", typeof(string));
            base.AddMapping("app_notification_message", typeof(string));
            base.AddMapping("app_notification_secrecy", typeof(uint));
            // The four time columns use the framework's UnixTimestamp type rather than DateTime.
            base.AddMapping("app_notification_time_displayed", typeof(UnixTimestamp));
            base.AddMapping("app_notification_time_seen", typeof(UnixTimestamp));
            base.AddMapping("app_notification_time_start", typeof(UnixTimestamp));
            base.AddMapping("app_notification_time_stop", typeof(UnixTimestamp));
            base.AddMapping("app_notification_title", typeof(string));
            // The user reference is typed RowIdentifier, the same type the models use for row ids
            // and foreign keys.
            base.AddMapping("app_notification_user_id", typeof(RowIdentifier), true);
        }
    }

    /// <summary>
    /// Maps app_permission_control: app name, build, page and control name and type, four uint
    /// flags, then read, required and write groups. Each group has eight numbered columns and five
    /// rule code columns.
    /// </summary>
    public sealed class AppPermissionControlTable : Table
    {
        public AppPermissionControlTable() : base("app_permission_control", typeof(AppPermissionControlModel))
        {
            base.AddMapping("app_permission_control_app_name", typeof(string));
            // The build column is int here and in app_permission_page, while app_test_result maps
            // its build column as uint.
            base.AddMapping("app_permission_control_app_version_build", typeof(int));
            base.AddMapping("app_permission_control_control_name", typeof(string));
            base.AddMapping("app_permission_control_control_type", typeof(string));
            // In this table the true third argument goes on a flag column rather than on an id
            // column.
            base.AddMapping("app_permission_control_has_default_values", typeof(uint), true);
            base.AddMapping("app_permission_control_has_required", typeof(uint));
            base.AddMapping("app_permission_control_has_write", typeof(uint));
            base.AddMapping("app_permission_control_is_active", typeof(uint));
            base.AddMapping("app_permission_control_page_name", typeof(string));
            // The numbered columns run from _0 to _7, giving eight string slots per group. The
            // rule code columns are named without a number and then with 2 to 5, giving five per
            // group.
            base.AddMapping("app_permission_control_read_0", typeof(string));
            base.AddMapping("app_permission_control_read_1", typeof(string));
            base.AddMapping("app_permission_control_read_2", typeof(string));
            base.AddMapping("app_permission_control_read_3", typeof(string));
            base.AddMapping("app_permission_control_read_4", typeof(string));
            base.AddMapping("app_permission_control_read_5", typeof(string));
            base.AddMapping("app_permission_control_read_6", typeof(string));
            base.AddMapping("app_permission_control_read_7", typeof(string));
            base.AddMapping("app_permission_control_read_app_rule_code", typeof(string));
            base.AddMapping("app_permission_control_read_app_rule_code2", typeof(string));
            base.AddMapping("app_permission_control_read_app_rule_code3", typeof(string));
            base.AddMapping("app_permission_control_read_app_rule_code4", typeof(string));
            base.AddMapping("app_permission_control_read_app_rule_code5", typeof(string));
            base.AddMapping("app_permission_control_required_0", typeof(string));
            base.AddMapping("app_permission_control_required_1", typeof(string));
            base.AddMapping("app_permission_control_required_2", typeof(string));
            base.AddMapping("app_permission_control_required_3", typeof(string));
            base.AddMapping("app_permission_control_required_4", typeof(string));
            base.AddMapping("app_permission_control_required_5", typeof(string));
            base.AddMapping("app_permission_control_required_6", typeof(string));
            base.AddMapping("app_permission_control_required_7", typeof(string));
            base.AddMapping("app_permission_control_required_app_rule_code", typeof(string));
            base.AddMapping("app_permission_control_required_app_rule_code2", typeof(string));
            base.AddMapping("app_permission_control_required_app_rule_code3", typeof(string));
            base.AddMapping("app_permission_control_required_app_rule_code4", typeof(string));
            base.AddMapping("app_permission_control_required_app_rule_code5", typeof(string));
            base.AddMapping("app_permission_control_write_0", typeof(string));
            base.AddMapping("app_permission_control_write_1", typeof(string));
            base.AddMapping("app_permission_control_write_2", typeof(string));
            base.AddMapping("app_permission_control_write_3", typeof(string));
            base.AddMapping("app_permission_control_write_4", typeof(string));
            base.AddMapping("app_permission_control_write_5", typeof(string));
            base.AddMapping("app_permission_control_write_6", typeof(string));
            base.AddMapping("app_permission_control_write_7", typeof(string));
            base.AddMapping("app_permission_control_write_app_rule_code", typeof(string));
            base.AddMapping("app_permission_control_write_app_rule_code2", typeof(string));
            base.AddMapping("app_permission_control_write_app_rule_code3", typeof(string));
            base.AddMapping("app_permission_control_write_app_rule_code4", typeof(string));
            base.AddMapping("app_permission_control_write_app_rule_code5", typeof(string));
        }
    }

    /// <summary>
    /// Maps app_permission_page with the same naming as the control table, but it has only the read
    /// group, no required or write columns and no true argument.
    /// </summary>
    public sealed class AppPermissionPageTable : Table
    {
        public AppPermissionPageTable() : base("app_permission_page", typeof(AppPermissionPageModel))
        {
            base.AddMapping("app_permission_page_app_name", typeof(string));
            base.AddMapping("app_permission_page_app_version_build", typeof(int));
            base.AddMapping("app_permission_page_is_active", typeof(uint));
            base.AddMapping("app_permission_page_page_name", typeof(string));
            base.AddMapping("app_permission_page_read_0", typeof(string));
            base.AddMapping("app_permission_page_read_1", typeof(string));
            base.AddMapping("app_permission_page_read_2", typeof(string));
            base.AddMapping("app_permission_page_read_3", typeof(string));
            base.AddMapping("app_permission_page_read_4", typeof(string));
            base.AddMapping("app_permission_page_read_5", typeof(string));
            base.AddMapping("app_permission_page_read_6", typeof(string));
            base.AddMapping("app_permission_page_read_7", typeof(string));
            base.AddMapping("app_permission_page_read_app_rule_code", typeof(string));
            base.AddMapping("app_permission_page_read_app_rule_code2", typeof(string));
            base.AddMapping("app_permission_page_read_app_rule_code3", typeof(string));
            base.AddMapping("app_permission_page_read_app_rule_code4", typeof(string));
            base.AddMapping("app_permission_page_read_app_rule_code5", typeof(string));
        }
    }

    /// <summary>
    /// Row model for app_table, with one mapped property, app_table_name.
    /// </summary>
    [Table("app_table")]
    public class AppTableModel : Model<AppTableTable>
    {
        /// <summary>
        /// Passes the caller's ModelParameters straight to Model&lt;T&gt;. This is the only public
        /// way to build the model in code.
        /// </summary>
        public AppTableModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Private constructor that builds a model in Empty mode. Being private, it cannot be
        /// called from outside this class.
        /// </summary>
        private AppTableModel() : base(new ModelParameters { Mode = ModelCreationMode.Empty })
        {
        }

        /// <summary>
        /// Json.NET picks this constructor because of [JsonConstructor]. It fills server_id and id
        /// from the JSON keys of the same names and marks the model Exists. Json.NET then assigns
        /// any other JSON properties through their setters after construction.
        /// </summary>
        [JsonConstructor]
        private AppTableModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id) : base(new ModelParameters
        {
            Mode = ModelCreationMode.Exists,
            server_id = server_id,
            id = id
        })
        {
        }


        /// <summary>
        /// [Column] ties the property to the mapped column and [JsonProperty] fixes its JSON key.
        /// The property also carries [Indexed], while AppTableTable maps the same column with true
        /// as the third argument.
        /// </summary>
        [Column("app_table_name")]
        [JsonProperty("app_table_name")]
        [Indexed]
        public string app_table_name
        {
            // The getter and setter use the same hash constant, so a value that is set is read
            // back. A null stored value is returned as string.Empty, so this getter never returns
            // null.
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-2237656265278612281))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-2237656265278612281)), value);
        }
    }

    /// <summary>
    /// Maps app_table's single column to AppTableModel.
    /// </summary>
    public sealed class AppTableTable : Table
    {
        public AppTableTable() : base("app_table", typeof(AppTableModel))
        {
            base.AddMapping("app_table_name", typeof(string), true);
        }
    }

    /// <summary>
    /// Maps app_test_result: build, runtime, device, user and outcome columns for a test. Nearly
    /// all are strings. The exceptions are the two uint flags is_done and is_success, the uint
    /// build column, and two UnixTimestamp times.
    /// </summary>
    public sealed class AppTestResultTable : Table
    {
        public AppTestResultTable() : base("app_test_result", typeof(AppTestResultModel))
        {
            base.AddMapping("app_test_result_abi_full", typeof(string));
            base.AddMapping("app_test_result_abi_short", typeof(string));
            base.AddMapping("app_test_result_android_ndk_version", typeof(string));
            base.AddMapping("app_test_result_android_sdk_build_tools_version", typeof(string));
            base.AddMapping("app_test_result_android_sdk_platform_tools_version", typeof(string));
            base.AddMapping("app_test_result_android_sdk_tools_version", typeof(string));
            base.AddMapping("app_test_result_android_supported_abis", typeof(string));
            base.AddMapping("app_test_result_aot_assemblies", typeof(string));
            base.AddMapping("app_test_result_app_name", typeof(string));
            base.AddMapping("app_test_result_app_version_build", typeof(uint));
            // The build timestamp is kept as a string, unlike time_start and time_stop, which are
            // UnixTimestamp.
            base.AddMapping("app_test_result_build_timestamp", typeof(string));
            base.AddMapping("app_test_result_compiler_host_name", typeof(string));
            base.AddMapping("app_test_result_compiler_operating_system", typeof(string));
            base.AddMapping("app_test_result_enable_llvm", typeof(string));
            base.AddMapping("app_test_result_executable_name", typeof(string));
            base.AddMapping("app_test_result_git_branch", typeof(string));
            base.AddMapping("app_test_result_is_done", typeof(uint));
            base.AddMapping("app_test_result_is_success", typeof(uint));
            base.AddMapping("app_test_result_language", typeof(string));
            base.AddMapping("app_test_result_machine_name", typeof(string));
            base.AddMapping("app_test_result_manufacturer", typeof(string));
            base.AddMapping("app_test_result_model_code", typeof(string));
            base.AddMapping("app_test_result_project_name", typeof(string));
            // This is_aot column is a string, unlike the uint is_done and is_success flags in the
            // same table.
            base.AddMapping("app_test_result_runtimeframework_is_aot", typeof(string));
            base.AddMapping("app_test_result_runtimeframework_name", typeof(string));
            base.AddMapping("app_test_result_runtimeframework_type", typeof(string));
            base.AddMapping("app_test_result_runtimeframework_version", typeof(string));
            base.AddMapping("app_test_result_status", typeof(string));
            base.AddMapping("app_test_result_target_framework_version", typeof(string));
            base.AddMapping("app_test_result_test_description", typeof(string));
            base.AddMapping("app_test_result_test_log", typeof(string));
            base.AddMapping("app_test_result_test_name", typeof(string));
            base.AddMapping("app_test_result_time_start", typeof(UnixTimestamp));
            base.AddMapping("app_test_result_time_stop", typeof(UnixTimestamp));
            base.AddMapping("app_test_result_user_company", typeof(string));
            base.AddMapping("app_test_result_user_guid", typeof(string));
            base.AddMapping("app_test_result_user_role", typeof(string));
            base.AddMapping("app_test_result_userinterface_type", typeof(string));
            base.AddMapping("app_test_result_xamarin_android_version", typeof(string));
        }
    }

    /// <summary>
    /// Maps app_user_activity: source, type, times and device fields. It adds five numbered slots
    /// each for data, guid, id and text parameters, and the user guid column carries the true
    /// argument.
    /// </summary>
    public sealed class AppUserActivityTable : Table
    {
        public AppUserActivityTable() : base("app_user_activity", typeof(AppUserActivityModel))
        {
            base.AddMapping("app_user_activity_app_device_name", typeof(string));
            base.AddMapping("app_user_activity_app_name", typeof(string));
            base.AddMapping("app_user_activity_app_version_name", typeof(string));
            base.AddMapping("app_user_activity_comment", typeof(string));
            base.AddMapping("app_user_activity_machine_name", typeof(string));
            base.AddMapping("app_user_activity_param_data_1", typeof(string));
            base.AddMapping("app_user_activity_param_data_2", typeof(string));
            base.AddMapping("app_user_activity_param_data_3", typeof(string));
            base.AddMapping("app_user_activity_param_data_4", typeof(string));
            base.AddMapping("app_user_activity_param_data_5", typeof(string));
            base.AddMapping("app_user_activity_param_guid_1", typeof(string));
            base.AddMapping("app_user_activity_param_guid_2", typeof(string));
            base.AddMapping("app_user_activity_param_guid_3", typeof(string));
            base.AddMapping("app_user_activity_param_guid_4", typeof(string));
            base.AddMapping("app_user_activity_param_guid_5", typeof(string));
            // The five param_id columns are the only nullable mappings in this file (long?), so an
            // unset id can be stored as null instead of a number.
            base.AddMapping("app_user_activity_param_id_1", typeof(long?));
            base.AddMapping("app_user_activity_param_id_2", typeof(long?));
            base.AddMapping("app_user_activity_param_id_3", typeof(long?));
            base.AddMapping("app_user_activity_param_id_4", typeof(long?));
            base.AddMapping("app_user_activity_param_id_5", typeof(long?));
            base.AddMapping("app_user_activity_param_text_1", typeof(string));
            base.AddMapping("app_user_activity_param_text_2", typeof(string));
            base.AddMapping("app_user_activity_param_text_3", typeof(string));
            base.AddMapping("app_user_activity_param_text_4", typeof(string));
            base.AddMapping("app_user_activity_param_text_5", typeof(string));
            base.AddMapping("app_user_activity_source", typeof(string));
            base.AddMapping("app_user_activity_time_start", typeof(UnixTimestamp));
            base.AddMapping("app_user_activity_time_stop", typeof(UnixTimestamp));
            base.AddMapping("app_user_activity_type", typeof(string));
            base.AddMapping("app_user_activity_user_guid", typeof(string), true);
        }
    }

    /// <summary>
    /// Maps cms entries: heading, content and app button fields, with is_button and is_news as uint
    /// flags and the division reference as a RowIdentifier.
    /// </summary>
    public sealed class CmsTable : Table
    {
        public CmsTable() : base("cms", typeof(CmsModel))
        {
            base.AddMapping("cms_app_button_icon", typeof(string));
            base.AddMapping("cms_app_button_text", typeof(string));
            base.AddMapping("cms_app_is_button", typeof(uint));
            base.AddMapping("cms_app_is_news", typeof(uint));
            base.AddMapping("cms_content", typeof(string));
            base.AddMapping("cms_date", typeof(UnixTimestamp));
            base.AddMapping("cms_division_id", typeof(RowIdentifier));
            base.AddMapping("cms_heading", typeof(string));
            base.AddMapping("cms_info", typeof(string));
            // cms_prio is mapped as a string, not a number.
            base.AddMapping("cms_prio", typeof(string));
            base.AddMapping("cms_sub_heading", typeof(string));
            base.AddMapping("cms_type", typeof(string));
        }
    }

    /// <summary>
    /// Maps cms_file. cms_file_cms_id is a RowIdentifier pointing at a cms row, and the file and
    /// thumbnail references are strings.
    /// </summary>
    public sealed class CmsFileTable : Table
    {
        public CmsFileTable() : base("cms_file", typeof(CmsFileModel))
        {
            base.AddMapping("cms_file_cms_id", typeof(RowIdentifier));
            base.AddMapping("cms_file_file_guid", typeof(string));
            base.AddMapping("cms_file_text", typeof(string));
            base.AddMapping("cms_file_thumb_file_guid", typeof(string));
            base.AddMapping("cms_file_title", typeof(string));
            base.AddMapping("cms_file_user_id", typeof(RowIdentifier));
        }
    }

    /// <summary>
    /// Maps comment, which names its target through entity table, column and id columns. Both
    /// entity_id and user_id are passed true.
    /// </summary>
    public sealed class CommentTable : Table
    {
        public CommentTable() : base("comment", typeof(CommentModel))
        {
            base.AddMapping("comment_entity_column", typeof(string));
            base.AddMapping("comment_entity_id", typeof(RowIdentifier), true);
            base.AddMapping("comment_entity_table", typeof(string));
            base.AddMapping("comment_text", typeof(string));
            base.AddMapping("comment_time_created", typeof(UnixTimestamp));
            base.AddMapping("comment_time_modified", typeof(UnixTimestamp));
            base.AddMapping("comment_user_guid", typeof(string));
            base.AddMapping("comment_user_id", typeof(RowIdentifier), true);
        }
    }

    /// <summary>
    /// Row model for competitor. It exposes the nine mapped columns, resolves four RowIdentifier
    /// foreign keys to related models, and implements IShopReference through competitor_shop_id.
    /// </summary>
    [Table("competitor")]
    public sealed class CompetitorModel : Model<CompetitorTable>, IShopReference
    {
        /// <summary>
        /// Passes the caller's ModelParameters straight to Model&lt;T&gt;.
        /// </summary>
        public CompetitorModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Private constructor that builds a model in Empty mode.
        /// </summary>
        private CompetitorModel() : base(new ModelParameters { Mode = ModelCreationMode.Empty })
        {
        }

        /// <summary>
        /// Json.NET constructs existing rows through this constructor from server_id and id. The
        /// remaining JSON properties are then set through the property setters.
        /// </summary>
        [JsonConstructor]
        private CompetitorModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id) : base(new ModelParameters
        {
            Mode = ModelCreationMode.Exists,
            server_id = server_id,
            id = id
        })
        {
        }

        /// <summary>
        /// Asks the base class for related ListTypeCompetitorModel rows by
        /// competitor_type_competitor_id. Returns null when the lookup itself returns null or finds
        /// nothing; otherwise returns the first match. The display names and title fallbacks below
        /// depend on this method.
        /// </summary>
        public ListTypeCompetitorModel GetListTypeCompetitor()
        {
            var related = base.GetRelated<ListTypeCompetitorModel>(competitor_type_competitor_id);
            return related == null ? null : related.FirstOrDefault();
        }

        /// <summary>
        /// Same lookup pattern for the division, keyed by competitor_division_id. Returns null when
        /// nothing is found.
        /// </summary>
        public ListDivisionModel GetListDivision()
        {
            var related = base.GetRelated<ListDivisionModel>(competitor_division_id);
            return related == null ? null : related.FirstOrDefault();
        }

        /// <summary>
        /// Same lookup pattern for the shop department. GetDepartmentSuffix relies on this
        /// returning null when competitor_shop_department_id has no match.
        /// </summary>
        public ShopDepartmentModel GetShopDepartment()
        {
            var related = base.GetRelated<ShopDepartmentModel>(competitor_shop_department_id);
            return related == null ? null : related.FirstOrDefault();
        }

        /// <summary>
        /// Same lookup pattern for the shop row behind competitor_shop_id.
        /// </summary>
        public ShopModel GetShop()
        {
            var related = base.GetRelated<ShopModel>(competitor_shop_id);
            return related == null ? null : related.FirstOrDefault();
        }
        

        [Column("competitor_comment")]
        [JsonProperty("competitor_comment")]
        public string competitor_comment
        {
            // A null stored comment is returned as string.Empty.
            get => GetPropertyValue<string>((PropertyNameHash)3363924704287054385) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)3363924704287054385, value);
        }
        
        [Column("competitor_division_id")]
        [JsonProperty("competitor_division_id")]
        public RowIdentifier competitor_division_id
        {
            // Foreign key read by GetListDivision and GetDivision.
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)9199701990480170174);
            set => SetPropertyValue((PropertyNameHash)9199701990480170174, value);
        }
        
        [Column("competitor_shop_department_id")]
        [JsonProperty("competitor_shop_department_id")]
        public RowIdentifier competitor_shop_department_id
        {
            // Foreign key read by GetShopDepartment, and so by every display name that adds the
            // department suffix.
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3612589665036595967)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-3612589665036595967)), value);
        }
        
        [Column("competitor_shop_id")]
        [JsonProperty("competitor_shop_id")]
        public RowIdentifier competitor_shop_id
        {
            // Foreign key read by GetShop. It is also exposed as IShopReference.shop_id.
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)7708548249268145667);
            set => SetPropertyValue((PropertyNameHash)7708548249268145667, value);
        }
        
        /// <summary>
        /// The uint size is written to and read from JSON through UnsignedIntConverter instead of
        /// Json.NET's default handling.
        /// </summary>
        [Column("competitor_size_sqm")]
        [JsonProperty("competitor_size_sqm")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint competitor_size_sqm
        {
            get => GetPropertyValue<uint>((PropertyNameHash)8112010652026130736);
            set => SetPropertyValue((PropertyNameHash)8112010652026130736, value);
        }
        
        /// <summary>
        /// Both time properties use UnixTimestampWrittenOutConverter for JSON.
        /// </summary>
        [Column("competitor_time_delivery")]
        [JsonProperty("competitor_time_delivery")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp competitor_time_delivery
        {
            get => GetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-3533389676997635015)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-3533389676997635015)), value);
        }
        
        [Column("competitor_time_pickup")]
        [JsonProperty("competitor_time_pickup")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        public UnixTimestamp competitor_time_pickup
        {
            get => GetPropertyValue<UnixTimestamp>((PropertyNameHash)3627624985262418482);
            set => SetPropertyValue((PropertyNameHash)3627624985262418482, value);
        }
        
        [Column("competitor_title")]
        [JsonProperty("competitor_title")]
        public string competitor_title
        {
            // The getter maps a null title to string.Empty. That is why the fallbacks below first
            // call NullIfEmpty before trying other sources.
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-4494392586272051715))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-4494392586272051715)), value);
        }
        
        [Column("competitor_type_competitor_id")]
        [JsonProperty("competitor_type_competitor_id")]
        public RowIdentifier competitor_type_competitor_id
        {
            // Key to the competitor type whose type_competitor_title stands in for an empty
            // competitor_title.
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3592598310746486150)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-3592598310746486150)), value);
        }

        /// <summary>
        /// Explicit interface implementation: callers holding an IShopReference read shop_id, which
        /// here is competitor_shop_id. The member does not appear on CompetitorModel's own public
        /// surface.
        /// </summary>
        RowIdentifier IShopReference.shop_id => competitor_shop_id;

        #region Custom code

        /// <summary>
        /// Returns the division to which this competitor belongs.
        /// </summary>
        public Division GetDivision()
        {
            // Resolves the division through ListDivisionService, obtained from Wrapper, using the
            // division id and this model's server_id. GetListDivision, by contrast, goes through
            // GetRelated and returns a ListDivisionModel.
            var service = Wrapper.Get<ALVITIA.Framework.ListDivisionService>();
            return service.Get(competitor_division_id, server_id);
        }

        protected override string _getDisplayNameLong()
        {
            // + binds tighter than ??, so the last fallback is the translated "#competitor " text
            // joined to the id; the whole chain is then followed by the department suffix.
            // Example: empty title, a type titled "Discount", department "Abteilung Food" gives
            // "Discount (Food)". With no type and id 42, it gives the translated text, then "42",
            // then the suffix.
            return (competitor_title.NullIfEmpty() ?? GetListTypeCompetitor()?.type_competitor_title ?? "#competitor ".Translate() + this.id.ToString()) + GetDepartmentSuffix();
        }

        protected override string _getDisplayNameShort()
        {
            // Same fallback chain as the long name: own title, then type title, then translated
            // text plus id. The department suffix is left off.
            return competitor_title.NullIfEmpty() ?? GetListTypeCompetitor()?.type_competitor_title ?? "#competitor ".Translate() + this.id.ToString();
        }

        public string GetPageTitle()
        {
            // Goes through _competitor_title, so reading the page title can write the type title
            // into competitor_title. If that still yields an empty string, the translated
            // "#competitor" is used without an id, then the department suffix is appended.
            return (_competitor_title.NullIfEmpty() ?? "#competitor".Translate()) + GetDepartmentSuffix();
        }

        public string GetDepartmentSuffix()
        {
            // Returns an empty string when the competitor has no matching department, so callers
            // can append the result unconditionally.
            var department = this.GetShopDepartment();
            if (department != null)
            {
                // String.Replace removes every case-sensitive occurrence of "Abteilung " before
                // the title is wrapped in parentheses with a leading space. For example,
                // "Abteilung Garten" becomes " (Garten)".
                return $" ({department.shop_department_title.Replace("Abteilung ", "")})";
            }

            return string.Empty;
        }

        /// <summary>
        /// [JsonIgnore] keeps this computed title out of JSON, so only competitor_title is
        /// serialized.
        /// </summary>
        [JsonIgnore]
        public string _competitor_title
        {
            get
            {
                // Reading this property has a side effect: when the stored title is empty, it
                // copies the type's title into competitor_title through the setter.
                if (string.IsNullOrEmpty(competitor_title))
                {
                    // If no type is found, the title is set to string.Empty, and the next read
                    // tries the type lookup again.
                    competitor_title = GetListTypeCompetitor()?.type_competitor_title ?? string.Empty;
                }

                return competitor_title ?? string.Empty;
            }
        }

        /// <summary>
        /// Before the save logic in the base class runs, fills an empty competitor_title from the
        /// competitor type. Saved rows therefore carry the type title when no title of their own
        /// was given.
        /// </summary>
        public override void OnSaving()
        {
            if (string.IsNullOrEmpty(competitor_title))
            {
                competitor_title = GetListTypeCompetitor()?.type_competitor_title ?? string.Empty;
            }
            
            // The title is assigned before this call, so the base OnSaving sees the filled-in
            // value.
            base.OnSaving();
        }

        #endregion
    }
    
    /// <summary>
    /// Maps competitor to CompetitorModel. Its nine columns match the model's nine [Column]
    /// properties in name and type, and none gets the true argument.
    /// </summary>
    public sealed class CompetitorTable : Table
    {
        public CompetitorTable() : base("competitor", typeof(CompetitorModel))
        {
            base.AddMapping("competitor_comment", typeof(string));
            base.AddMapping("competitor_division_id", typeof(RowIdentifier));
            base.AddMapping("competitor_shop_department_id", typeof(RowIdentifier));
            base.AddMapping("competitor_shop_id", typeof(RowIdentifier));
            base.AddMapping("competitor_size_sqm", typeof(uint));
            base.AddMapping("competitor_time_delivery", typeof(UnixTimestamp));
            base.AddMapping("competitor_time_pickup", typeof(UnixTimestamp));
            base.AddMapping("competitor_title", typeof(string));
            base.AddMapping("competitor_type_competitor_id", typeof(RowIdentifier));
        }
    }
}
