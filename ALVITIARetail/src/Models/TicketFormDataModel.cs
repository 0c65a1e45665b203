/*
 * Maps one row of the ticket_form_data table to a model object and exposes it to form code through
 * the IFormData and IFormItem interfaces. Each column is a property whose getter and setter go
 * through the base model's property store under a fixed hash key. String columns read back as
 * empty when unset. The explicit interface members translate these columns into the generic form
 * members: app and web flag pairs are combined through _wrapper.Filter, stored rule code is parsed
 * into expressions on demand, and the parent tab and block are looked up in service caches.
 * TicketFormDataTable at the end registers the same columns with their types for the schema layer.
 */
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using System.Linq;

namespace ALVITIA.Models
{
    /// <summary>
    /// Four RowIdentifier foreign keys link each row to its form, field, tab and block. The public
    /// Get* methods resolve them through GetRelated, while the IFormData parent lookups go through
    /// service caches instead.
    /// </summary>
    [Table("ticket_form_data")]
    public sealed class TicketFormDataModel : ALVITIA.DatabaseSchema.Model<TicketFormDataTable>, IFormData, IFormItem
    {
        /// <summary>
        /// Normal construction path; how the model is loaded is decided entirely by the parameters
        /// passed on to the base model.
        /// </summary>
        public TicketFormDataModel(DatabaseSchema.ModelParameters parameters) : base(parameters) { }

        /// <summary>
        /// Builds an instance in ModelCreationMode.Empty with no server or row identifier set.
        /// </summary>
        private TicketFormDataModel() : base(new DatabaseSchema.ModelParameters() { Mode = DatabaseSchema.ModelCreationMode.Empty }) { }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing. It passes the server_id and id
        /// values from the JSON object, so the base model is created in Json mode with its identity
        /// already fixed. The remaining JsonProperty members are then assigned through their
        /// setters.
        /// </summary>
        [JsonConstructor]
        private TicketFormDataModel([JsonProperty]ServerIdentifier server_id, [JsonProperty]RowIdentifier id) : base(new DatabaseSchema.ModelParameters() { Mode = DatabaseSchema.ModelCreationMode.Json, server_id = server_id, id = id }) { }

        /// <summary>
        /// Gets the related <see cref="TicketFormModel"/> or <c>null</c> if not existent.
        /// </summary>
        /// <returns>The related <see cref="TicketFormModel"/> or <c>null</c>.</returns>
        public TicketFormModel GetTicketForm()
        {
            // GetRelated receives the foreign key value and returns a sequence or null. A null
            // result and an empty sequence both end in null, and if several rows come back only
            // the first is returned.
            var results = GetRelated<TicketFormModel>(ticket_form_data_ticket_form_id);
            if (results == null)
            {
                return null;
            }
            return results.FirstOrDefault();
        }

        /// <summary>
        /// Gets the related <see cref="TicketFieldModel"/> or <c>null</c> if not existent.
        /// </summary>
        /// <returns>The related <see cref="TicketFieldModel"/> or <c>null</c>.</returns>
        public TicketFieldModel GetTicketField()
        {
            // Same null and empty handling as GetTicketForm, keyed by the field foreign key.
            var results = GetRelated<TicketFieldModel>(ticket_form_data_ticket_field_id);
            if (results == null)
            {
                return null;
            }
            return results.FirstOrDefault();
        }

        /// <summary>
        /// Gets the related <see cref="TicketFormTabModel"/> or <c>null</c> if not existent.
        /// </summary>
        /// <returns>The related <see cref="TicketFormTabModel"/> or <c>null</c>.</returns>
        public TicketFormTabModel GetTicketFormTab()
        {
            // Same pattern, keyed by the tab foreign key; IFormData.GetParentTab reaches the tab
            // through a service cache instead of this call.
            var results = GetRelated<TicketFormTabModel>(ticket_form_data_ticket_form_tab_id);
            if (results == null)
            {
                return null;
            }
            return results.FirstOrDefault();
        }

        /// <summary>
        /// Gets the related <see cref="TicketFormBlockModel"/> or <c>null</c> if not existent.
        /// </summary>
        /// <returns>The related <see cref="TicketFormBlockModel"/> or <c>null</c>.</returns>
        public TicketFormBlockModel GetTicketFormBlock()
        {
            // Same pattern, keyed by the block foreign key; IFormData.GetParentBlock uses the
            // TicketFormBlockService cache instead of this call.
            var results = GetRelated<TicketFormBlockModel>(ticket_form_data_ticket_form_block_id);
            if (results == null)
            {
                return null;
            }
            return results.FirstOrDefault();
        }

