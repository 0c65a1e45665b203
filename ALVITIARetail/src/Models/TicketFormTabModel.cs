/*
 * Maps one row of the ticket_form_tab table to a model object and exposes it as a form tab through
 * IFormTab and IFormItem. Column properties read and write the base model's property store under
 * fixed hash keys, and strings come back empty when unset. The interface members combine the app
 * and web read and write flag pairs through _wrapper.Filter. They parse stored read and write rule
 * code into expressions only when there is code to parse.
 */
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using System.Linq;

namespace ALVITIA.Models
{
    /// <summary>
    /// Form data rows point at rows of this type through ticket_form_data_ticket_form_tab_id.
    /// </summary>
    [Table("ticket_form_tab")]
    public sealed class TicketFormTabModel : ALVITIA.DatabaseSchema.Model<TicketFormTabTable>, IFormTab, IFormItem
    {
        public TicketFormTabModel(DatabaseSchema.ModelParameters parameters) : base(parameters) { }

        private TicketFormTabModel() : base(new DatabaseSchema.ModelParameters() { Mode = DatabaseSchema.ModelCreationMode.Empty }) { }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing, fixing server_id and id before
        /// the other JsonProperty members are set.
        /// </summary>
        [JsonConstructor]
        private TicketFormTabModel([JsonProperty]ServerIdentifier server_id, [JsonProperty]RowIdentifier id) : base(new DatabaseSchema.ModelParameters() { Mode = DatabaseSchema.ModelCreationMode.Json, server_id = server_id, id = id }) { }

        /// <summary>
        /// Gets the related <see cref="TicketFormModel"/> or <c>null</c> if not existent.
        /// </summary>
        /// <returns>The related <see cref="TicketFormModel"/> or <c>null</c>.</returns>
        public TicketFormModel GetTicketForm()
        {
            // A null result from GetRelated and an empty sequence both give null; if several rows
            // match, the first is returned.
            var results = GetRelated<TicketFormModel>(ticket_form_tab_ticket_form_id);
            if (results == null)
            {
                return null;
            }
            return results.FirstOrDefault();
        }

        /// <summary>
        /// Name and title are separate columns and are exposed separately as form_tab_name and
        /// form_tab_title.
        /// </summary>
        [Column(nameof(ticket_form_tab_name))]
        [JsonProperty(nameof(ticket_form_tab_name))]
        public string ticket_form_tab_name
        {
            // A stored null reads back as string.Empty; the setter stores the value as passed.
            get => GetPropertyValue<string>((PropertyNameHash)392986901297370978L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)392986901297370978L, value);
        }

