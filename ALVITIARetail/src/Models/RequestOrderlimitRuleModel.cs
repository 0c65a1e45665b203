/*
 * Maps one row of RequestOrderlimitRuleTable to an object whose columns are held by the Model base
 * class and exposed as string or uint properties. Each property uses one key for both its database
 * column and its JSON property. The derived values are not ready until Load runs. Load calls the
 * base Load, copies the columns into the rule, order and importance fields and into the source_*
 * and target_* VisibilityValue properties, then builds a list of (chapeau, value) pairs from the
 * non-empty columns. GetParameters, GetParameterAsString and ToString return only what the latest
 * Load stored, so Load must run again after column values change.
 */
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Standard.Attributes;
using JsonConverters = ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using System.Collections.Immutable;

namespace ALVITIA.Models
{
    /// <summary>
    /// The Table attribute ties the class to the table name constant. Load later walks
    /// Table.Columns, a member inherited from the base class, to find the columns to list as
    /// parameters.
    /// </summary>
    [Table(RequestOrderlimitRuleTable.Name)]
    public sealed class RequestOrderlimitRuleModel : Model<RequestOrderlimitRuleTable>, IVisibilityModelWithSourceUser
    {
        /// <summary>
        /// Holds pairs of a short column label and its text value, and only Load fills it. Until
        /// then it holds the default ImmutableArray, whose IsDefault is true and which throws on
        /// enumeration.
        /// </summary>
        private ImmutableArray<(string chapeau, string value)> _parameters;
        /// <summary>
        /// Holds the text form of the same pairs, joined with ", " in Load. It stays null before
        /// the first Load.
        /// </summary>
        private string _parametersAsString;

        /// <summary>
        /// Normal construction path: the caller chooses the creation mode and any other settings
        /// through the ModelParameters handed to the base class.
        /// </summary>
        public RequestOrderlimitRuleModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// This constructor is private and takes no arguments, so only code inside the class or
        /// reflection can reach it. It always asks the base class for the Default creation mode.
        /// </summary>
        private RequestOrderlimitRuleModel() : base(new ModelParameters { Mode = ModelCreationMode.Default })
        {
        }

        /// <summary>
        /// Because of JsonConstructor, Newtonsoft.Json uses this constructor during deserialization
        /// and matches the JSON properties server_id and id to the two arguments. It builds the
        /// base with the FromJson mode and those identifiers, and Newtonsoft.Json then applies the
        /// remaining JSON properties through the setters below.
        /// </summary>
        [JsonConstructor]
        private RequestOrderlimitRuleModel([JsonProperty(nameof(server_id))]ServerIdentifier server_id, [JsonProperty(nameof(id))]RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.FromJson, server_id = server_id, id = id })
        {
        }

