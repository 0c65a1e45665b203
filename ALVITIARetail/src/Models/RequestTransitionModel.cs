/*
 * Maps one row of the request_transition table to a model that links a source status to target
 * statuses. Its typed column properties are stored in the base model under fixed PropertyNameHash
 * keys. String columns return an empty string in place of null, and flag columns are uint values
 * serialized through UnsignedIntConverter. The helpers resolve the ok target status through
 * RequestStatusService and parse the use rule from its code column on each call. They also build
 * button and confirm texts that fall back to the target status title when their own columns are
 * empty.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;

namespace ALVITIA.Models
{
	[ALVITIA.Standard.Attributes.Table("request_transition")]
	public sealed class RequestTransitionModel : Model<RequestTransitionTable>
	{
		#region Constructors

		public RequestTransitionModel(ModelParameters parameters)
				: base(parameters)
		{ }

		private RequestTransitionModel()
				: base(new ModelParameters() { Mode = ModelCreationMode.New } )
		{ }

		/// <summary>
		/// Deserialization fixes only server_id and id through this constructor and creates the
		/// model in Existing mode. Column values then arrive through the JsonProperty setters.
		/// </summary>
		[JsonConstructor]
		private RequestTransitionModel([JsonProperty(nameof(server_id))]ServerIdentifier server_id, [JsonProperty(nameof(id))]RowIdentifier id)
				: base(new ModelParameters() { Mode = ModelCreationMode.Existing, server_id = server_id, id = id } )
		{ }

		#endregion



		#region Methods

		public RequestListTypeIssueModel GetRequestListTypeIssue()
		{
			// Returns null when GetRelated gives null or finds no rows.
			return GetRelated<RequestListTypeIssueModel>(this.request_transition_request_type_issue_id)?.FirstOrDefault();
		}

		public RequestFormModel GetRequestForm()
		{
			return GetRelated<RequestFormModel>(this.request_transition_request_form_id)?.FirstOrDefault();
		}

		#endregion



		#region Table columns

		[JsonProperty("request_transition_affects_entire_group")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		[Column("request_transition_affects_entire_group")]
		public uint request_transition_affects_entire_group
		{
			// The getter and setter use the same key, and they must stay equal for a written value
			// to be read back.
			get { return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-4302051725184579583L))); }
			set { SetPropertyValue(unchecked((PropertyNameHash)(-4302051725184579583L)), value); }
		}

		[JsonProperty("request_transition_approval_email")]
		[Column("request_transition_approval_email")]
		public string request_transition_approval_email
		{
			get { return GetPropertyValue<String>(unchecked((PropertyNameHash)(-6469558458971750718L))) ?? string.Empty; }
			set { SetPropertyValue(unchecked((PropertyNameHash)(-6469558458971750718L)), value); }
		}

		[JsonProperty("request_transition_approval_view")]
		[Column("request_transition_approval_view")]
		public string request_transition_approval_view
		{
			get { return GetPropertyValue<String>((PropertyNameHash)8552876461390543380L) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)8552876461390543380L, value); }
		}

		[JsonProperty("request_transition_button_text")]
		[Column("request_transition_button_text")]
		public string request_transition_button_text
		{
			get { return GetPropertyValue<String>(unchecked((PropertyNameHash)(-2892511649688599504L))) ?? string.Empty; }
			set { SetPropertyValue(unchecked((PropertyNameHash)(-2892511649688599504L)), value); }
		}

		[JsonProperty("request_transition_confirm_text")]
		[Column("request_transition_confirm_text")]
		public string request_transition_confirm_text
		{
			get { return GetPropertyValue<String>((PropertyNameHash)2471007986420867274L) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)2471007986420867274L, value); }
		}

		[JsonProperty("request_transition_request_form_id")]
		[Column("request_transition_request_form_id")]
		public RowIdentifier request_transition_request_form_id
		{
			get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-7484139170568316305L))); }
			set { SetPropertyValue(unchecked((PropertyNameHash)(-7484139170568316305L)), value); }
		}

		[JsonProperty("request_transition_request_type_issue_id")]
		[Column("request_transition_request_type_issue_id")]
		public RowIdentifier request_transition_request_type_issue_id
		{
			get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-5204358109797067847L))); }
			set { SetPropertyValue(unchecked((PropertyNameHash)(-5204358109797067847L)), value); }
		}

		[JsonProperty("request_transition_source_request_status_id")]
		[Column("request_transition_source_request_status_id")]
		public RowIdentifier request_transition_source_request_status_id
		{
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)2771200222205889053L); }
			set { SetPropertyValue((PropertyNameHash)2771200222205889053L, value); }
		}

		/// <summary>
		/// A transition stores two targets, one for ok and one for notok. The helpers in this class
		/// read only the ok target.
		/// </summary>
		[JsonProperty("request_transition_target_request_status_id_notok")]
		[Column("request_transition_target_request_status_id_notok")]
		public RowIdentifier request_transition_target_request_status_id_notok
		{
			get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-7162341529371904761L))); }
			set { SetPropertyValue(unchecked((PropertyNameHash)(-7162341529371904761L)), value); }
		}

		[JsonProperty("request_transition_target_request_status_id_ok")]
		[Column("request_transition_target_request_status_id_ok")]
		public RowIdentifier request_transition_target_request_status_id_ok
		{
			get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-1991733864495970365L))); }
			set { SetPropertyValue(unchecked((PropertyNameHash)(-1991733864495970365L)), value); }
		}

		[JsonProperty("request_transition_type")]
		[Column("request_transition_type")]
		public string request_transition_type
		{
			get { return GetPropertyValue<String>(unchecked((PropertyNameHash)(-2882764283837792226L))) ?? string.Empty; }
			set { SetPropertyValue(unchecked((PropertyNameHash)(-2882764283837792226L)), value); }
		}

		[JsonProperty("request_transition_use_in_app")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		[Column("request_transition_use_in_app")]
		public uint request_transition_use_in_app
		{
			get { return GetPropertyValue<uint>((PropertyNameHash)6857196675300033924L); }
			set { SetPropertyValue((PropertyNameHash)6857196675300033924L, value); }
		}

		[JsonProperty("request_transition_use_request_rule_code")]
		[Column("request_transition_use_request_rule_code")]
		public string request_transition_use_request_rule_code
		{
			get { return GetPropertyValue<String>(unchecked((PropertyNameHash)(-4532250570259357335L))) ?? string.Empty; }
			set { SetPropertyValue(unchecked((PropertyNameHash)(-4532250570259357335L)), value); }
		}

		[JsonProperty("request_transition_use_required_checks")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		[Column("request_transition_use_required_checks")]
		public uint request_transition_use_required_checks
		{
			get { return GetPropertyValue<uint>((PropertyNameHash)7676137572648790386L); }
			set { SetPropertyValue((PropertyNameHash)7676137572648790386L, value); }
		}

		#endregion



		#region Helpers

		public ALVITIA.Expressions.IExpression GetUseRule()
		{
			// Without a rule code the method returns null, so callers must handle a transition
			// that has no use rule.
			if (!this.request_transition_use_request_rule_code.IsThereCode())
			{
				return null;
			}
			// The ExpressionSource names this table, the use rule column and this row's id as the
			// origin of the parsed code. The column name string has to match the property's
			// column.
			return RequestRuleContext.ParseCode(this._wrapper, this.request_transition_use_request_rule_code
					, new ALVITIA.Expressions.ExpressionSource()
						{
							CodeTableName = this.Table.TableName
							, CodeColumnName = "request_transition_use_request_rule_code"
							, CodeEntityId = this.id
						}
				);
		}

		public RequestStatusModel GetStatusTo()
		{
			// Looks the target up by server and ok target id through RequestStatusService, not
			// through GetRelated.
			return this.Wrapper.Get<RequestStatusService>().GetById(this.server_id, this.request_transition_target_request_status_id_ok);
		}

		public string GetButtonText()
		{
			// The target status is fetched even when the button text column is set, so every call
			// costs a service lookup.
			var statusTo = GetStatusTo();
			// The fallback order is the button text column, then the target status title, then a
			// generated text with the target id. For example, an empty button text and a title of
			// Approved give "Approved", and if both are empty the result is "Change status to"
			// followed by the id.
			return this.request_transition_button_text.NullIfEmpty() ?? statusTo.request_status_title.NullIfEmpty() ?? $"Change status to {statusTo.id}";
		}

		public string GetConfirmText()
		{
			var statusTo = GetStatusTo();
			// When the confirm text column is empty, the literal {0} in the translated template is
			// replaced by the target title. This is a plain string replace, so other placeholders
			// stay as they are, and an empty title leaves a gap.
			return this.request_transition_confirm_text.NullIfEmpty() ?? TranslationExtensions.Translate("#issue do you want to change status to {0} text").Replace("{0}", statusTo.request_status_title);
		}
		#endregion
	};
}
