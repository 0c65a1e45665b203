/*
 * Holds one row of the ticket_field table and presents it to generic form code as an IField.
 * Columns are kept in the base model's property store under fixed PropertyNameHash keys: strings
 * fall back to empty on null, and flags are stored as uint. The IField members translate that
 * storage. Flags become bools by comparing to 1, text columns pass straight through, and the three
 * rule-code columns are parsed into IExpression objects by TicketRuleContext on each read, tagged
 * with table, column and row id. TicketFieldTable declares the same columns and types for the base
 * Table.
 */
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
using ALVITIA.Standard.JsonConverters;

namespace ALVITIA.Models
{
    /// <summary>
    /// Keep this name equal to the one TicketFieldTable passes to its base constructor;
    /// Table.TableName is later written into each ExpressionSource built below.
    /// </summary>
    [TableAttribute("ticket_field")]
    public sealed class TicketFieldModel : Model<TicketFieldTable>, IField
    {
        //Creator constructor
        public TicketFieldModel(ModelParameters parameters) : base(parameters) { }

        //Empty constructor, e.g for DataModelFromType (and it is private in case we have a from json construct
        private TicketFieldModel() : base(new ModelParameters() { Mode = ModelCreationMode.DataModel }) { }

        //From JSON creation constructor
        [JsonConstructor]
        private TicketFieldModel([JsonProperty("server_id")]ServerIdentifier server_id, [JsonProperty("id")]RowIdentifier id) : base(new ModelParameters() { Mode = ModelCreationMode.FromLocalOrServer, server_id = server_id, id = id }) { }

        /// <summary>
        /// Holds raw rule-code text. It is parsed only when
        /// IField.field_barcode_scanner_getrow_code is read, so storing it does no parsing.
        /// </summary>
        [ColumnAttribute("ticket_field_barcode_scanner_getrow_code")]
        [JsonProperty("ticket_field_barcode_scanner_getrow_code")]
        public string ticket_field_barcode_scanner_getrow_code { 
            // A null stored value reads as "". The rule-code members then pass that empty string
            // to ExpressionHelper.IsThereCode.
            get { return GetPropertyValue<string>((PropertyNameHash)3494664591184963829L) ?? string.Empty; }
            // The setter's key literal must match the getter's, or writes and reads go to
            // different entries.
            set { SetPropertyValue<string>((PropertyNameHash)3494664591184963829L, value); }
        }