        /// <summary>
        /// Every column property follows one pattern: Column and JsonProperty both take nameof the
        /// property. Renaming a property therefore changes both the database column name and the
        /// JSON key, and the matching AddMapping string in TicketFormDataTable must be changed with
        /// it.
        /// </summary>
        [Column(nameof(ticket_form_data_has_new_entry))]
        [JsonProperty(nameof(ticket_form_data_has_new_entry))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_data_has_new_entry
        {
            // Getter and setter must use the same hash key, or written values would not be read
            // back. The negative keys are wrapped in unchecked so the constant conversion is not
            // checked for overflow.
            get => GetPropertyValue<uint>(unchecked((PropertyNameHash)(-3534463554746151678L)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-3534463554746151678L)), value);
        }

        [Column(nameof(ticket_form_data_helptext))]
        [JsonProperty(nameof(ticket_form_data_helptext))]
        public string ticket_form_data_helptext
        {
            // A stored null is read back as string.Empty, so readers of the string columns never
            // see null. The setter still stores whatever is passed, including null.
            get => GetPropertyValue<string>((PropertyNameHash)5715277312620649599L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)5715277312620649599L, value);
        }

        /// <summary>
        /// Stored as uint and handed out unchanged through IFormData.form_data_layout_show_title,
        /// with no comparison to 1 as is done for the flag pairs.
        /// </summary>
        [Column(nameof(ticket_form_data_layout_show_title))]
        [JsonProperty(nameof(ticket_form_data_layout_show_title))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_data_layout_show_title
        {
            get => GetPropertyValue<uint>((PropertyNameHash)1383359698646744576L);
            set => SetPropertyValue((PropertyNameHash)1383359698646744576L, value);
        }

        /// <summary>
        /// Holds rule code that IFormData.GetOptionFilterRule parses only when
        /// ExpressionHelper.IsThereCode accepts it.
        /// </summary>
        [Column(nameof(ticket_form_data_option_filter_ticket_rule_code))]
        [JsonProperty(nameof(ticket_form_data_option_filter_ticket_rule_code))]
        public string ticket_form_data_option_filter_ticket_rule_code
        {
            get => GetPropertyValue<string>((PropertyNameHash)7540539555207252731L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)7540539555207252731L, value);
        }