        /// <summary>
        /// Column and JsonProperty use nameof, so renaming the property renames both the column and
        /// the JSON key.
        /// </summary>
        [Column(nameof(ticket_form_tab_order))]
        [JsonProperty(nameof(ticket_form_tab_order))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_tab_order
        {
            get => GetPropertyValue<uint>((PropertyNameHash)5652474687471163143L);
            set => SetPropertyValue((PropertyNameHash)5652474687471163143L, value);
        }

        [Column(nameof(ticket_form_tab_read_in_app))]
        [JsonProperty(nameof(ticket_form_tab_read_in_app))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_tab_read_in_app
        {
            // Getter and setter share one hash key; unchecked keeps the negative constant's
            // conversion from being overflow-checked.
            get => GetPropertyValue<uint>(unchecked((PropertyNameHash)(-3509888524925353217L)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-3509888524925353217L)), value);
        }

        [Column(nameof(ticket_form_tab_read_in_web))]
        [JsonProperty(nameof(ticket_form_tab_read_in_web))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_tab_read_in_web
        {
            get => GetPropertyValue<uint>((PropertyNameHash)1054701824246599070L);
            set => SetPropertyValue((PropertyNameHash)1054701824246599070L, value);
        }

        [Column(nameof(ticket_form_tab_read_ticket_rule_code))]
        [JsonProperty(nameof(ticket_form_tab_read_ticket_rule_code))]
        public string ticket_form_tab_read_ticket_rule_code
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-6035675215198619435L))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-6035675215198619435L)), value);
        }

        /// <summary>
        /// Foreign key used only by GetTicketForm in this class.
        /// </summary>
        [Column(nameof(ticket_form_tab_ticket_form_id))]
        [JsonProperty(nameof(ticket_form_tab_ticket_form_id))]
        public RowIdentifier ticket_form_tab_ticket_form_id
        {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8388673267245499624L)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-8388673267245499624L)), value);
        }

        [Column(nameof(ticket_form_tab_title))]
        [JsonProperty(nameof(ticket_form_tab_title))]
        public string ticket_form_tab_title
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-6295028366661220486L))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-6295028366661220486L)), value);
        }

        [Column(nameof(ticket_form_tab_write_in_app))]
        [JsonProperty(nameof(ticket_form_tab_write_in_app))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_tab_write_in_app
        {
            get => GetPropertyValue<uint>((PropertyNameHash)7244905416185095817L);
            set => SetPropertyValue((PropertyNameHash)7244905416185095817L, value);
        }

        [Column(nameof(ticket_form_tab_write_in_web))]
        [JsonProperty(nameof(ticket_form_tab_write_in_web))]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint ticket_form_tab_write_in_web
        {
            get => GetPropertyValue<uint>(unchecked((PropertyNameHash)(-6671239130260267744L)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-6671239130260267744L)), value);
        }

        [Column(nameof(ticket_form_tab_write_ticket_rule_code))]
        [JsonProperty(nameof(ticket_form_tab_write_ticket_rule_code))]
        public string ticket_form_tab_write_ticket_rule_code
        {
            get => GetPropertyValue<string>((PropertyNameHash)6944485797100023840L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)6944485797100023840L, value);
        }

        RowIdentifier IFormTab.form_tab_id
        {
            // id is the base model's row identifier.
            get => id;
        }

        string IFormTab.form_tab_name
        {
            get => ticket_form_tab_name;
        }

        string IFormTab.form_tab_title
        {
            get => ticket_form_tab_title;
        }

        long IFormItem.form_item_order
        {
            // The uint order widens to long without loss.
            get => ticket_form_tab_order;
        }

        uint IFormTab.form_tab_read_in_app
        {
            // A flag counts only when it equals exactly 1. For example, read_in_app = 0 and
            // read_in_web = 1 gives Filter(false, true), whose result is returned as 1u or 0u.
            get => _wrapper.Filter(ticket_form_tab_read_in_app == 1, ticket_form_tab_read_in_web == 1) ? 1u : 0u;
        }

        uint IFormTab.form_tab_write_in_app
        {
            // Same conversion, applied to the write flag pair.
            get => _wrapper.Filter(ticket_form_tab_write_in_app == 1, ticket_form_tab_write_in_web == 1) ? 1u : 0u;
        }

        IExpression IFormTab.GetReadRule()
        {
            // No code means no rule: null is returned without parsing.
            if (!ExpressionHelper.IsThereCode(ticket_form_tab_read_ticket_rule_code))
            {
                return null;
            }
            // The ExpressionSource records this table's name, the read rule column and this row's
            // id, and the parse is repeated on every call.
            return TicketRuleContext.ParseCode(_wrapper, ticket_form_tab_read_ticket_rule_code, new ExpressionSource
            {
                CodeTableName = this.Table.TableName,
                CodeColumnName = nameof(ticket_form_tab_read_ticket_rule_code),
                CodeEntityId = id
            });
        }

        IExpression IFormTab.GetWriteRule()
        {
            // Same guard as GetReadRule; the parsed source is recorded as the write rule column.
            if (!ExpressionHelper.IsThereCode(ticket_form_tab_write_ticket_rule_code))
            {
                return null;
            }
            return TicketRuleContext.ParseCode(_wrapper, ticket_form_tab_write_ticket_rule_code, new ExpressionSource
            {
                CodeTableName = this.Table.TableName,
                CodeColumnName = nameof(ticket_form_tab_write_ticket_rule_code),
                CodeEntityId = id
            });
        }
    }
}
