/*
 * Maps one postool_layout_rule row to a model object. PostoolLayoutRuleModel exposes each column
 * as a property stored through the base class under a fixed key, and PostoolLayoutRuleTable
 * registers the same column names and types. The model holds a guideline id, an integer count, a
 * group string and ten name strings, with no parsing or caching of its own.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;

namespace ALVITIA.Models
{
    /// <summary>
    /// Must name the same table as the PostoolLayoutRuleTable base constructor.
    /// </summary>
    [Table("postool_layout_rule")]
    public sealed class PostoolLayoutRuleModel
        : Model<PostoolLayoutRuleTable>
    {
        /// <summary>
        /// Takes the creation parameters, mode included, from the caller.
        /// </summary>
        public PostoolLayoutRuleModel(ModelParameters parameters)
            : base(parameters)
        { /**/ }

        /// <summary>
        /// Private parameterless form that always creates an Offline model with no server or row
        /// id.
        /// </summary>
        PostoolLayoutRuleModel()
            : base(new ModelParameters { Mode = ModelCreationMode.Offline })
        { /**/ }

        /// <summary>
        /// Used by Newtonsoft.Json on deserialization: server_id and id come from the JSON, and the
        /// model is created in Online mode for that row.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        PostoolLayoutRuleModel(
            [Newtonsoft.Json.JsonProperty("server_id")] ServerIdentifier server_id,
            [Newtonsoft.Json.JsonProperty("id")] RowIdentifier id)
            : base(new ModelParameters { Mode = ModelCreationMode.Online, server_id = server_id, id = id })
        { /**/ }

        /// <summary>
        /// This RowIdentifier column is read without a fallback, and its getter and setter must
        /// share the one key constant.
        /// </summary>
        [Column("postool_guideline_id")]
        [Newtonsoft.Json.JsonProperty("postool_guideline_id")]
        public RowIdentifier postool_guideline_id
        {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-6455631598929612830L)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-6455631598929612830L)), value);
        }

        /// <summary>
        /// This is the only int column, and its JSON value goes through IntConverter rather than
        /// the default conversion.
        /// </summary>
        [Column("postool_layout_count_postools")]
        [Newtonsoft.Json.JsonProperty("postool_layout_count_postools")]
        [Newtonsoft.Json.JsonConverter(typeof(ALVITIA.Standard.JsonConverters.IntConverter))]
        public int postool_layout_count_postools
        {
            // No ?? fallback is applied here, since an int cannot be null; an unset value comes
            // back as whatever GetPropertyValue<int> returns.
            get => GetPropertyValue<int>(unchecked((PropertyNameHash)(-6356368776425459334L)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-6356368776425459334L)), value);
        }

        /// <summary>
        /// String columns return string.Empty instead of null from their getters, and the setters
        /// store values unchanged.
        /// </summary>
        [Column("postool_layout_group")]
        [Newtonsoft.Json.JsonProperty("postool_layout_group")]
        public string postool_layout_group
        {
            get => GetPropertyValue<string>((PropertyNameHash)3202648376911003700L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)3202648376911003700L, value);
        }

        /// <summary>
        /// The ten name columns, 1 to 10, are in string order, so name_10 comes right after name_1
        /// both here and in the table mappings.
        /// </summary>
        [Column("postool_layout_name_1")]
        [Newtonsoft.Json.JsonProperty("postool_layout_name_1")]
        public string postool_layout_name_1
        {
            get => GetPropertyValue<string>((PropertyNameHash)447762075386631181L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)447762075386631181L, value);
        }

        /// <summary>
        /// Each name column has its own key constant. When a block is copied to add a column, it
        /// needs a new key, or the two properties would read and write the same stored value.
        /// </summary>
        [Column("postool_layout_name_10")]
        [Newtonsoft.Json.JsonProperty("postool_layout_name_10")]
        public string postool_layout_name_10
        {
            get => GetPropertyValue<string>((PropertyNameHash)6216434958425558941L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)6216434958425558941L, value);
        }

        [Column("postool_layout_name_2")]
        [Newtonsoft.Json.JsonProperty("postool_layout_name_2")]
        public string postool_layout_name_2
        {
            // Negative key constants are written with unchecked casts, and the same cast
            // expression appears in both getter and setter.
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-2991596229240316156L))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-2991596229240316156L)), value);
        }

        [Column("postool_layout_name_3")]
        [Newtonsoft.Json.JsonProperty("postool_layout_name_3")]
        public string postool_layout_name_3
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-8601746170459893408L))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-8601746170459893408L)), value);
        }

        [Column("postool_layout_name_4")]
        [Newtonsoft.Json.JsonProperty("postool_layout_name_4")]
        public string postool_layout_name_4
        {
            get => GetPropertyValue<string>((PropertyNameHash)3794383407009416213L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)3794383407009416213L, value);
        }

        [Column("postool_layout_name_5")]
        [Newtonsoft.Json.JsonProperty("postool_layout_name_5")]
        public string postool_layout_name_5
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-4325243748854314951L))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-4325243748854314951L)), value);
        }
        
        [Column("postool_layout_name_6")]
        [Newtonsoft.Json.JsonProperty("postool_layout_name_6")]
        public string postool_layout_name_6
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-8265348558641832467L))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-8265348558641832467L)), value);
        }

        [Column("postool_layout_name_7")]
        [Newtonsoft.Json.JsonProperty("postool_layout_name_7")]
        public string postool_layout_name_7
        {
            get => GetPropertyValue<string>((PropertyNameHash)756959425534272939L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)756959425534272939L, value);
        }

        [Column("postool_layout_name_8")]
        [Newtonsoft.Json.JsonProperty("postool_layout_name_8")]
        public string postool_layout_name_8
        {
            get => GetPropertyValue<string>((PropertyNameHash)1163623235507708310L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)1163623235507708310L, value);
        }

        [Column("postool_layout_name_9")]
        [Newtonsoft.Json.JsonProperty("postool_layout_name_9")]
        public string postool_layout_name_9
        {
            // Last of the name columns. Adding a column needs a property here and a matching
            // AddMapping entry in PostoolLayoutRuleTable.
            get => GetPropertyValue<string>((PropertyNameHash)6765447177328079966L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)6765447177328079966L, value);
        }
    }

    /// <summary>
    /// Registers the postool_layout_rule table with PostoolLayoutRuleModel as its row type.
    /// </summary>
    public sealed class PostoolLayoutRuleTable
        : Table
    {
        public PostoolLayoutRuleTable()
            : base("postool_layout_rule", typeof(PostoolLayoutRuleModel))
        {
            // These mappings mirror the model's Column attributes one for one, in name, type and
            // order, and none of them is marked indexed.
            AddMapping("postool_guideline_id", typeof(RowIdentifier));
            // Mapped as int to match the model property's type, so the two must change together.
            AddMapping("postool_layout_count_postools", typeof(int));
            AddMapping("postool_layout_group", typeof(string));
            AddMapping("postool_layout_name_1", typeof(string));
            AddMapping("postool_layout_name_10", typeof(string));
            AddMapping("postool_layout_name_2", typeof(string));
            AddMapping("postool_layout_name_3", typeof(string));
            AddMapping("postool_layout_name_4", typeof(string));
            AddMapping("postool_layout_name_5", typeof(string));
            AddMapping("postool_layout_name_6", typeof(string));
            AddMapping("postool_layout_name_7", typeof(string));
            AddMapping("postool_layout_name_8", typeof(string));
            AddMapping("postool_layout_name_9", typeof(string));
        }
    }
}
