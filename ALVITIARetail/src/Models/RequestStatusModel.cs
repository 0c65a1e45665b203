/*
 * Maps one row of the request_status table to a model with typed column properties and exposes it
 * to the forms layer through IFormEntityStatus. Each property reads and writes the base model's
 * value store under a fixed PropertyNameHash key, and string columns return an empty string
 * instead of null. The related form and type issue are loaded through GetRelated, while the
 * interface's entity type comes from cached service data. Read and write rules are parsed from
 * their code columns on each call, and the text status type is turned into an enum and then a
 * display color.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using ALVITIA.Forms;
using ALVITIA.Expressions;
using ALVITIA.DatabaseSchema;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;

namespace ALVITIA.Models
{
	[ALVITIA.Standard.Attributes.Table("request_status")]
	public sealed class RequestStatusModel : Model<RequestStatusTable>, IFormEntityStatus
	{
		#region Constructors

		public RequestStatusModel(ModelParameters parameters)
				: base(parameters)
		{ }

		/// <summary>
		/// The parameterless constructor builds the model in New mode, with no server or row
		/// identifiers set.
		/// </summary>
		private RequestStatusModel()
				: base(new ModelParameters() { Mode = ModelCreationMode.New } )
		{ }

		/// <summary>
		/// Json.NET uses this constructor when deserializing, so only server_id and id are taken
		/// from the JSON here and the model is created in Existing mode. The column properties are
		/// then filled through their JsonProperty setters.
		/// </summary>
		[JsonConstructor]
		private RequestStatusModel([JsonProperty(nameof(server_id))]ServerIdentifier server_id, [JsonProperty(nameof(id))]RowIdentifier id)
				: base(new ModelParameters() { Mode = ModelCreationMode.Existing, server_id = server_id, id = id } )
		{ }

		#endregion



		#region Methods

		public RequestListTypeIssueModel GetRequestListTypeIssue()
		{
			// GetRelated may return null, and the null-conditional then makes this method return
			// null instead of throwing. An empty result also gives null through FirstOrDefault.
			return GetRelated<RequestListTypeIssueModel>(this.request_status_request_type_issue_id)?.FirstOrDefault();
		}

		public RequestFormModel GetRequestForm()
		{
			return GetRelated<RequestFormModel>(this.request_status_request_form_id)?.FirstOrDefault();
		}

		#endregion



		#region Table columns

		[JsonProperty("request_status_is_actions_editable")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		[Column("request_status_is_actions_editable")]
		public uint request_status_is_actions_editable
		{
			// The getter and setter must keep the same key, or a written value can't be read back.
			// Flags are stored as uint and serialized through UnsignedIntConverter.
			get { return GetPropertyValue<uint>((PropertyNameHash)838013380749540575L); }
			set { SetPropertyValue((PropertyNameHash)838013380749540575L, value); }
		}

		[JsonProperty("request_status_is_first_status")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		[Column("request_status_is_first_status")]
		public uint request_status_is_first_status
		{
			get { return GetPropertyValue<uint>((PropertyNameHash)5576663675536148659L); }
			set { SetPropertyValue((PropertyNameHash)5576663675536148659L, value); }
		}

		[JsonProperty("request_status_is_todo_code")]
		[Column("request_status_is_todo_code")]
		public string request_status_is_todo_code
		{
			// A stored null comes back as an empty string, so readers never see null from string
			// columns. The setter still stores whatever it is given, including null.
			get { return GetPropertyValue<String>((PropertyNameHash)8263884486675548313L) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)8263884486675548313L, value); }
		}

		[JsonProperty("request_status_name")]
		[Column("request_status_name")]
		public string request_status_name
		{
			// The unchecked context keeps the conversion of this negative constant from being a
			// compile-time overflow error. Both accessors use the key unchanged.
			get { return GetPropertyValue<String>(unchecked((PropertyNameHash)(-5012207611788988881L))) ?? string.Empty; }
			set { SetPropertyValue(unchecked((PropertyNameHash)(-5012207611788988881L)), value); }
		}

		[JsonProperty("request_status_read_request_rule_code")]
		[Column("request_status_read_request_rule_code")]
		public string request_status_read_request_rule_code
		{
			get { return GetPropertyValue<String>(unchecked((PropertyNameHash)(-1066594555145599614L))) ?? string.Empty; }
			set { SetPropertyValue(unchecked((PropertyNameHash)(-1066594555145599614L)), value); }
		}

		[JsonProperty("request_status_request_form_id")]
		[Column("request_status_request_form_id")]
		public RowIdentifier request_status_request_form_id
		{
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)3837647434195793916L); }
			set { SetPropertyValue((PropertyNameHash)3837647434195793916L, value); }
		}

		[JsonProperty("request_status_request_type_issue_id")]
		[Column("request_status_request_type_issue_id")]
		public RowIdentifier request_status_request_type_issue_id
		{
			get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)2841188122553236250L); }
			set { SetPropertyValue((PropertyNameHash)2841188122553236250L, value); }
		}

		[JsonProperty("request_status_title")]
		[Column("request_status_title")]
		public string request_status_title
		{
			get { return GetPropertyValue<String>(unchecked((PropertyNameHash)(-779750375686628632L))) ?? string.Empty; }
			set { SetPropertyValue(unchecked((PropertyNameHash)(-779750375686628632L)), value); }
		}

		[JsonProperty("request_status_title_request_rule_code")]
		[Column("request_status_title_request_rule_code")]
		public string request_status_title_request_rule_code
		{
			get { return GetPropertyValue<String>((PropertyNameHash)1759520114765396476L) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)1759520114765396476L, value); }
		}

		[JsonProperty("request_status_type")]
		[Column("request_status_type")]
		public string request_status_type
		{
			get { return GetPropertyValue<String>((PropertyNameHash)4293315891057260697L) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)4293315891057260697L, value); }
		}

		[JsonProperty("request_status_visible_in_app_code")]
		[Column("request_status_visible_in_app_code")]
		public string request_status_visible_in_app_code
		{
			get { return GetPropertyValue<String>(unchecked((PropertyNameHash)(-5716541572346092125L))) ?? string.Empty; }
			set { SetPropertyValue(unchecked((PropertyNameHash)(-5716541572346092125L)), value); }
		}

		[JsonProperty("request_status_write_request_rule_code")]
		[Column("request_status_write_request_rule_code")]
		public string request_status_write_request_rule_code
		{
			get { return GetPropertyValue<String>((PropertyNameHash)3492785886444668953L) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)3492785886444668953L, value); }
		}

		#endregion



		#region IFormEntityStatus

		RowIdentifier IFormEntityStatus.form_entity_status_id	{ get { return base.id; } }

		/// <summary>
		/// Unlike GetRequestListTypeIssue, this looks the type issue up by server and row id in the
		/// cached data of RequestListTypeIssueService, not through GetRelated.
		/// </summary>
		IFormEntityType IFormEntityStatus.GetEntityType()	{ return this._wrapper.Get<RequestListTypeIssueService>().CachedData.GetById(this.server_id, this.request_status_request_type_issue_id); }

		IExpression IFormEntityStatus.GetReadRule()
		{
			// A code that fails IsThereCode leaves nothing to parse, so the method returns null
			// and callers must handle a missing rule.
			if (!this.request_status_read_request_rule_code.IsThereCode())
			{
				return null;
			}
			// The rule is parsed again on every call. The ExpressionSource records this table, the
			// column name and this row's id as where the code came from, so the column name string
			// has to stay equal to the property's column.
			return RequestRuleContext.ParseCode(this._wrapper, this.request_status_read_request_rule_code
					, new ExpressionSource()
						{
							CodeTableName = this.Table.TableName
							, CodeColumnName = "request_status_read_request_rule_code"
							, CodeEntityId = this.id
						}
				);
		}

		IExpression IFormEntityStatus.GetWriteRule()
		{
			if (!this.request_status_write_request_rule_code.IsThereCode())
			{
				return null;
			}
			return RequestRuleContext.ParseCode(this._wrapper, this.request_status_write_request_rule_code
					, new ExpressionSource()
						{
							CodeTableName = this.Table.TableName
							, CodeColumnName = "request_status_write_request_rule_code"
							, CodeEntityId = this.id
						}
				);
		}

		#endregion



		#region RequestStatusType

		public RequestStatusType Type
		{
			get
			{
				// Matching is exact and case-sensitive. A value such as "open", an empty string or
				// any unknown text falls to the default and is treated as OPEN.
				switch (this.request_status_type)
				{
					case "OPEN": return RequestStatusType.OPEN;
					case "PROGRESS": return RequestStatusType.PROGRESS;
					case "REOPENED": return RequestStatusType.REOPENED;
					case "RESOLVED": return RequestStatusType.RESOLVED;
					case "CLOSED": return RequestStatusType.CLOSED;
					case "DECLINED": return RequestStatusType.DECLINED;
					default: return RequestStatusType.OPEN;
				}
			}
		}

		public ColorType ColorType
		{
			get
			{
				// Colors come from Type, not from the raw text. OPEN and REOPENED give Warning;
				// PROGRESS, RESOLVED and CLOSED give Primary; DECLINED gives Dark. An unknown
				// stored type has already become OPEN, so it shows as Warning.
				switch (this.Type)
				{
					case RequestStatusType.OPEN: return ALVITIA.Forms.ColorType.Warning;
					case RequestStatusType.PROGRESS: return ALVITIA.Forms.ColorType.Primary;
					case RequestStatusType.REOPENED: return ALVITIA.Forms.ColorType.Warning;
					case RequestStatusType.RESOLVED: return ALVITIA.Forms.ColorType.Primary;
					case RequestStatusType.CLOSED: return ALVITIA.Forms.ColorType.Primary;
					case RequestStatusType.DECLINED: return ALVITIA.Forms.ColorType.Dark;
					default: return ALVITIA.Forms.ColorType.Warning;
				}
			}
		}

		#endregion
	};
}
