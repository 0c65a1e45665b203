/*
 * Represents one block of a request form, a row of request_form_block, and exposes it as an
 * IFormBlock for shared form code. A block belongs to a form and may sit inside a tab and inside
 * another block, linked by row ids. Columns are held through the base Model's property accessors.
 * The typed Get* methods resolve links through GetRelated, while the interface's parent lookups
 * read the cached data of RequestFormBlockService and RequestFormTabService instead. Read and
 * write rule code is parsed into expressions each time a rule is requested.
 */
using ALVITIA.Expressions;
using ALVITIA.Framework;
using ALVITIA.DatabaseSchema;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using System.Linq;
using static ALVITIA.Retail.RuleFunctions;

namespace ALVITIA.Models
{
    /// <summary>
    /// Defines a block in a request form.
    /// </summary>
    [Table("request_form_block")]
    public sealed class RequestFormBlockModel : Model<RequestFormBlockTable>, IFormBlock
	{
        public RequestFormBlockModel(ModelParameters parameters) : base(parameters) { }

        /// <summary>
        /// Used by Newtonsoft.Json when deserializing; it builds a Load-mode model from server_id
        /// and id only.
        /// </summary>
        [JsonConstructor]
        private RequestFormBlockModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
        {
            Mode = ModelCreationMode.Load,
            server_id = server_id,
            id = id
        })
        {

        }

        private RequestFormBlockModel() : base(new ModelParameters { Mode = ModelCreationMode.Create }) { }

        public RequestFormModel GetRequestForm()
        {
            // Each Get* method passes on a null from GetRelated and otherwise returns the first
            // related row, or null when none exists.
            var result = GetRelated<RequestFormModel>( request_form_block_request_form_id);
            if (result == null)
                return null;
            return result.FirstOrDefault();
        }

        public RequestFormTabModel GetRequestFormTab()
        {
            var result = GetRelated<RequestFormTabModel>( request_form_block_request_form_tab_id);
            if (result == null)
                return null;
            return result.FirstOrDefault();
        }

        public RequestFormBlockModel GetRequestFormBlock()
        {
            // The link points at this same table, so blocks can nest; following it repeatedly
            // walks up the chain of enclosing blocks.
            var result = GetRelated<RequestFormBlockModel>( request_form_block_request_form_block_id);
            if (result == null)
                return null;
            return result.FirstOrDefault();
        }
		#region properties

		/// <summary>
		/// has_border and show_title are stored as uint values rather than bools, and
		/// UnsignedIntConverter handles their JSON form.
		/// </summary>
		[JsonConverter(typeof(UnsignedIntConverter))]
		[Column("request_form_block_has_border")]
		[JsonProperty("request_form_block_has_border")]
		public uint request_form_block_has_border
		{
			get => GetPropertyValue<uint>();
			set => SetPropertyValue(value);
		}
		[Column("request_form_block_name")]
		[JsonProperty("request_form_block_name")]
		public string request_form_block_name
		{
			get => GetPropertyValue<string>() ?? string.Empty;
			set => SetPropertyValue(value);
		}
		[JsonConverter(typeof(UnsignedIntConverter))]
		[Column("request_form_block_order")]
		[JsonProperty("request_form_block_order")]
		public uint request_form_block_order
		{
			get => GetPropertyValue<uint>();
			set => SetPropertyValue(value);
		}
		/// <summary>
		/// Rule code is kept as text. When ExpressionHelper.IsThereCode rejects it, GetReadRule
		/// returns null instead of parsing.
		/// </summary>
		[Column("request_form_block_read_request_rule_code")]
		[JsonProperty("request_form_block_read_request_rule_code")]
		public string request_form_block_read_request_rule_code
		{
			get => GetPropertyValue<string>() ?? string.Empty;
			set => SetPropertyValue(value);
		}
		[Column("request_form_block_request_form_block_id")]
		[JsonProperty("request_form_block_request_form_block_id")]
		public RowIdentifier request_form_block_request_form_block_id
		{
			get => GetPropertyValue<RowIdentifier>();
			set => SetPropertyValue(value);
		}
		[Column("request_form_block_request_form_id")]
		[JsonProperty("request_form_block_request_form_id")]
		public RowIdentifier request_form_block_request_form_id
		{
			get => GetPropertyValue<RowIdentifier>();
			set => SetPropertyValue(value);
		}
		[Column("request_form_block_request_form_tab_id")]
		[JsonProperty("request_form_block_request_form_tab_id")]
		public RowIdentifier request_form_block_request_form_tab_id
		{
			get => GetPropertyValue<RowIdentifier>();
			set => SetPropertyValue(value);
		}
		[JsonConverter(typeof(UnsignedIntConverter))]
		[Column("request_form_block_show_title")]
		[JsonProperty("request_form_block_show_title")]
		public uint request_form_block_show_title
		{
			get => GetPropertyValue<uint>();
			set => SetPropertyValue(value);
		}
		[Column("request_form_block_title")]
		[JsonProperty("request_form_block_title")]
		public string request_form_block_title
		{
			get => GetPropertyValue<string>() ?? string.Empty;
			set => SetPropertyValue(value);
		}
		[Column("request_form_block_write_request_rule_code")]
		[JsonProperty("request_form_block_write_request_rule_code")]
		public string request_form_block_write_request_rule_code
		{
			get => GetPropertyValue<string>() ?? string.Empty;
			set => SetPropertyValue(value);
		}