        /// <summary>
        /// Exposed twice: as IFormData.form_data_order (uint) and as IFormItem.form_item_order
        /// (long).
        /// </summary>
        [Column(nameof(ticket_form_data_order))]
        [JsonProperty(nameof(ticket_form_data_order))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_data_order
        {
            get => GetPropertyValue<uint>((PropertyNameHash)419815183370909676L);
            set => SetPropertyValue((PropertyNameHash)419815183370909676L, value);
        }

        [Column(nameof(ticket_form_data_placeholder))]
        [JsonProperty(nameof(ticket_form_data_placeholder))]
        public string ticket_form_data_placeholder
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-4795850289046091668L))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-4795850289046091668L)), value);
        }

        /// <summary>
        /// This app flag and ticket_form_data_read_in_web are read together.
        /// IFormData.form_data_read_in_app compares each with 1 and passes both results to
        /// _wrapper.Filter.
        /// </summary>
        [Column(nameof(ticket_form_data_read_in_app))]
        [JsonProperty(nameof(ticket_form_data_read_in_app))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_data_read_in_app
        {
            get => GetPropertyValue<uint>((PropertyNameHash)4616362897968574783L);
            set => SetPropertyValue((PropertyNameHash)4616362897968574783L, value);
        }

        [Column(nameof(ticket_form_data_read_in_web))]
        [JsonProperty(nameof(ticket_form_data_read_in_web))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_data_read_in_web
        {
            get => GetPropertyValue<uint>(unchecked((PropertyNameHash)(-3426186429114809085L)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-3426186429114809085L)), value);
        }

        /// <summary>
        /// Source text for IFormData.GetReadRule; its column name is recorded in the
        /// ExpressionSource when it is parsed.
        /// </summary>
        [Column(nameof(ticket_form_data_read_ticket_rule_code))]
        [JsonProperty(nameof(ticket_form_data_read_ticket_rule_code))]
        public string ticket_form_data_read_ticket_rule_code
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-7513278982826575718L))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-7513278982826575718L)), value);
        }

        /// <summary>
        /// Paired with ticket_form_data_required_in_web for IFormData.form_data_required_in_app.
        /// </summary>
        [Column(nameof(ticket_form_data_required_in_app))]
        [JsonProperty(nameof(ticket_form_data_required_in_app))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_data_required_in_app
        {
            get => GetPropertyValue<uint>((PropertyNameHash)2423348634896811169L);
            set => SetPropertyValue((PropertyNameHash)2423348634896811169L, value);
        }

        [Column(nameof(ticket_form_data_required_in_web))]
        [JsonProperty(nameof(ticket_form_data_required_in_web))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_data_required_in_web
        {
            get => GetPropertyValue<uint>(unchecked((PropertyNameHash)(-1847532532164682191L)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-1847532532164682191L)), value);
        }

        /// <summary>
        /// Source text for IFormData.GetRequiredRule, guarded by the same IsThereCode check as the
        /// other rule columns.
        /// </summary>
        [Column(nameof(ticket_form_data_required_ticket_rule_code))]
        [JsonProperty(nameof(ticket_form_data_required_ticket_rule_code))]
        public string ticket_form_data_required_ticket_rule_code
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-2759832849842621683L))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-2759832849842621683L)), value);
        }

        [Column(nameof(ticket_form_data_show_in_app_listcell))]
        [JsonProperty(nameof(ticket_form_data_show_in_app_listcell))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_data_show_in_app_listcell
        {
            get => GetPropertyValue<uint>((PropertyNameHash)4340586627164386659L);
            set => SetPropertyValue((PropertyNameHash)4340586627164386659L, value);
        }

        [Column(nameof(ticket_form_data_text))]
        [JsonProperty(nameof(ticket_form_data_text))]
        public string ticket_form_data_text
        {
            get => GetPropertyValue<string>((PropertyNameHash)7938865511555534161L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)7938865511555534161L, value);
        }

        /// <summary>
        /// Foreign key read by GetTicketField and handed out as IFormData.form_data_field_id.
        /// </summary>
        [Column(nameof(ticket_form_data_ticket_field_id))]
        [JsonProperty(nameof(ticket_form_data_ticket_field_id))]
        public RowIdentifier ticket_form_data_ticket_field_id
        {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-6517647823339830583L)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-6517647823339830583L)), value);
        }

        /// <summary>
        /// Foreign key used both by GetTicketFormBlock, through GetRelated, and by
        /// IFormData.GetParentBlock, through the TicketFormBlockService cache; it is also exposed
        /// as form_data_parent_block_id.
        /// </summary>
        [Column(nameof(ticket_form_data_ticket_form_block_id))]
        [JsonProperty(nameof(ticket_form_data_ticket_form_block_id))]
        public RowIdentifier ticket_form_data_ticket_form_block_id
        {
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)2189537678942464273L);
            set => SetPropertyValue((PropertyNameHash)2189537678942464273L, value);
        }

        [Column(nameof(ticket_form_data_ticket_form_id))]
        [JsonProperty(nameof(ticket_form_data_ticket_form_id))]
        public RowIdentifier ticket_form_data_ticket_form_id
        {
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)9038418423244193135L);
            set => SetPropertyValue((PropertyNameHash)9038418423244193135L, value);
        }

        /// <summary>
        /// Foreign key used by GetTicketFormTab and by IFormData.GetParentTab; it is also exposed
        /// as form_data_parent_tab_id.
        /// </summary>
        [Column(nameof(ticket_form_data_ticket_form_tab_id))]
        [JsonProperty(nameof(ticket_form_data_ticket_form_tab_id))]
        public RowIdentifier ticket_form_data_ticket_form_tab_id
        {
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)3660296420789453553L);
            set => SetPropertyValue((PropertyNameHash)3660296420789453553L, value);
        }

        [Column(nameof(ticket_form_data_title))]
        [JsonProperty(nameof(ticket_form_data_title))]
        public string ticket_form_data_title
        {
            get => GetPropertyValue<string>((PropertyNameHash)8010184412867726702L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)8010184412867726702L, value);
        }

        [Column(nameof(ticket_form_data_write_in_app))]
        [JsonProperty(nameof(ticket_form_data_write_in_app))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_data_write_in_app
        {
            get => GetPropertyValue<uint>((PropertyNameHash)1490417399822763902L);
            set => SetPropertyValue((PropertyNameHash)1490417399822763902L, value);
        }

        [Column(nameof(ticket_form_data_write_in_web))]
        [JsonProperty(nameof(ticket_form_data_write_in_web))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_data_write_in_web
        {
            get => GetPropertyValue<uint>(unchecked((PropertyNameHash)(-8204264250411621946L)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-8204264250411621946L)), value);
        }

        [Column(nameof(ticket_form_data_write_ticket_rule_code))]
        [JsonProperty(nameof(ticket_form_data_write_ticket_rule_code))]
        public string ticket_form_data_write_ticket_rule_code
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-7124981119407030430L))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-7124981119407030430L)), value);
        }

        /// <summary>
        /// The IFormData and IFormItem members are explicit implementations. They are reachable
        /// only through an interface reference and add no public names to the model.
        /// </summary>
        uint IFormData.form_data_order
        {
            get => ticket_form_data_order;
        }

        RowIdentifier IFormData.form_data_id
        {
            // id comes from the base model, not from a column property of this class.
            get => id;
        }

        RowIdentifier IFormData.form_data_field_id
        {
            get => ticket_form_data_ticket_field_id;
        }

        string IFormData.form_data_title
        {
            get => ticket_form_data_title;
        }

        string IFormData.form_data_text
        {
            get => ticket_form_data_text;
        }

        string IFormData.form_data_helptext
        {
            get => ticket_form_data_helptext;
        }

        uint IFormData.form_data_read_in_app
        {
            // Each flag counts only when it equals exactly 1, so a stored 2 is passed as false.
            // For example, read_in_app = 1 and read_in_web = 0 gives Filter(true, false), and
            // Filter's boolean result is turned back into 1u or 0u.
            get => _wrapper.Filter(ticket_form_data_read_in_app == 1, ticket_form_data_read_in_web == 1) ? 1u : 0u;
        }

        uint IFormData.form_data_write_in_app
        {
            // Same conversion as form_data_read_in_app, applied to the write flag pair.
            get => _wrapper.Filter(ticket_form_data_write_in_app == 1, ticket_form_data_write_in_web == 1) ? 1u : 0u;
        }

        uint IFormData.form_data_required_in_app
        {
            // Same conversion, applied to the required flag pair.
            get => _wrapper.Filter(ticket_form_data_required_in_app == 1, ticket_form_data_required_in_web == 1) ? 1u : 0u;
        }

        uint IFormData.form_data_layout_show_title
        {
            get => ticket_form_data_layout_show_title;
        }

        RowIdentifier IFormData.form_data_parent_block_id
        {
            get => ticket_form_data_ticket_form_block_id;
        }

        RowIdentifier IFormData.form_data_parent_tab_id
        {
            get => ticket_form_data_ticket_form_tab_id;
        }

        /// <summary>
        /// The uint order widens to long without loss, so even 4294967295 is kept exactly.
        /// </summary>
        long IFormItem.form_item_order
        {
            get => ticket_form_data_order;
        }

        uint IFormData.form_data_has_new_entry
        {
            get => ticket_form_data_has_new_entry;
        }

        IField IFormData.GetRelatedField()
        {
            // Returns the result of GetTicketField typed as IField, so it is null under the same
            // conditions.
            return GetTicketField();
        }

        IExpression IFormData.GetOptionFilterRule()
        {
            // When IsThereCode rejects the stored code, no parse is attempted and null means there
            // is no rule.
            if (!ExpressionHelper.IsThereCode(ticket_form_data_option_filter_ticket_rule_code))
            {
                return null;
            }
            // The ExpressionSource records this table's name, the column holding the code and this
            // row's id. It is handed to TicketRuleContext.ParseCode along with _wrapper.
            return TicketRuleContext.ParseCode(_wrapper, ticket_form_data_option_filter_ticket_rule_code, new ExpressionSource
            {
                CodeTableName = this.Table.TableName,
                CodeColumnName = nameof(ticket_form_data_option_filter_ticket_rule_code),
                CodeEntityId = id
            });
        }

        IExpression IFormData.GetReadRule()
        {
            if (!ExpressionHelper.IsThereCode(ticket_form_data_read_ticket_rule_code))
            {
                return null;
            }
            // Parsing runs again on every call; this class keeps no parsed expression.
            return TicketRuleContext.ParseCode(_wrapper, ticket_form_data_read_ticket_rule_code, new ExpressionSource
            {
                CodeTableName = this.Table.TableName,
                CodeColumnName = nameof(ticket_form_data_read_ticket_rule_code),
                CodeEntityId = id
            });
        }

        IExpression IFormData.GetWriteRule()
        {
            if (!ExpressionHelper.IsThereCode(ticket_form_data_write_ticket_rule_code))
            {
                return null;
            }
            // Same guard and parse as the other rule getters, using the write rule column as the
            // recorded source.
            return TicketRuleContext.ParseCode(_wrapper, ticket_form_data_write_ticket_rule_code, new ExpressionSource
            {
                CodeTableName = this.Table.TableName,
                CodeColumnName = nameof(ticket_form_data_write_ticket_rule_code),
                CodeEntityId = id
            });
        }

        IExpression IFormData.GetRequiredRule()
        {
            if (!ExpressionHelper.IsThereCode(ticket_form_data_required_ticket_rule_code))
            {
                return null;
            }
            // Same guard and parse, using the required rule column as the recorded source.
            return TicketRuleContext.ParseCode(_wrapper, ticket_form_data_required_ticket_rule_code, new ExpressionSource
            {
                CodeTableName = this.Table.TableName,
                CodeColumnName = nameof(ticket_form_data_required_ticket_rule_code),
                CodeEntityId = id
            });
        }

        /// <summary>
        /// Unlike the rule getters, the caller supplies both the code and its ExpressionSource, so
        /// the parsed code is not tied to a column of this row. Only the IsThereCode guard is
        /// shared with them.
        /// </summary>
        IExpression IFormData.ParseCode(string code, ExpressionSource caller)
        {
            if (!ExpressionHelper.IsThereCode(code))
            {
                return null;
            }
            return TicketRuleContext.ParseCode(_wrapper, code, caller);
        }

        IFormBlock IFormData.GetParentBlock()
        {
            // Looks up the block in TicketFormBlockService.CachedData by this row's server_id and
            // block id, rather than through GetRelated as GetTicketFormBlock does.
            return _wrapper.Get<TicketFormBlockService>().CachedData.GetById(server_id, ticket_form_data_ticket_form_block_id);
        }

        IFormTab IFormData.GetParentTab()
        {
            // Looks up the tab in TicketFormTabService.CachedData by this row's server_id and tab
            // id.
            return _wrapper.Get<TicketFormTabService>().CachedData.GetById(server_id, ticket_form_data_ticket_form_tab_id);
        }
    }

    /// <summary>
    /// Schema description of ticket_form_data that names TicketFormDataModel as its row type.
    /// </summary>
    public sealed class TicketFormDataTable : DatabaseSchema.Table
    {
        public TicketFormDataTable() : base("ticket_form_data", typeof(TicketFormDataModel))
        {
            // Each of the 22 AddMapping calls pairs a column name with the CLR type of the model
            // property that carries the same Column name. A column added to the model needs an
            // entry here with the same name and type.
            AddMapping("ticket_form_data_has_new_entry", typeof(uint));
            AddMapping("ticket_form_data_helptext", typeof(string));
            AddMapping("ticket_form_data_layout_show_title", typeof(uint));
            AddMapping("ticket_form_data_option_filter_ticket_rule_code", typeof(string));
            AddMapping("ticket_form_data_order", typeof(uint));
            AddMapping("ticket_form_data_placeholder", typeof(string));
            AddMapping("ticket_form_data_read_in_app", typeof(uint));
            AddMapping("ticket_form_data_read_in_web", typeof(uint));
            AddMapping("ticket_form_data_read_ticket_rule_code", typeof(string));
            AddMapping("ticket_form_data_required_in_app", typeof(uint));
            AddMapping("ticket_form_data_required_in_web", typeof(uint));
            AddMapping("ticket_form_data_required_ticket_rule_code", typeof(string));
            AddMapping("ticket_form_data_show_in_app_listcell", typeof(uint));
            AddMapping("ticket_form_data_text", typeof(string));
            AddMapping("ticket_form_data_ticket_field_id", typeof(RowIdentifier));
            AddMapping("ticket_form_data_ticket_form_block_id", typeof(RowIdentifier));
            AddMapping("ticket_form_data_ticket_form_id", typeof(RowIdentifier));
            AddMapping("ticket_form_data_ticket_form_tab_id", typeof(RowIdentifier));
            AddMapping("ticket_form_data_title", typeof(string));
            AddMapping("ticket_form_data_write_in_app", typeof(uint));
            AddMapping("ticket_form_data_write_in_web", typeof(uint));
            AddMapping("ticket_form_data_write_ticket_rule_code", typeof(string));
        }
    }
}
