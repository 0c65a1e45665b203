/*
 * Models a ticket_form_block row: a block that belongs to a ticket form and a tab, and that may
 * sit inside another block through ticket_form_block_ticket_form_block_id. Its columns live in the
 * base model's hash-keyed store and are exposed as typed properties. Explicit IFormBlock members
 * let generic form code read the block's id, parents, name, title, flags and order. They also
 * fetch the parent block and tab from the services' cached data and return read and write rules
 * parsed from the stored rule code. TicketFormBlockTable registers the same columns.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using System.Linq;

namespace ALVITIA.Models
{
	/// <summary>
	/// Ticket form block<br />
	/// Row inside ticket form tab. Form items can be nested
	/// </summary>
	[Table("ticket_form_block")]
	public sealed class TicketFormBlockModel : Model<TicketFormBlockTable>, IFormBlock
	{
		public TicketFormBlockModel(ModelParameters parameters) : base(parameters)
		{
		}

		private TicketFormBlockModel() : base(new ModelParameters { Mode = ModelCreationMode.Blank })
		{
		}
		/// <summary>
		/// Json.NET entry point: only server_id and id are arguments, in JsonSource mode, and the
		/// remaining fields are filled through the setters.
		/// </summary>
		[JsonConstructor]
		private TicketFormBlockModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
		{
			Mode = ModelCreationMode.JsonSource,
			server_id = server_id,
			id = id
		})
		{
		}

		/// <summary>
		/// Returns the owning form, or null when GetRelated yields null or nothing. The tab and
		/// parent-block getters below work the same way.
		/// </summary>
		public TicketFormModel GetTicketForm()
		{
			var result = GetRelated<TicketFormModel>(ticket_form_block_ticket_form_id);
			if (result == null)
			{
				return null;
			}

			return result.FirstOrDefault();
		}

		public TicketFormTabModel GetTicketFormTab()
		{
			var result = GetRelated<TicketFormTabModel>(ticket_form_block_ticket_form_tab_id);
			if (result == null)
			{
				return null;
			}

			return result.FirstOrDefault();
		}

		/// <summary>
		/// Resolves ticket_form_block_ticket_form_block_id against this same model type, giving the
		/// block this one is nested in.
		/// </summary>
		public TicketFormBlockModel GetTicketFormBlock()
		{
			var result = GetRelated<TicketFormBlockModel>(ticket_form_block_ticket_form_block_id);
			if (result == null)
			{
				return null;
			}

			return result.FirstOrDefault();
		}
		/// <summary>
		/// Stored as uint and serialized through UnsignedIntConverter; IFormBlock exposes it
		/// unchanged as form_block_has_border.
		/// </summary>
		[Column("ticket_form_block_has_border")]
		[JsonProperty("ticket_form_block_has_border")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint ticket_form_block_has_border
		{
			get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-5551562972229885027L))); }
			set { SetPropertyValue<uint>(unchecked((PropertyNameHash)(-5551562972229885027L)), value); }
		}
		[Column("ticket_form_block_name")]
		[JsonProperty("ticket_form_block_name")]
		public string ticket_form_block_name
		{
			get { return GetPropertyValue<string>((PropertyNameHash)8525337008042853552L) ?? string.Empty; }
			set { SetPropertyValue<string>((PropertyNameHash)8525337008042853552L, value); }
		}
		/// <summary>
		/// Position among form items; IFormItem.form_item_order reads it as long.
		/// </summary>
		[Column("ticket_form_block_order")]
		[JsonProperty("ticket_form_block_order")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint ticket_form_block_order
		{
			get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-3139684041805793323L))); }
			set { SetPropertyValue<uint>(unchecked((PropertyNameHash)(-3139684041805793323L)), value); }
		}
		/// <summary>
		/// Holds the rule source text. GetReadRule parses it and treats text without code as no
		/// rule.
		/// </summary>
		[Column("ticket_form_block_read_ticket_rule_code")]
		[JsonProperty("ticket_form_block_read_ticket_rule_code")]
		public string ticket_form_block_read_ticket_rule_code
		{
			get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-6117507583044893008L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-6117507583044893008L)), value); }
		}
		[Column("ticket_form_block_show_title")]
		[JsonProperty("ticket_form_block_show_title")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint ticket_form_block_show_title
		{
			get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-5682163501055617011L))); }
			set { SetPropertyValue<uint>(unchecked((PropertyNameHash)(-5682163501055617011L)), value); }
		}
		[Column("ticket_form_block_ticket_form_block_id")]
		[JsonProperty("ticket_form_block_ticket_form_block_id")]
		public RowIdentifier ticket_form_block_ticket_form_block_id
		{
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)8381090876432084159L); }
			set { SetPropertyValue<RowIdentifier>((PropertyNameHash)8381090876432084159L, value); }
		}
		[Column("ticket_form_block_ticket_form_id")]
		[JsonProperty("ticket_form_block_ticket_form_id")]
		public RowIdentifier ticket_form_block_ticket_form_id
		{
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)2225892514205164311L); }
			set { SetPropertyValue<RowIdentifier>((PropertyNameHash)2225892514205164311L, value); }
		}
		[Column("ticket_form_block_ticket_form_tab_id")]
		[JsonProperty("ticket_form_block_ticket_form_tab_id")]
		public RowIdentifier ticket_form_block_ticket_form_tab_id
		{
			get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8371145177532269518L))); }
			set { SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8371145177532269518L)), value); }
		}
		[Column("ticket_form_block_title")]
		[JsonProperty("ticket_form_block_title")]
		public string ticket_form_block_title
		{
			get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-4563374397884020066L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-4563374397884020066L)), value); }
		}
		[Column("ticket_form_block_write_ticket_rule_code")]
		[JsonProperty("ticket_form_block_write_ticket_rule_code")]
		public string ticket_form_block_write_ticket_rule_code
		{
			get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-6538716173421076872L))) ?? string.Empty; }
			set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-6538716173421076872L)), value); }
		}

		/// <summary>
		/// These explicit IFormBlock members only rename columns: the block's own id and its parent
		/// block and tab ids.
		/// </summary>
		RowIdentifier IFormBlock.form_block_id { get { return id; } }
		RowIdentifier IFormBlock.form_block_parent_block_id { get { return ticket_form_block_ticket_form_block_id; } }
		RowIdentifier IFormBlock.form_block_parent_tab_id { get { return ticket_form_block_ticket_form_tab_id; } }
		string IFormBlock.form_block_name { get { return ticket_form_block_name; } }
		string IFormBlock.form_block_title { get { return ticket_form_block_title; } }
		uint IFormBlock.form_block_show_title { get { return ticket_form_block_show_title; } }
		uint IFormBlock.form_block_has_border { get { return ticket_form_block_has_border; } }
		/// <summary>
		/// Order is declared on IFormItem, and the uint column converts to long without loss.
		/// </summary>
		long IFormItem.form_item_order { get { return ticket_form_block_order; } }

		/// <summary>
		/// Fetches the parent block from TicketFormBlockService's cached data by server_id and
		/// parent id, unlike GetTicketFormBlock, which goes through GetRelated.
		/// </summary>
		IFormBlock IFormBlock.GetParentBlock()
		{
			return _wrapper.Get<TicketFormBlockService>().CachedData
				.GetById(server_id, ticket_form_block_ticket_form_block_id);
		}
		/// <summary>
		/// Same cached lookup for the parent tab, through TicketFormTabService.
		/// </summary>
		IFormTab IFormBlock.GetParentTab()
		{
			return _wrapper.Get<TicketFormTabService>().CachedData
				.GetById(server_id, ticket_form_block_ticket_form_tab_id);
		}
		/// <summary>
		/// Returns null when ExpressionHelper.IsThereCode finds no code in the read rule text, so
		/// an empty column means no rule. Otherwise an ExpressionSource records the table, column
		/// and row id the code came from, and TicketRuleContext.ParseCode builds the expression.
		/// </summary>
		IExpression IFormBlock.GetReadRule()
		{
			if (!ALVITIA.Expressions.ExpressionHelper.IsThereCode(ticket_form_block_read_ticket_rule_code))
			{
				return null;
			}

			var source = new ALVITIA.Expressions.ExpressionSource()
			{
				CodeTableName = Table.TableName,
				CodeColumnName = "ticket_form_block_read_ticket_rule_code",
				CodeEntityId = id,
			};

			return TicketRuleContext.ParseCode(_wrapper, ticket_form_block_read_ticket_rule_code, source);
		}
		/// <summary>
		/// Mirror of GetReadRule for the write rule column. Each call parses the code again, since
		/// nothing is kept here between calls.
		/// </summary>
		IExpression IFormBlock.GetWriteRule()
		{
			if (!ALVITIA.Expressions.ExpressionHelper.IsThereCode(ticket_form_block_write_ticket_rule_code))
			{
				return null;
			}

			var source = new ALVITIA.Expressions.ExpressionSource()
			{
				CodeTableName = Table.TableName,
				CodeColumnName = "ticket_form_block_write_ticket_rule_code",
				CodeEntityId = id,
			};

			return TicketRuleContext.ParseCode(_wrapper, ticket_form_block_write_ticket_rule_code, source);
		}
	}
	
	/// <summary>
	/// One mapping per TicketFormBlockModel property, with matching column name and type.
	/// </summary>
	public sealed class TicketFormBlockTable : Table
	{
		public TicketFormBlockTable() : base("ticket_form_block", typeof(TicketFormBlockModel))
		{
			AddMapping("ticket_form_block_has_border", typeof(uint));
			AddMapping("ticket_form_block_name", typeof(string));
			AddMapping("ticket_form_block_order", typeof(uint));
			AddMapping("ticket_form_block_read_ticket_rule_code", typeof(string));
			AddMapping("ticket_form_block_show_title", typeof(uint));
			AddMapping("ticket_form_block_ticket_form_block_id", typeof(RowIdentifier));
			AddMapping("ticket_form_block_ticket_form_id", typeof(RowIdentifier));
			AddMapping("ticket_form_block_ticket_form_tab_id", typeof(RowIdentifier));
			AddMapping("ticket_form_block_title", typeof(string));
			AddMapping("ticket_form_block_write_ticket_rule_code", typeof(string));
		}
	}
}