        /// <summary>
        /// This flag is stored as a uint and UnsignedIntConverter handles its JSON form. IField
        /// reports it as true only when the value is exactly 1.
        /// </summary>
        [ColumnAttribute("ticket_field_cachekey_include_field")]
        [JsonProperty("ticket_field_cachekey_include_field")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_cachekey_include_field { 
            // The negative key literal is converted inside unchecked, so the cast runs without
            // overflow checking.
            get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-2020781827968657293L))); }
            set { SetPropertyValue<uint>(unchecked((PropertyNameHash)(-2020781827968657293L)), value); }
        }

        /// <summary>
        /// This flag surfaces through IField as field_cachekey_include_formdata.
        /// </summary>
        [ColumnAttribute("ticket_field_cachekey_include_formdata")]
        [JsonProperty("ticket_field_cachekey_include_formdata")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_cachekey_include_formdata { 
            get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-1046973527913799193L))); }
            set { SetPropertyValue<uint>(unchecked((PropertyNameHash)(-1046973527913799193L)), value); }
        }

        /// <summary>
        /// The issue flag surfaces through IField as field_cachekey_include_entity, not under a
        /// matching name. A search for "issue" on the interface side finds nothing.
        /// </summary>
        [ColumnAttribute("ticket_field_cachekey_include_issue")]
        [JsonProperty("ticket_field_cachekey_include_issue")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_cachekey_include_issue { 
            get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-6711324979585753553L))); }
            set { SetPropertyValue<uint>(unchecked((PropertyNameHash)(-6711324979585753553L)), value); }
        }

        /// <summary>
        /// This flag surfaces through IField as field_cachekey_include_lifecycleevent.
        /// </summary>
        [ColumnAttribute("ticket_field_cachekey_include_lifecycleevent")]
        [JsonProperty("ticket_field_cachekey_include_lifecycleevent")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_cachekey_include_lifecycleevent { 
            get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-3120321059278223747L))); }
            set { SetPropertyValue<uint>(unchecked((PropertyNameHash)(-3120321059278223747L)), value); }
        }

        /// <summary>
        /// This flag surfaces through IField as field_cachekey_include_shop.
        /// </summary>
        [ColumnAttribute("ticket_field_cachekey_include_shop")]
        [JsonProperty("ticket_field_cachekey_include_shop")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_cachekey_include_shop { 
            get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-5803225901473292028L))); }
            set { SetPropertyValue<uint>(unchecked((PropertyNameHash)(-5803225901473292028L)), value); }
        }

        /// <summary>
        /// This flag surfaces through IField as field_cachekey_include_status.
        /// </summary>
        [ColumnAttribute("ticket_field_cachekey_include_status")]
        [JsonProperty("ticket_field_cachekey_include_status")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_cachekey_include_status { 
            // A positive literal converts directly, so no unchecked context is used here.
            get { return GetPropertyValue<uint>((PropertyNameHash)7743074179814437278L); }
            set { SetPropertyValue<uint>((PropertyNameHash)7743074179814437278L, value); }
        }

        /// <summary>
        /// IField.field_has_barcode_scanner reads this flag, which is separate from the barcode
        /// rule-code text above.
        /// </summary>
        [ColumnAttribute("ticket_field_has_barcode_scanner")]
        [JsonProperty("ticket_field_has_barcode_scanner")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_has_barcode_scanner { 
            get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-8532894543478095424L))); }
            set { SetPropertyValue<uint>(unchecked((PropertyNameHash)(-8532894543478095424L)), value); }
        }

        /// <summary>
        /// Help text passes through unchanged as IField.field_helptext.
        /// </summary>
        [ColumnAttribute("ticket_field_helptext")]
        [JsonProperty("ticket_field_helptext")]
        public string ticket_field_helptext { 
            get { return GetPropertyValue<string>((PropertyNameHash)7441661135050158836L) ?? string.Empty; }
            set { SetPropertyValue<string>((PropertyNameHash)7441661135050158836L, value); }
        }

        /// <summary>
        /// IField.field_in_database turns this into a bool with the same == 1 test.
        /// </summary>
        [ColumnAttribute("ticket_field_in_database")]
        [JsonProperty("ticket_field_in_database")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_in_database { 
            get { return GetPropertyValue<uint>((PropertyNameHash)7523820549698482982L); }
            set { SetPropertyValue<uint>((PropertyNameHash)7523820549698482982L, value); }
        }

        /// <summary>
        /// No IField member in this class maps to this flag, so it is read only through this
        /// property.
        /// </summary>
        [ColumnAttribute("ticket_field_is_assignee")]
        [JsonProperty("ticket_field_is_assignee")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_is_assignee { 
            get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-5102522638974045993L))); }
            set { SetPropertyValue<uint>(unchecked((PropertyNameHash)(-5102522638974045993L)), value); }
        }

        /// <summary>
        /// This is the fourth shared flag, exposed as IField.field_is_shared_allow_inconsistency.
        /// </summary>
        [ColumnAttribute("ticket_field_is_shared_allow_inconsistency")]
        [JsonProperty("ticket_field_is_shared_allow_inconsistency")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_is_shared_allow_inconsistency { 
            get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-4853390199761807582L))); }
            set { SetPropertyValue<uint>(unchecked((PropertyNameHash)(-4853390199761807582L)), value); }
        }

        /// <summary>
        /// Exposed as IField.field_is_shared_ask_confirmation.
        /// </summary>
        [ColumnAttribute("ticket_field_is_shared_ask_confirmation")]
        [JsonProperty("ticket_field_is_shared_ask_confirmation")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_is_shared_ask_confirmation { 
            get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-6784702913171459098L))); }
            set { SetPropertyValue<uint>(unchecked((PropertyNameHash)(-6784702913171459098L)), value); }
        }

        /// <summary>
        /// The only flag whose bool form is a public member, field_is_shared_on_create.
        /// </summary>
        [ColumnAttribute("ticket_field_is_shared_on_create")]
        [JsonProperty("ticket_field_is_shared_on_create")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_is_shared_on_create { 
            get { return GetPropertyValue<uint>((PropertyNameHash)6030555508936261560L); }
            set { SetPropertyValue<uint>((PropertyNameHash)6030555508936261560L, value); }
        }

        /// <summary>
        /// Exposed through the explicit IField.field_is_shared_on_edit.
        /// </summary>
        [ColumnAttribute("ticket_field_is_shared_on_edit")]
        [JsonProperty("ticket_field_is_shared_on_edit")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_is_shared_on_edit { 
            get { return GetPropertyValue<uint>((PropertyNameHash)1361040277267444403L); }
            set { SetPropertyValue<uint>((PropertyNameHash)1361040277267444403L, value); }
        }

        /// <summary>
        /// Like the assignee flag, this one has no IField counterpart in this class.
        /// </summary>
        [ColumnAttribute("ticket_field_is_watcher")]
        [JsonProperty("ticket_field_is_watcher")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_is_watcher { 
            get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-1020257184728236469L))); }
            set { SetPropertyValue<uint>(unchecked((PropertyNameHash)(-1020257184728236469L)), value); }
        }

        /// <summary>
        /// Exposed as IField.field_name.
        /// </summary>
        [ColumnAttribute("ticket_field_name")]
        [JsonProperty("ticket_field_name")]
        public string ticket_field_name { 
            get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-6443882674040961353L))) ?? string.Empty; }
            set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-6443882674040961353L)), value); }
        }

        /// <summary>
        /// The primary source text. Sources 2 to 4 below pass through IField the same way.
        /// </summary>
        [ColumnAttribute("ticket_field_source")]
        [JsonProperty("ticket_field_source")]
        public string ticket_field_source { 
            get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-546176565155439488L))) ?? string.Empty; }
            set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-546176565155439488L)), value); }
        }

        /// <summary>
        /// Raw rule code for the label transform, parsed on demand by
        /// IField.field_source_transform_label_code.
        /// </summary>
        [ColumnAttribute("ticket_field_source_transform_label_ticket_rule_code")]
        [JsonProperty("ticket_field_source_transform_label_ticket_rule_code")]
        public string ticket_field_source_transform_label_ticket_rule_code { 
            get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-1476132166636852383L))) ?? string.Empty; }
            set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-1476132166636852383L)), value); }
        }

        /// <summary>
        /// Raw rule code for the row transform, parsed on demand by
        /// IField.field_source_transform_row_code.
        /// </summary>
        [ColumnAttribute("ticket_field_source_transform_row_ticket_rule_code")]
        [JsonProperty("ticket_field_source_transform_row_ticket_rule_code")]
        public string ticket_field_source_transform_row_ticket_rule_code { 
            get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-9098181945910239836L))) ?? string.Empty; }
            set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-9098181945910239836L)), value); }
        }
        
        /// <summary>
        /// Exposed as IField.field_source2.
        /// </summary>
        [ColumnAttribute("ticket_field_source2")]
        [JsonProperty("ticket_field_source2")]
        public string ticket_field_source2 { 
            get { return GetPropertyValue<string>((PropertyNameHash)3462233925475145618L) ?? string.Empty; }
            set { SetPropertyValue<string>((PropertyNameHash)3462233925475145618L, value); }
        }

        /// <summary>
        /// Exposed as IField.field_source3.
        /// </summary>
        [ColumnAttribute("ticket_field_source3")]
        [JsonProperty("ticket_field_source3")]
        public string ticket_field_source3 { 
            get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-5591845200720476499L))) ?? string.Empty; }
            set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-5591845200720476499L)), value); }
        }

        /// <summary>
        /// Exposed as IField.field_source4.
        /// </summary>
        [ColumnAttribute("ticket_field_source4")]
        [JsonProperty("ticket_field_source4")]
        public string ticket_field_source4 { 
            get { return GetPropertyValue<string>((PropertyNameHash)6990725961257787602L) ?? string.Empty; }
            set { SetPropertyValue<string>((PropertyNameHash)6990725961257787602L, value); }
        }

        /// <summary>
        /// Exposed as IField.field_title.
        /// </summary>
        [ColumnAttribute("ticket_field_title")]
        [JsonProperty("ticket_field_title")]
        public string ticket_field_title { 
            get { return GetPropertyValue<string>((PropertyNameHash)4676723349740631183L) ?? string.Empty; }
            set { SetPropertyValue<string>((PropertyNameHash)4676723349740631183L, value); }
        }

        /// <summary>
        /// Exposed as IField.field_type, as a plain string with no parsing here.
        /// </summary>
        [ColumnAttribute("ticket_field_type")]
        [JsonProperty("ticket_field_type")]
        public string ticket_field_type { 
            get { return GetPropertyValue<string>((PropertyNameHash)1418629526945970692L) ?? string.Empty; }
            set { SetPropertyValue<string>((PropertyNameHash)1418629526945970692L, value); }
        }

        /// <summary>
        /// IField.field_use_app_cell_layout reads this flag.
        /// </summary>
        [ColumnAttribute("ticket_field_use_app_cell_layout")]
        [JsonProperty("ticket_field_use_app_cell_layout")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_field_use_app_cell_layout { 
            // The cast sits in unchecked because the key literal is negative.
            get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-107404180292356738L))); }
            set { SetPropertyValue<uint>(unchecked((PropertyNameHash)(-107404180292356738L)), value); }
        }

        //IField.field_id is the same as the id of the TicketFieldModel
        RowIdentifier IField.field_id { get { return id; } }

        //IField.field_title is the same as the ticket_field_title on the TicketFieldModel
        string IField.field_title { get { return ticket_field_title; } }

        //IField.field_name is the same as the ticket_field_name on the TicketFieldModel
        string IField.field_name { get { return ticket_field_name; } }

        //IField.field_type is the same as the ticket_field_type on the TicketFieldModel
        string IField.field_type { get { return ticket_field_type; } }

        //IField.field_source is the same as the ticket_field_source on the TicketFieldModel
        string IField.field_source { get { return ticket_field_source; } }

        //IField.field_source2 is the same as the ticket_field_source2 on the TicketFieldModel
        string IField.field_source2 { get { return ticket_field_source2; } }

        //IField.field_source3 is the same as the ticket_field_source3 on the TicketFieldModel
        string IField.field_source3 { get { return ticket_field_source3; } }

        //IField.field_source4 is the same as the ticket_field_source4 on the TicketFieldModel
        string IField.field_source4 { get { return ticket_field_source4; } }

        //IField.field_source_transform_row_code is the same as the ticket_field_source_transform_row_ticket_rule_code on the TicketFieldModel
        IExpression IField.field_source_transform_row_code
        {
            // Each read parses the code again, because this class holds no cached IExpression.
            get
            {
                // When IsThereCode reports no code, null is returned and the parser is never
                // called, so callers must handle null.
                if (!ExpressionHelper.IsThereCode(ticket_field_source_transform_row_ticket_rule_code))
                    return (null);

                // The ExpressionSource records table name, column name and row id, so the parsed
                // expression carries where its code came from. The column literal must match the
                // column name exactly.
                return TicketRuleContext.ParseCode(_wrapper, ticket_field_source_transform_row_ticket_rule_code, new ExpressionSource() {
                    CodeTableName = Table.TableName,
                    CodeColumnName = "ticket_field_source_transform_row_ticket_rule_code",
                    CodeEntityId = id
                });
            }
        }
        //IField.field_source_transform_label_code is the same as the ticket_field_source_transform_label_ticket_rule_code on the TicketFieldModel
        IExpression IField.field_source_transform_label_code
        {
            // Built like the row transform, but from the label rule-code column.
            get
            {
                // No code gives a null expression.
                if (!ExpressionHelper.IsThereCode(ticket_field_source_transform_label_ticket_rule_code))
                    return (null);

                // CodeColumnName names the label column, so a renamed column needs this literal
                // changed too.
                return TicketRuleContext.ParseCode(_wrapper, ticket_field_source_transform_label_ticket_rule_code, new ExpressionSource() {
                    CodeTableName = Table.TableName,
                    CodeColumnName = "ticket_field_source_transform_label_ticket_rule_code",
                    CodeEntityId = id
                });
            }
        }
        //IField.field_barcode_scanner_getrow_code is the same as the ticket_field_barcode_scanner_getrow_code on the TicketFieldModel
        IExpression IField.field_barcode_scanner_getrow_code
        {
            // Follows the same parse-on-read pattern for the barcode scanner code.
            get
            {
                // Empty or codeless text returns null before ParseCode runs.
                if (!ExpressionHelper.IsThereCode(ticket_field_barcode_scanner_getrow_code))
                    return (null);

                // The source tags the barcode column with this row's id.
                return TicketRuleContext.ParseCode(_wrapper, ticket_field_barcode_scanner_getrow_code, new ExpressionSource() {
                    CodeTableName = Table.TableName,
                    CodeColumnName = "ticket_field_barcode_scanner_getrow_code",
                    CodeEntityId = id
                });
            }
        }

        //IField.field_helptext is the same as the ticket_field_helptext on the TicketFieldModel
        string IField.field_helptext { get { return ticket_field_helptext; } }

        /// <summary>
        /// Uses strict equality with 1: a stored 0 gives false, 1 gives true, and any other value
        /// such as 2 also gives false.
        /// </summary>
        bool IField.field_use_app_cell_layout { get { return ticket_field_use_app_cell_layout == 1; } }

        /// <summary>
        /// Same == 1 rule, so a stored 2 counts as not in the database.
        /// </summary>
        bool IField.field_in_database { get { return ticket_field_in_database == 1; } }

        /// <summary>
        /// A bool view of the barcode scanner flag.
        /// </summary>
        bool IField.field_has_barcode_scanner { get { return ticket_field_has_barcode_scanner == 1; } }

        /// <summary>
        /// A bool view of the field cache-key flag.
        /// </summary>
        bool IField.field_cachekey_include_field { get { return ticket_field_cachekey_include_field == 1; } }

        /// <summary>
        /// A bool view of the formdata cache-key flag.
        /// </summary>
        bool IField.field_cachekey_include_formdata { get { return ticket_field_cachekey_include_formdata == 1; } }

        /// <summary>
        /// The interface's "entity" flag is backed by the issue column.
        /// </summary>
        bool IField.field_cachekey_include_entity { get { return ticket_field_cachekey_include_issue == 1; } }

        /// <summary>
        /// A bool view of the shop cache-key flag.
        /// </summary>
        bool IField.field_cachekey_include_shop { get { return ticket_field_cachekey_include_shop == 1; } }

        /// <summary>
        /// A bool view of the status cache-key flag.
        /// </summary>
        bool IField.field_cachekey_include_status { get { return ticket_field_cachekey_include_status == 1; } }

        /// <summary>
        /// A bool view of the lifecycle event cache-key flag.
        /// </summary>
        bool IField.field_cachekey_include_lifecycleevent { get { return ticket_field_cachekey_include_lifecycleevent == 1; } }

        /// <summary>
        /// This member is public, not an explicit IField member like its neighbours, so it can be
        /// read without casting to IField.
        /// </summary>
        public bool field_is_shared_on_create { get { return ticket_field_is_shared_on_create == 1; } }

        /// <summary>
        /// A bool view of the shared-on-edit flag.
        /// </summary>
        bool IField.field_is_shared_on_edit { get { return ticket_field_is_shared_on_edit == 1; } }

        /// <summary>
        /// A bool view of the ask-confirmation flag.
        /// </summary>
        bool IField.field_is_shared_ask_confirmation { get { return ticket_field_is_shared_ask_confirmation == 1; } }

        /// <summary>
        /// A bool view of the allow-inconsistency flag.
        /// </summary>
        bool IField.field_is_shared_allow_inconsistency { get { return ticket_field_is_shared_allow_inconsistency == 1; } }
    }

    /// <summary>
    /// Declares the ticket_field columns for the base Table and links them to TicketFieldModel by
    /// type.
    /// </summary>
    public sealed class TicketFieldTable : Table
    {
        /// <summary>
        /// The table name here should match the model's TableAttribute.
        /// </summary>
        public TicketFieldTable() : base("ticket_field", typeof(TicketFieldModel))
        {
            // Each name and type must equal a ColumnAttribute and its property type on the model.
            // Flags are uint here and uint there.
            AddMapping("ticket_field_barcode_scanner_getrow_code", typeof(string));
            AddMapping("ticket_field_cachekey_include_field", typeof(uint));
            AddMapping("ticket_field_cachekey_include_formdata", typeof(uint));
            AddMapping("ticket_field_cachekey_include_issue", typeof(uint));
            AddMapping("ticket_field_cachekey_include_lifecycleevent", typeof(uint));
            AddMapping("ticket_field_cachekey_include_shop", typeof(uint));
            AddMapping("ticket_field_cachekey_include_status", typeof(uint));
            AddMapping("ticket_field_has_barcode_scanner", typeof(uint));
            // Helptext is the only non-source string column mapped between the flags.
            AddMapping("ticket_field_helptext", typeof(string));
            AddMapping("ticket_field_in_database", typeof(uint));
            AddMapping("ticket_field_is_assignee", typeof(uint));
            AddMapping("ticket_field_is_shared_allow_inconsistency", typeof(uint));
            AddMapping("ticket_field_is_shared_ask_confirmation", typeof(uint));
            AddMapping("ticket_field_is_shared_on_create", typeof(uint));
            AddMapping("ticket_field_is_shared_on_edit", typeof(uint));
            AddMapping("ticket_field_is_watcher", typeof(uint));
            AddMapping("ticket_field_name", typeof(string));
            AddMapping("ticket_field_source", typeof(string));
            AddMapping("ticket_field_source_transform_label_ticket_rule_code", typeof(string));
            // Both rule-code columns are plain strings at the table level; parsing happens only in
            // the model.
            AddMapping("ticket_field_source_transform_row_ticket_rule_code", typeof(string));
            AddMapping("ticket_field_source2", typeof(string));
            AddMapping("ticket_field_source3", typeof(string));
            AddMapping("ticket_field_source4", typeof(string));
            AddMapping("ticket_field_title", typeof(string));
            AddMapping("ticket_field_type", typeof(string));
            // Twenty-six mappings match the twenty-six column properties on the model, so a new
            // column needs an entry in both places.
            AddMapping("ticket_field_use_app_cell_layout", typeof(uint));
        }
    }
}