        #endregion properties

        #region IFormBlock
        /// <summary>
        /// The interface's id is this row's own id, and its parent ids map to the nested-block and
        /// tab link columns.
        /// </summary>
        RowIdentifier IFormBlock.form_block_id => id;
        RowIdentifier IFormBlock.form_block_parent_block_id => request_form_block_request_form_block_id;
        RowIdentifier IFormBlock.form_block_parent_tab_id => request_form_block_request_form_tab_id;
        string IFormBlock.form_block_name => request_form_block_name;
        string IFormBlock.form_block_title => request_form_block_title;
        uint IFormBlock.form_block_show_title => request_form_block_show_title;
        uint IFormBlock.form_block_has_border => request_form_block_has_border;
        /// <summary>
        /// The uint order widens to long for IFormItem, so every stored value fits without loss.
        /// </summary>
        long IFormItem.form_item_order => request_form_block_order;

        /// <summary>
        /// Looked up in the service's cached data by this model's server_id and the parent id, not
        /// through GetRelated as GetRequestFormBlock does.
        /// </summary>
        IFormBlock IFormBlock.GetParentBlock() => _wrapper.Get<RequestFormBlockService>().CachedData.GetById(this.server_id, this.request_form_block_request_form_block_id);
        IFormTab IFormBlock.GetParentTab() => _wrapper.Get<RequestFormTabService>().CachedData.GetById(this.server_id, this.request_form_block_request_form_tab_id);

        IExpression IFormBlock.GetReadRule()
        {
            // Without code there is no rule, so null is returned and nothing is parsed.
            if (!ExpressionHelper.IsThereCode(request_form_block_read_request_rule_code))
                return null;

            // The ExpressionSource records the table, column name and row id the code came from,
            // tying the parsed expression to this block's read rule column. The code is parsed
            // again on every call.
            return RequestRuleContext.ParseCode(_wrapper, request_form_block_read_request_rule_code, new ExpressionSource
            {
                CodeTableName = this.Table.TableName,
                CodeColumnName = nameof(request_form_block_read_request_rule_code),
                CodeEntityId = this.id
            });
        }

        IExpression IFormBlock.GetWriteRule()
        {
            if (!ExpressionHelper.IsThereCode(request_form_block_write_request_rule_code))
                return null;

            // Same as the read rule, but the write rule column is named as the source.
            return RequestRuleContext.ParseCode(_wrapper, request_form_block_write_request_rule_code, new ExpressionSource
            {
                CodeTableName = this.Table.TableName,
                CodeColumnName = nameof(request_form_block_write_request_rule_code),
                CodeEntityId = this.id
            });
        }
        #endregion    

    } // class RequestFormBlockModel
} // namespace ALVITIA.Models
