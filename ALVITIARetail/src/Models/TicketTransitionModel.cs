/*
 * Maps rows of the ticket_transition table onto a model. Each row links one source status id to
 * two target status ids, marked ok and notok, and adds display text and a use rule. Columns are
 * stored through hashed base-model properties, in the same way as TicketStatusModel. GetStatusTo
 * loads the ok target status through TicketStatusService. GetButtonText and GetConfirmText both
 * build on GetStatusTo, preferring the transition's own text and otherwise falling back to the
 * target status title. GetUseRule parses the stored rule code each time it is called, and
 * TicketTransitionTable registers the matching columns.
 */
using System;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Retail;
using ALVITIA.Serialization;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	/// <summary>
	/// The table name in this attribute matches the one TicketTransitionTable passes to its base
	/// constructor.
	/// </summary>
	[Serializable, Table("ticket_transition")]
	public sealed class TicketTransitionModel
		: Model<TicketTransitionTable>
	{
		/// <summary>
		/// The normal way to create the model. The private constructors below exist for mock
		/// creation and for JSON, where server_id and id come from the payload.
		/// </summary>
		public TicketTransitionModel(ModelParameters parameters)
			: base(parameters)
		{}

		#region Private Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Model"/> class for mock creation.
		/// </summary>
		private TicketTransitionModel()
			: base(new ModelParameters { Mode = ModelCreationMode.Mock})
		{}

		/// <summary>
		/// Called by Json conversion
		/// </summary>
		[JsonConstructor]
		private TicketTransitionModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id)
			: base(new ModelParameters { Mode = ModelCreationMode.Deserialized, server_id = server_id, id = id })
		{}

		#endregion Private Constructors
			
		/// <summary>
		/// Get the related value for ticket_transition_ticket_type_issue_id.
		/// </summary>
		public TicketListTypeIssueModel GetTicketListTypeIssue()
		{
			// A null result or an empty sequence both give null, and only the first match is kept
			// when several rows match.
			var models = GetRelated<TicketListTypeIssueModel>(ticket_transition_ticket_type_issue_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}

		/// <summary>
		/// Get the related value for ticket_transition_ticket_form_id.
		/// </summary>
		public TicketFormModel GetTicketForm()
		{
			// Uses the same null and first-match handling, keyed by the transition's form id.
			var models = GetRelated<TicketFormModel>(ticket_transition_ticket_form_id);
			if (models == null) return null;
			return models.FirstOrDefault();
		}

		/// <summary>
		/// Property "ticket_transition_affects_entire_group".
		/// </summary>
		[Column("ticket_transition_affects_entire_group")]
		[JsonProperty("ticket_transition_affects_entire_group")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public new UInt32 ticket_transition_affects_entire_group
		{
			// Flags are stored as UInt32 under their own hash constant, which the getter and
			// setter must share. The converter attribute handles their JSON form.
			get { return GetPropertyValue<UInt32>((PropertyNameHash) 4749106373636923994); }
			set { SetPropertyValue<UInt32>((PropertyNameHash) 4749106373636923994, value); }
		}
		/// <summary>
		/// Property "ticket_transition_approval_email".
		/// </summary>
		[Column("ticket_transition_approval_email")]
		[JsonProperty("ticket_transition_approval_email")]
		public new String ticket_transition_approval_email
		{
			// Like every string column in this class, a missing value reads as string.Empty rather
			// than null.
			get { return GetPropertyValue<String>((PropertyNameHash) 4870532327844547678) ?? string.Empty; }
			set { SetPropertyValue<String>((PropertyNameHash) 4870532327844547678, value); }
		}

		/// <summary>
		/// Property "ticket_transition_approval_view".
		/// </summary>
		[Column("ticket_transition_approval_view")]
		[JsonProperty("ticket_transition_approval_view")]
		public new String ticket_transition_approval_view
		{
			get { return GetPropertyValue<String>((PropertyNameHash)(-1577970981650781079)) ?? string.Empty; }
			set { SetPropertyValue<String>((PropertyNameHash)(-1577970981650781079), value); }
		}

		/// <summary>
		/// Property "ticket_transition_button_text".
		/// </summary>
		[Column("ticket_transition_button_text")]
		[JsonProperty("ticket_transition_button_text")]
		public new String ticket_transition_button_text
		{
			// GetButtonText reads this first. An empty value here makes the button fall back to
			// the target status title.
			get { return GetPropertyValue<String>((PropertyNameHash) 1503905334339188915) ?? string.Empty; }
			set { SetPropertyValue<String>((PropertyNameHash) 1503905334339188915, value); }
		}

		/// <summary>
		/// Property "ticket_transition_confirm_text".
		/// </summary>
		[Column("ticket_transition_confirm_text")]
		[JsonProperty("ticket_transition_confirm_text")]
		public new String ticket_transition_confirm_text
		{
			// GetConfirmText reads this first. An empty value makes it build a translated prompt
			// instead.
			get { return GetPropertyValue<String>((PropertyNameHash)(-3500810020435418163)) ?? string.Empty; }
			set { SetPropertyValue<String>((PropertyNameHash)(-3500810020435418163), value); }
		}

		/// <summary>
		/// Property "ticket_transition_source_ticket_status_id".
		/// </summary>
		[Column("ticket_transition_source_ticket_status_id")]
		[JsonProperty("ticket_transition_source_ticket_status_id")]
		public new RowIdentifier ticket_transition_source_ticket_status_id
		{
			// Holds the source status id. GetStatusTo does not read this id; it follows only the
			// _ok target.
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash) 7664695550562298920); }
			set { SetPropertyValue<RowIdentifier>((PropertyNameHash) 7664695550562298920, value); }
		}
		/// <summary>
		/// Property "ticket_transition_target_ticket_status_id_notok".
		/// </summary>
		[Column("ticket_transition_target_ticket_status_id_notok")]
		[JsonProperty("ticket_transition_target_ticket_status_id_notok")]
		public new RowIdentifier ticket_transition_target_ticket_status_id_notok
		{
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)(-2318889670753438778)); }
			set { SetPropertyValue<RowIdentifier>((PropertyNameHash)(-2318889670753438778), value); }
		}
		/// <summary>
		/// Property "ticket_transition_target_ticket_status_id_ok".
		/// </summary>
		[Column("ticket_transition_target_ticket_status_id_ok")]
		[JsonProperty("ticket_transition_target_ticket_status_id_ok")]
		public new RowIdentifier ticket_transition_target_ticket_status_id_ok
		{
			// This is the id GetStatusTo resolves, so both text helpers depend on it pointing to
			// an existing status.
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash) 519159198372549076); }
			set { SetPropertyValue<RowIdentifier>((PropertyNameHash) 519159198372549076, value); }
		}
		/// <summary>
		/// Property "ticket_transition_ticket_form_id".
		/// </summary>
		[Column("ticket_transition_ticket_form_id")]
		[JsonProperty("ticket_transition_ticket_form_id")]
		public new RowIdentifier ticket_transition_ticket_form_id
		{
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash) 9104164122989982107); }
			set { SetPropertyValue<RowIdentifier>((PropertyNameHash) 9104164122989982107, value); }
		}
		/// <summary>
		/// Property "ticket_transition_ticket_type_issue_id".
		/// </summary>
		[Column("ticket_transition_ticket_type_issue_id")]
		[JsonProperty("ticket_transition_ticket_type_issue_id")]
		public new RowIdentifier ticket_transition_ticket_type_issue_id
		{
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)(-484509318105758879)); }
			set { SetPropertyValue<RowIdentifier>((PropertyNameHash)(-484509318105758879), value); }
		}
		/// <summary>
		/// Property "ticket_transition_type".
		/// </summary>
		[Column("ticket_transition_type")]
		[JsonProperty("ticket_transition_type")]
		public new String ticket_transition_type
		{
			get { return GetPropertyValue<String>((PropertyNameHash) 2510154692134831722) ?? string.Empty; }
			set { SetPropertyValue<String>((PropertyNameHash) 2510154692134831722, value); }
		}

		/// <summary>
		/// Property "ticket_transition_use_in_app".
		/// </summary>
		[Column("ticket_transition_use_in_app")]
		[JsonProperty("ticket_transition_use_in_app")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public new UInt32 ticket_transition_use_in_app
		{
			get { return GetPropertyValue<UInt32>((PropertyNameHash)(-1658208150725247442)); }
			set { SetPropertyValue<UInt32>((PropertyNameHash)(-1658208150725247442), value); }
		}

		/// <summary>
		/// Property "ticket_transition_use_required_checks".
		/// </summary>
		[Column("ticket_transition_use_required_checks")]
		[JsonProperty("ticket_transition_use_required_checks")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public new UInt32 ticket_transition_use_required_checks
		{
			get { return GetPropertyValue<UInt32>((PropertyNameHash) 7394374439660059555); }
			set { SetPropertyValue<UInt32>((PropertyNameHash) 7394374439660059555, value); }
		}

		/// <summary>
		/// Property "ticket_transition_use_ticket_rule_code".
		/// </summary>
		[Column("ticket_transition_use_ticket_rule_code")]
		[JsonProperty("ticket_transition_use_ticket_rule_code")]
		public new String ticket_transition_use_ticket_rule_code
		{
			get { return GetPropertyValue<String>((PropertyNameHash) 8148206277607958089) ?? string.Empty; }
			set { SetPropertyValue<String>((PropertyNameHash) 8148206277607958089, value); }
		}

		public IExpression GetUseRule()
		{
			// With no code stored, the method returns null, which callers read as no use rule.
			// Otherwise the code is parsed with an ExpressionSource that names this table, the
			// use-rule column and this row's id. The column-name string must be kept in step with
			// the Column attribute.
			if (ticket_transition_use_ticket_rule_code.IsThereCode() == false) return null;
			return TicketRuleContext.ParseCode(_wrapper, ticket_transition_use_ticket_rule_code, new ExpressionSource
				{
					CodeTableName = Table.TableName,
					CodeColumnName = "ticket_transition_use_ticket_rule_code",
					CodeEntityId = id
				});
		}

		public TicketStatusModel GetStatusTo()
		{
			// Resolves the target through TicketStatusService by server_id and id, not through
			// GetRelated. Each call does a fresh lookup, so GetButtonText and GetConfirmText each
			// perform their own.
			return Wrapper.Get<ALVITIA.Retail.TicketStatusService>().GetById(server_id, ticket_transition_target_ticket_status_id_ok);
		}

		public string GetButtonText()
		{
			var statusTo = GetStatusTo();
			// The fallback order is the transition's own button text, then the target status
			// title, then a fixed English string ending in the target's id, with each ?? step
			// moving on when NullIfEmpty yields null. For example, empty button text and a target
			// title of "Closed" gives "Closed". statusTo is dereferenced only when the button text
			// is empty, and at that point the target status must exist.
			return ticket_transition_button_text.NullIfEmpty() ?? statusTo.ticket_status_title.NullIfEmpty() ?? $"Change status to {statusTo.id}";
		}

		public string GetConfirmText()
		{
			var statusTo = GetStatusTo();
			// Custom confirm text wins. Otherwise every "{0}" in the translated template is
			// replaced by the target status title, which is never null because its getter falls
			// back to an empty string. GetStatusTo runs in both cases, because it is called before
			// the ?? check.
			return ticket_transition_confirm_text.NullIfEmpty() ?? "#issue do you want to change status to {0} text".Translate().Replace("{0}", statusTo.ticket_status_title);
		}
	}

	/// <summary>
	/// Registers the fourteen columns that TicketTransitionModel exposes, each with a type matching
	/// its property: uint flags, RowIdentifier ids and string text.
	/// </summary>
	public sealed class TicketTransitionTable:
		Table
	{
		public TicketTransitionTable()
			: base("ticket_transition", typeof(TicketTransitionModel))
		{
			// The names must match the model's Column attributes exactly, because the two classes
			// are linked only by these strings.
			AddMapping("ticket_transition_affects_entire_group", typeof(uint));
			AddMapping("ticket_transition_approval_email", typeof(string));
			AddMapping("ticket_transition_approval_view", typeof(string));
			AddMapping("ticket_transition_button_text", typeof(string));
			AddMapping("ticket_transition_confirm_text", typeof(string));
			AddMapping("ticket_transition_source_ticket_status_id", typeof(RowIdentifier));
			AddMapping("ticket_transition_target_ticket_status_id_notok", typeof(RowIdentifier));
			AddMapping("ticket_transition_target_ticket_status_id_ok", typeof(RowIdentifier));
			AddMapping("ticket_transition_ticket_form_id", typeof(RowIdentifier));
			AddMapping("ticket_transition_ticket_type_issue_id", typeof(RowIdentifier));
			AddMapping("ticket_transition_type", typeof(string));
			AddMapping("ticket_transition_use_in_app", typeof(uint));
			AddMapping("ticket_transition_use_required_checks", typeof(uint));
			AddMapping("ticket_transition_use_ticket_rule_code", typeof(string));
		}
	}
}
