/*
 * Maps rows of the ticket_status table onto a model and exposes them to the form layer through
 * IFormEntityStatus. Each column is a property that reads and writes the base Model's storage
 * under a fixed PropertyNameHash, and string getters turn a stored null into an empty string.
 * Related rows for the issue type and the form are found through GetRelated by their stored
 * RowIdentifier, while GetEntityType reads the issue type from TicketListTypeIssueService's cache.
 * Read and write rules are parsed from stored code each time they are requested. The raw
 * ticket_status_type string maps to a TicketStatusType, which in turn picks a ColorType;
 * TicketStatusTable registers the matching columns.
 */
using System;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Serialization;
using ALVITIA.Services;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	/// <summary>
	/// The table name in this attribute is the same one TicketStatusTable passes to its base
	/// constructor, so the model and its schema refer to the same table.
	/// </summary>
	[Serializable, Table("ticket_status")]
	public sealed class TicketStatusModel
		: Model<TicketStatusTable>, IFormEntityStatus
	{
		/// <summary>
		/// The normal way to create the model, where all state lives in the base Model built from
		/// the caller's parameters. The private constructors below differ only in the Mode they
		/// set, and the JSON one also carries over the server_id and id read from the payload.
		/// </summary>
		public TicketStatusModel(ModelParameters parameters)
			: base(parameters)
		{}

		#region Private Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Model"/> class for mock creation.
		/// </summary>
		private TicketStatusModel()
			: base(new ModelParameters { Mode = ModelCreationMode.Mock})
		{}

		/// <summary>
		/// Called by Json conversion
		/// </summary>
		[JsonConstructor]
		private TicketStatusModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id)
			: base(new ModelParameters { Mode = ModelCreationMode.Deserialized, server_id = server_id, id = id })
		{}

		#endregion Private Constructors
			
		/// <summary>
		/// Get the related value for ticket_status_ticket_type_issue_id.
		/// </summary>
		public TicketListTypeIssueModel GetTicketListTypeIssue()
		{
			// Both a null result and an empty sequence end as null, so callers must null-check the
			// returned model. If several rows match, only the first one is returned.
			var models = GetRelated<TicketListTypeIssueModel>(ticket_status_ticket_type_issue_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}

		/// <summary>
		/// Get the related value for ticket_status_ticket_form_id.
		/// </summary>
		public TicketFormModel GetTicketForm()
		{
			// Uses the same null and first-match handling as GetTicketListTypeIssue, keyed by the
			// form id column instead.
			var models = GetRelated<TicketFormModel>(ticket_status_ticket_form_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}

		/// <summary>
		/// Property "ticket_status_is_actions_editable".
		/// </summary>
		[Column("ticket_status_is_actions_editable")]
		[JsonProperty("ticket_status_is_actions_editable")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public new UInt32 ticket_status_is_actions_editable
		{
			// The value is kept in the base model under this hash, not under the column name, so
			// the getter and setter must use the same constant or reads will miss what was
			// written. The flag is a UInt32, and the converter attribute handles its JSON form.
			get { return GetPropertyValue<UInt32>((PropertyNameHash) 1430134289019021094); }
			set { SetPropertyValue<UInt32>((PropertyNameHash) 1430134289019021094, value); }
		}

		/// <summary>
		/// Property "ticket_status_is_first_status".
		/// </summary>
		[Column("ticket_status_is_first_status")]
		[JsonProperty("ticket_status_is_first_status")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public new UInt32 ticket_status_is_first_status
		{
			get { return GetPropertyValue<UInt32>((PropertyNameHash)(-2463627129290656130)); }
			set { SetPropertyValue<UInt32>((PropertyNameHash)(-2463627129290656130), value); }
		}

		/// <summary>
		/// Property "ticket_status_is_todo_code".
		/// </summary>
		[Column("ticket_status_is_todo_code")]
		[JsonProperty("ticket_status_is_todo_code")]
		public new String ticket_status_is_todo_code
		{
			// A missing value reads as string.Empty, not null, so callers can use string methods
			// on it directly. The setter still stores whatever it is given, including null.
			get { return GetPropertyValue<String>((PropertyNameHash) 8886779305498164109) ?? string.Empty; }
			set { SetPropertyValue<String>((PropertyNameHash) 8886779305498164109, value); }
		}
		/// <summary>
		/// Property "ticket_status_name".
		/// </summary>
		[Column("ticket_status_name")]
		[JsonProperty("ticket_status_name")]
		public new String ticket_status_name
		{
			get { return GetPropertyValue<String>((PropertyNameHash)(-7693201193486454188)) ?? string.Empty; }
			set { SetPropertyValue<String>((PropertyNameHash)(-7693201193486454188), value); }
		}

		/// <summary>
		/// Property "ticket_status_read_ticket_rule_code".
		/// </summary>
		[Column("ticket_status_read_ticket_rule_code")]
		[JsonProperty("ticket_status_read_ticket_rule_code")]
		public new String ticket_status_read_ticket_rule_code
		{
			get { return GetPropertyValue<String>((PropertyNameHash)(-945001113757208534)) ?? string.Empty; }
			set { SetPropertyValue<String>((PropertyNameHash)(-945001113757208534), value); }
		}
		/// <summary>
		/// Property "ticket_status_ticket_form_id".
		/// </summary>
		[Column("ticket_status_ticket_form_id")]
		[JsonProperty("ticket_status_ticket_form_id")]
		public new RowIdentifier ticket_status_ticket_form_id
		{
			// GetTicketForm passes this id to GetRelated. Unlike the string properties, it has no
			// fallback value.
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash) 6191863408208791654); }
			set { SetPropertyValue<RowIdentifier>((PropertyNameHash) 6191863408208791654, value); }
		}
		/// <summary>
		/// Property "ticket_status_ticket_type_issue_id".
		/// </summary>
		[Column("ticket_status_ticket_type_issue_id")]
		[JsonProperty("ticket_status_ticket_type_issue_id")]
		public new RowIdentifier ticket_status_ticket_type_issue_id
		{
			// This id feeds two lookups: GetTicketListTypeIssue through GetRelated, and
			// IFormEntityStatus.GetEntityType through the service cache. Changing it affects both.
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)(-5531797861291694036)); }
			set { SetPropertyValue<RowIdentifier>((PropertyNameHash)(-5531797861291694036), value); }
		}
		/// <summary>
		/// Property "ticket_status_title".
		/// </summary>
		[Column("ticket_status_title")]
		[JsonProperty("ticket_status_title")]
		public new String ticket_status_title
		{
			get { return GetPropertyValue<String>((PropertyNameHash)(-6032637806998171385)) ?? string.Empty; }
			set { SetPropertyValue<String>((PropertyNameHash)(-6032637806998171385), value); }
		}

		/// <summary>
		/// Property "ticket_status_title_ticket_rule_code".
		/// </summary>
		[Column("ticket_status_title_ticket_rule_code")]
		[JsonProperty("ticket_status_title_ticket_rule_code")]
		public new String ticket_status_title_ticket_rule_code
		{
			get { return GetPropertyValue<String>((PropertyNameHash)(-6691019815547161708)) ?? string.Empty; }
			set { SetPropertyValue<String>((PropertyNameHash)(-6691019815547161708), value); }
		}

		/// <summary>
		/// Property "ticket_status_type".
		/// </summary>
		[Column("ticket_status_type")]
		[JsonProperty("ticket_status_type")]
		public new String ticket_status_type
		{
			get { return GetPropertyValue<String>((PropertyNameHash) 7517600597169069297) ?? string.Empty; }
			set { SetPropertyValue<String>((PropertyNameHash) 7517600597169069297, value); }
		}
		/// <summary>
		/// Property "ticket_status_visible_in_app_code".
		/// </summary>
		[Column("ticket_status_visible_in_app_code")]
		[JsonProperty("ticket_status_visible_in_app_code")]
		public new String ticket_status_visible_in_app_code
		{
			get { return GetPropertyValue<String>((PropertyNameHash)(-8241449730658996806)) ?? string.Empty; }
			set { SetPropertyValue<String>((PropertyNameHash)(-8241449730658996806), value); }
		}

		/// <summary>
		/// Property "ticket_status_write_ticket_rule_code".
		/// </summary>
		[Column("ticket_status_write_ticket_rule_code")]
		[JsonProperty("ticket_status_write_ticket_rule_code")]
		public new String ticket_status_write_ticket_rule_code
		{
			get { return GetPropertyValue<String>((PropertyNameHash) 4028216460651341947) ?? string.Empty; }
			set { SetPropertyValue<String>((PropertyNameHash) 4028216460651341947, value); }
		}

		/// <summary>
		/// The form layer identifies a status by this model's own row id.
		/// </summary>
		RowIdentifier IFormEntityStatus.form_entity_status_id => id;

		IFormEntityType IFormEntityStatus.GetEntityType()
		{
			// This looks up the issue type in the service's cached data by server_id and the
			// stored issue-type id, instead of going through GetRelated as GetTicketListTypeIssue
			// does. Whatever GetById returns is handed back as an IFormEntityType.
			return _wrapper.Get<TicketListTypeIssueService>().CachedData.GetById(server_id, ticket_status_ticket_type_issue_id);
		}

		IExpression IFormEntityStatus.GetReadRule()
		{
			// With no code stored, the method returns null, so callers treat null as having no
			// read rule. The ExpressionSource records where the code came from: this table, the
			// read column and this row's id. The column-name string is written out by hand and
			// must be kept in step if the column is renamed.
			if (ticket_status_read_ticket_rule_code.IsThereCode() == false) return null;
			return TicketRuleContext.ParseCode(_wrapper, ticket_status_read_ticket_rule_code, new ExpressionSource
				{
					CodeTableName = Table.TableName,
					CodeColumnName = "ticket_status_read_ticket_rule_code",
					CodeEntityId = id
				});
		}

		IExpression IFormEntityStatus.GetWriteRule()
		{
			// Same pattern as GetReadRule, but for the write column. Null again means no rule.
			if (ticket_status_write_ticket_rule_code.IsThereCode() == false) return null;
			return TicketRuleContext.ParseCode(_wrapper, ticket_status_write_ticket_rule_code, new ExpressionSource
				{ 
					CodeTableName = Table.TableName, 
					CodeColumnName = "ticket_status_write_ticket_rule_code",
					CodeEntityId = id
				});
		}

		/// <summary>
		/// Converts the stored text to an enum value, so callers compare enums instead of strings.
		/// </summary>
		public TicketStatusType Type
		{
			get
			{
				// Matching is exact and case-sensitive. Any other value, including the empty
				// string the getter returns when nothing is stored, falls through to OPEN. For
				// example, "closed" in lower case yields OPEN, not CLOSED.
				switch (ticket_status_type)
				{
					case "OPEN":
						return TicketStatusType.OPEN;
					case "PROGRESS":
						return TicketStatusType.PROGRESS;
					case "REOPENED":
						return TicketStatusType.REOPENED;
					case "RESOLVED":
						return TicketStatusType.RESOLVED;
					case "CLOSED":
						return TicketStatusType.CLOSED;
					case "DECLINED":
						return TicketStatusType.DECLINED;
					default:
						return TicketStatusType.OPEN;
				}
			}
		}

		public ColorType ColorType
		{
			get
			{
				// The colour follows the mapped Type, not the raw string. OPEN and REOPENED share
				// SecondaryFurthermost; PROGRESS, RESOLVED and CLOSED share Primary; DECLINED gets
				// Warning. So an unrecognised stored value, which Type maps to OPEN, shows as
				// SecondaryFurthermost.
				switch (Type)
				{
					case TicketStatusType.OPEN:
						return ColorType.SecondaryFurthermost;
					case TicketStatusType.PROGRESS:
						return ColorType.Primary;
					case TicketStatusType.REOPENED:
						return ColorType.SecondaryFurthermost;
					case TicketStatusType.RESOLVED:
						return ColorType.Primary;
					case TicketStatusType.CLOSED:
						return ColorType.Primary;
					case TicketStatusType.DECLINED:
						return ColorType.Warning;
					default:
						return ColorType.SecondaryFurthermost;
				}
			}
		}
	}

	/// <summary>
	/// Registers the same twelve columns that TicketStatusModel exposes as properties. Each
	/// registered type matches its property: uint for the flags, RowIdentifier for the two foreign
	/// ids, and string for the rest.
	/// </summary>
	public sealed class TicketStatusTable:
		Table
	{
		public TicketStatusTable()
			: base("ticket_status", typeof(TicketStatusModel))
		{
			// These names must match the Column attributes on the model properties, because the
			// two classes are linked only by those strings.
			AddMapping("ticket_status_is_actions_editable", typeof(uint));
			AddMapping("ticket_status_is_first_status", typeof(uint));
			AddMapping("ticket_status_is_todo_code", typeof(string));
			AddMapping("ticket_status_name", typeof(string));
			AddMapping("ticket_status_read_ticket_rule_code", typeof(string));
			AddMapping("ticket_status_ticket_form_id", typeof(RowIdentifier));
			AddMapping("ticket_status_ticket_type_issue_id", typeof(RowIdentifier));
			AddMapping("ticket_status_title", typeof(string));
			AddMapping("ticket_status_title_ticket_rule_code", typeof(string));
			AddMapping("ticket_status_type", typeof(string));
			AddMapping("ticket_status_visible_in_app_code", typeof(string));
			AddMapping("ticket_status_write_ticket_rule_code", typeof(string));
		}
	}
}