        /// <summary>
        /// Every string column property follows this pattern. The getter reads the stored value by
        /// the table's Hash constant and turns null into string.Empty, so readers never see null,
        /// while the setter stores the value as given, null included. The Key constant names both
        /// the database column and the JSON property, so changing it changes both at once.
        /// </summary>
        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_amount_operatorKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_amount_operatorKey)]
        public string request_orderlimit_rule_entity_amount_operator { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_amount_operatorHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_amount_operatorHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_amount_paramKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_amount_paramKey)]
        public string request_orderlimit_rule_entity_amount_param { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_amount_paramHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_amount_paramHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_division_idKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_division_idKey)]
        public string request_orderlimit_rule_entity_division_id { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_division_idHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_division_idHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_familyKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_familyKey)]
        public string request_orderlimit_rule_entity_family { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_familyHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_familyHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_family_clusterKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_family_clusterKey)]
        public string request_orderlimit_rule_entity_family_cluster { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_family_clusterHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_family_clusterHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_family_subKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_family_subKey)]
        public string request_orderlimit_rule_entity_family_sub { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_family_subHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_family_subHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_generationKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_generationKey)]
        public string request_orderlimit_rule_entity_generation { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_generationHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_generationHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_groupKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_groupKey)]
        public string request_orderlimit_rule_entity_group { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_groupHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_groupHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_idKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_idKey)]
        public string request_orderlimit_rule_entity_id { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_idHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_idHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_titleKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_titleKey)]
        public string request_orderlimit_rule_entity_title { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_titleHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_titleHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_typeKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_typeKey)]
        public string request_orderlimit_rule_entity_type { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_typeHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_entity_typeHash, value); }

        /// <summary>
        /// The uint columns have no null coalescing and route JSON conversion through
        /// UnsignedIntConverter. Load widens this value into the long importance field, which holds
        /// any uint from 0 to 4294967295 without loss.
        /// </summary>
        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_importanceKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_importanceKey)]
        [JsonConverter(typeof(JsonConverters.UnsignedIntConverter))]
        public uint request_orderlimit_rule_importance { get => GetPropertyValue<uint>(RequestOrderlimitRuleTable.request_orderlimit_rule_importanceHash); set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_importanceHash, value); }

        /// <summary>
        /// Like importance, this uint column feeds a long field in Load, here order, and is also
        /// written as text into the fixed part of the parameter list.
        /// </summary>
        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_orderKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_orderKey)]
        [JsonConverter(typeof(JsonConverters.UnsignedIntConverter))]
        public uint request_orderlimit_rule_order { get => GetPropertyValue<uint>(RequestOrderlimitRuleTable.request_orderlimit_rule_orderHash); set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_orderHash, value); }

        /// <summary>
        /// This column and request_orderlimit_rule_type_postool_layout_id start with none of the
        /// prefixes filtered in Load, and neither is copied to a source or target property. Load
        /// therefore leaves both out of the parameter list and the visibility values.
        /// </summary>
        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_postool_layout_groupKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_postool_layout_groupKey)]
        public string request_orderlimit_rule_postool_layout_group { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_postool_layout_groupHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_postool_layout_groupHash, value); }

        /// <summary>
        /// Its name starts with request_orderlimit_rule_request, so a non-empty value enters the
        /// parameter list, although Load maps it to no target property.
        /// </summary>
        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_request_rule_codeKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_request_rule_codeKey)]
        public string request_orderlimit_rule_request_rule_code { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_request_rule_codeHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_request_rule_codeHash, value); }

        /// <summary>
        /// Load reads this twice: once into the rule field and once as the fixed "rule" entry of
        /// the parameter list. It matches none of the prefix filters, so the column loop does not
        /// list it a second time.
        /// </summary>
        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_ruleKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_ruleKey)]
        public string request_orderlimit_rule_rule { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_ruleHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_ruleHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_account_idKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_account_idKey)]
        public string request_orderlimit_rule_shop_account_id { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_account_idHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_account_idHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_addr_cityKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_addr_cityKey)]
        public string request_orderlimit_rule_shop_addr_city { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_addr_cityHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_addr_cityHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_addr_country_idKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_addr_country_idKey)]
        public string request_orderlimit_rule_shop_addr_country_id { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_addr_country_idHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_addr_country_idHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_addr_zipKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_addr_zipKey)]
        public string request_orderlimit_rule_shop_addr_zip { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_addr_zipHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_addr_zipHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_channelKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_channelKey)]
        public string request_orderlimit_rule_shop_channel { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_channelHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_channelHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_channel_clusterKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_channel_clusterKey)]
        public string request_orderlimit_rule_shop_channel_cluster { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_channel_clusterHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_channel_clusterHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_criteriaKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_criteriaKey)]
        public string request_orderlimit_rule_shop_criteria { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_criteriaHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_criteriaHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_detail_channelKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_detail_channelKey)]
        public string request_orderlimit_rule_shop_detail_channel { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_detail_channelHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_detail_channelHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_ext_id1Key)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_ext_id1Key)]
        public string request_orderlimit_rule_shop_ext_id1 { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_ext_id1Hash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_ext_id1Hash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_ext_id2Key)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_ext_id2Key)]
        public string request_orderlimit_rule_shop_ext_id2 { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_ext_id2Hash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_ext_id2Hash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_ext_id3Key)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_ext_id3Key)]
        public string request_orderlimit_rule_shop_ext_id3 { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_ext_id3Hash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_ext_id3Hash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_idKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_idKey)]
        public string request_orderlimit_rule_shop_id { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_idHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_idHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_nameKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_nameKey)]
        public string request_orderlimit_rule_shop_name { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_nameHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_nameHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_name_shortKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_name_shortKey)]
        public string request_orderlimit_rule_shop_name_short { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_name_shortHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_name_shortHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param1Key)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param1Key)]
        public string request_orderlimit_rule_shop_param1 { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param1Hash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param1Hash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param2Key)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param2Key)]
        public string request_orderlimit_rule_shop_param2 { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param2Hash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param2Hash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param3Key)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param3Key)]
        public string request_orderlimit_rule_shop_param3 { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param3Hash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param3Hash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param4Key)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param4Key)]
        public string request_orderlimit_rule_shop_param4 { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param4Hash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_shop_param4Hash, value); }

        /// <summary>
        /// The request_orderlimit_rule_table prefix matches this column, so a non-empty table name
        /// is listed in the parameters. No visibility property receives it.
        /// </summary>
        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_table_nameKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_table_nameKey)]
        public string request_orderlimit_rule_table_name { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_table_nameHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_table_nameHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_type_postool_layout_idKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_type_postool_layout_idKey)]
        public string request_orderlimit_rule_type_postool_layout_id { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_type_postool_layout_idHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_type_postool_layout_idHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_user_companyKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_user_companyKey)]
        public string request_orderlimit_rule_user_company { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_user_companyHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_user_companyHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_user_division_cluster_idKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_user_division_cluster_idKey)]
        public string request_orderlimit_rule_user_division_cluster_id { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_user_division_cluster_idHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_user_division_cluster_idHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_user_division_idKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_user_division_idKey)]
        public string request_orderlimit_rule_user_division_id { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_user_division_idHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_user_division_idHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_user_division_sub_idKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_user_division_sub_idKey)]
        public string request_orderlimit_rule_user_division_sub_id { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_user_division_sub_idHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_user_division_sub_idHash, value); }

        [Column(RequestOrderlimitRuleTable.request_orderlimit_rule_user_roleKey)]
        [JsonProperty(RequestOrderlimitRuleTable.request_orderlimit_rule_user_roleKey)]
        public string request_orderlimit_rule_user_role { get => GetPropertyValue<string>(RequestOrderlimitRuleTable.request_orderlimit_rule_user_roleHash) ?? string.Empty; set => SetPropertyValue(RequestOrderlimitRuleTable.request_orderlimit_rule_user_roleHash, value); }

        /// <summary>
        /// These are plain copies made by Load, not columns: they carry no Column attribute and
        /// keep their values until Load or a caller overwrites them.
        /// </summary>
        public string rule { get; set; }
        /// <summary>
        /// Holds the uint order column widened to long. Setting this field does not write the
        /// column, and a new column value reaches it only when Load runs again.
        /// </summary>
        public long order { get; set; }
        public long importance { get; set; }

        /// <summary>
        /// Load fills these source-side values from the user columns. source_user_name has no
        /// column and Load always sets it to an empty string.
        /// </summary>
        public VisibilityValue source_user_company { get; set; }
        public VisibilityValue source_user_role { get; set; }
        public VisibilityValue source_user_name { get; set; }
        public VisibilityValue source_division_id { get; set; }
        public VisibilityValue source_division_cluster_id { get; set; }
        public VisibilityValue source_division_sub_id { get; set; }

        /// <summary>
        /// Target-side values for the entity columns, one for each request_orderlimit_rule_entity_*
        /// property, filled by Load. The id-like ones pass through NullIfZero first and the rest
        /// are copied as they are.
        /// </summary>
        public VisibilityValue target_entity_amount_operator { get; set; }
        public VisibilityValue target_entity_amount_param { get; set; }
        public VisibilityValue target_entity_division_id { get; set; }
        public VisibilityValue target_entity_family { get; set; }
        public VisibilityValue target_entity_family_cluster { get; set; }
        public VisibilityValue target_entity_family_sub { get; set; }
        public VisibilityValue target_entity_generation { get; set; }
        public VisibilityValue target_entity_group { get; set; }
        public VisibilityValue target_entity_id { get; set; }
        public VisibilityValue target_entity_title { get; set; }
        public VisibilityValue target_entity_type { get; set; }

        /// <summary>
        /// Target-side values for the shop columns, one for each request_orderlimit_rule_shop_*
        /// property, filled by Load in the same way as the entity values.
        /// </summary>
        public VisibilityValue target_shop_account_id { get; set; }
        public VisibilityValue target_shop_addr_city { get; set; }
        public VisibilityValue target_shop_addr_country_id { get; set; }
        public VisibilityValue target_shop_addr_zip { get; set; }
        public VisibilityValue target_shop_channel { get; set; }
        public VisibilityValue target_shop_channel_cluster { get; set; }
        public VisibilityValue target_shop_criteria { get; set; }
        public VisibilityValue target_shop_detail_channel { get; set; }
        public VisibilityValue target_shop_ext_id1 { get; set; }
        public VisibilityValue target_shop_ext_id2 { get; set; }
        public VisibilityValue target_shop_ext_id3 { get; set; }
        public VisibilityValue target_shop_id { get; set; }
        public VisibilityValue target_shop_name { get; set; }
        public VisibilityValue target_shop_name_short { get; set; }
        public VisibilityValue target_shop_param1 { get; set; }
        public VisibilityValue target_shop_param2 { get; set; }
        public VisibilityValue target_shop_param3 { get; set; }
        public VisibilityValue target_shop_param4 { get; set; }

        /// <summary>
        /// Before Load has run, _parametersAsString is null and string concatenation treats it as
        /// empty. This then yields "[RequestOrderlimitRuleModel: ]".
        /// </summary>
        public override string ToString() => "[RequestOrderlimitRuleModel: " + GetParameterAsString() + "]";
        public string GetParameterAsString() => _parametersAsString;
        /// <summary>
        /// Returns the stored array itself, which Load computes once per call. Read it only after
        /// Load, because the default array fails on enumeration.
        /// </summary>
        public ImmutableArray<(string chapeau, string value)> GetParameters() => _parameters;

        /// <summary>
        /// Turns the stored column values into the derived fields and the parameter list. Every
        /// step reads the current column values, so a change made through a setter appears in these
        /// fields only after Load runs again.
        /// </summary>
        public override void Load()
        {
            // This call comes before any getter below is read, so whatever the base load prepares
            // is in place before the copies are taken.
            base.Load();

            // The getter already returns string.Empty in place of null, so the coalescing here
            // never changes the result.
            rule = request_orderlimit_rule_rule ?? string.Empty;
            // Both uint columns widen to long implicitly, so a stored 7 becomes 7L with no change
            // of sign or range.
            order = request_orderlimit_rule_order;
            importance = request_orderlimit_rule_importance;

            // Division ids go through NullIfZero. The getters never return null, so the ?. always
            // reaches that call, and its result is what gets stored as the VisibilityValue.
            source_division_cluster_id = request_orderlimit_rule_user_division_cluster_id?.NullIfZero();
            source_division_id = request_orderlimit_rule_user_division_id?.NullIfZero();
            source_division_sub_id = request_orderlimit_rule_user_division_sub_id?.NullIfZero();
            // Company and role are copied as plain strings through an implicit conversion from
            // string to VisibilityValue, with no NullIfZero step.
            source_user_company = request_orderlimit_rule_user_company;
            source_user_role = request_orderlimit_rule_user_role;
            // No user name column exists, so the source user name is always an empty string.
            source_user_name = "";

            // Text-like entity columns, such as the amount operator and parameter, are copied
            // unchanged, so an unset column arrives here as an empty string.
            target_entity_amount_operator = request_orderlimit_rule_entity_amount_operator;
            target_entity_amount_param = request_orderlimit_rule_entity_amount_param;
            // On the entity side only the division id and the entity id pass through NullIfZero.
            target_entity_division_id = request_orderlimit_rule_entity_division_id?.NullIfZero();
            target_entity_family = request_orderlimit_rule_entity_family;
            target_entity_family_cluster = request_orderlimit_rule_entity_family_cluster;
            target_entity_family_sub = request_orderlimit_rule_entity_family_sub;
            target_entity_generation = request_orderlimit_rule_entity_generation;
            target_entity_group = request_orderlimit_rule_entity_group;
            target_entity_id = request_orderlimit_rule_entity_id?.NullIfZero();
            target_entity_title = request_orderlimit_rule_entity_title;
            target_entity_type = request_orderlimit_rule_entity_type;

            // On the shop side, account id, country id, the three external ids and shop id pass
            // through NullIfZero. City, zip, the channels, criteria, the names and the four params
            // are copied unchanged.
            target_shop_account_id = request_orderlimit_rule_shop_account_id?.NullIfZero();
            target_shop_addr_city = request_orderlimit_rule_shop_addr_city;
            target_shop_addr_country_id = request_orderlimit_rule_shop_addr_country_id?.NullIfZero();
            target_shop_addr_zip = request_orderlimit_rule_shop_addr_zip;
            target_shop_channel = request_orderlimit_rule_shop_channel;
            target_shop_channel_cluster = request_orderlimit_rule_shop_channel_cluster;
            target_shop_criteria = request_orderlimit_rule_shop_criteria;
            target_shop_detail_channel = request_orderlimit_rule_shop_detail_channel;
            target_shop_ext_id1 = request_orderlimit_rule_shop_ext_id1?.NullIfZero();
            target_shop_ext_id2 = request_orderlimit_rule_shop_ext_id2?.NullIfZero();
            target_shop_ext_id3 = request_orderlimit_rule_shop_ext_id3?.NullIfZero();
            target_shop_id = request_orderlimit_rule_shop_id?.NullIfZero();
            target_shop_name = request_orderlimit_rule_shop_name;
            target_shop_name_short = request_orderlimit_rule_shop_name_short;
            target_shop_param1 = request_orderlimit_rule_shop_param1;
            target_shop_param2 = request_orderlimit_rule_shop_param2;
            target_shop_param3 = request_orderlimit_rule_shop_param3;
            target_shop_param4 = request_orderlimit_rule_shop_param4;

            // The list always opens with these four entries, in this order, whatever the columns
            // hold. Unlike the column entries below, they are added even when empty: an unset rule
            // column gives ("rule", "") and an order of 0 gives ("order", "0").
            var parameterList = new System.Collections.Generic.List<(string chapeau, string value)> {
                (nameof(id), id.ToString()),
                (nameof(rule), request_orderlimit_rule_rule),
                (nameof(order), request_orderlimit_rule_order.ToString()),
                (nameof(importance), request_orderlimit_rule_importance.ToString())
            };

            // Selects columns by the prefix of their property name. The matches come in whatever
            // order Table.Columns.Values yields them, and that order sets the order of the pairs
            // after the first four.
            var columns = Table.Columns.Values.Where(c => c.PropertyName.StartsWithAny(
                "request_orderlimit_rule_user",
                "request_orderlimit_rule_shop",
                "request_orderlimit_rule_entity",
                "request_orderlimit_rule_request",
                "request_orderlimit_rule_table"
            ));
            // Each matching column adds at most one pair, and the label is the property name
            // passed to ReplaceStart with the request_orderlimit_rule_ prefix and an empty
            // replacement.
            foreach (var column in columns)
            {
                // The value is read by property name rather than by Hash constant. Every selected
                // column is a string column, because both uint columns fall outside the prefixes.
                var value = GetPropertyValue<string>(column.PropertyName);
                // Null and empty values are skipped. For example, a row that sets only shop_id and
                // shop_name among the prefixed columns yields six pairs: the four fixed ones plus
                // those two.
                if (!string.IsNullOrEmpty(value))
                    parameterList.Add((column.PropertyName.ReplaceStart("request_orderlimit_rule_", ""), value));
            }

            // Stores an immutable copy, so later changes to parameterList do not reach
            // GetParameters.
            _parameters = System.Collections.Immutable.ImmutableArray.ToImmutableArray(parameterList);
            // The string form is built from the same list, so it always matches the array in
            // content and order.
            _parametersAsString = parameterList.Join(", ");
        }
    }
}
