/*
 * Maps one row of request_form_tab to an object and exposes it as an IFormTab and IFormItem.
 * Column properties read and write the base model's value store under fixed PropertyNameHash keys,
 * with string getters returning an empty string for null, and RequestFormTabTable registers the
 * same columns. The interface members rename the columns, fold the app/web read and write flag
 * pairs into single values through FormsAppWebRestrictionExtensions.Filter, and parse the read and
 * write rule code into expressions. This follows the same pattern as RequestFormDataModel.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using System.Collections.Generic;
using System.Linq;

namespace ALVITIA.Models
{
	/// <summary>
	/// Names the same table as the RequestFormTabTable constructor; keep both strings in step.
	/// </summary>
	[Table("request_form_tab")]
	public sealed class RequestFormTabModel : Model<RequestFormTabTable>, IFormTab, IFormItem
	{
		public RequestFormTabModel(ModelParameters parameters) : base(parameters) { }
		/// <summary>
		/// Private constructor that builds a new tab row in Create mode with no identifiers.
		/// </summary>
		private RequestFormTabModel() : base(new ModelParameters { Mode = ModelCreationMode.Create }) { }

		/// <summary>
		/// Used by Newtonsoft.Json on deserialization to bind to an existing row by server_id and
		/// id; the remaining columns are then set through their JsonProperty setters.
		/// </summary>
		[Newtonsoft.Json.JsonConstructor]
		private RequestFormTabModel(
			[Newtonsoft.Json.JsonProperty]
			ServerIdentifier server_id,
			[Newtonsoft.Json.JsonProperty]
			RowIdentifier id
		) : base(new ModelParameters { Mode = ModelCreationMode.ExistingModel, server_id = server_id, id = id }) { }

		/// <summary>
		/// Follows request_form_tab_request_form_id through GetRelated and returns null when the
		/// result is null or empty, else the first entry.
		/// </summary>
		public RequestFormModel GetRequestForm()
		{
			IReadOnlyList<RequestFormModel> results = base.GetRelated<RequestFormModel>(request_form_tab_request_form_id);
			return results == null ? null : results.FirstOrDefault();
		}

		[Column("request_form_tab_name"), Newtonsoft.Json.JsonProperty("request_form_tab_name")]
		public string request_form_tab_name
		{
			// Getter and setter share this key; a null stored name reads back as an empty string.
			get { return base.GetPropertyValue<string>((PropertyNameHash)3435588116870184113L) ?? ""; }
			set { base.SetPropertyValue<string>((PropertyNameHash)3435588116870184113L, value); }
		}

		/// <summary>
		/// Tab sort position, exposed through IFormItem.form_item_order widened to long.
		/// </summary>
		[Column("request_form_tab_order"), Newtonsoft.Json.JsonProperty("request_form_tab_order"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_tab_order
		{
			get { return base.GetPropertyValue<uint>(unchecked((PropertyNameHash)(-459770120938299934L))); }
			set { base.SetPropertyValue<uint>(unchecked((PropertyNameHash)(-459770120938299934L)), value); }
		}

		/// <summary>
		/// The app and web read flags are stored separately; IFormTab.form_tab_read_in_app treats
		/// each as set only when it equals exactly 1.
		/// </summary>
		[Column("request_form_tab_read_in_app"), Newtonsoft.Json.JsonProperty("request_form_tab_read_in_app"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_tab_read_in_app
		{
			get { return base.GetPropertyValue<uint>((PropertyNameHash)5475981645411650213L); }
			set { base.SetPropertyValue<uint>((PropertyNameHash)5475981645411650213L, value); }
		}

		[Column("request_form_tab_read_in_web"), Newtonsoft.Json.JsonProperty("request_form_tab_read_in_web"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_tab_read_in_web
		{
			get { return base.GetPropertyValue<uint>((PropertyNameHash)1424509977272626787L); }
			set { base.SetPropertyValue<uint>((PropertyNameHash)1424509977272626787L, value); }
		}

		[Column("request_form_tab_read_request_rule_code"), Newtonsoft.Json.JsonProperty("request_form_tab_read_request_rule_code")]
		public string request_form_tab_read_request_rule_code
		{
			get { return base.GetPropertyValue<string>((PropertyNameHash)7330059729045893491L) ?? ""; }
			set { base.SetPropertyValue<string>((PropertyNameHash)7330059729045893491L, value); }
		}

		/// <summary>
		/// Foreign key to the owning form, followed by GetRequestForm.
		/// </summary>
		[Column("request_form_tab_request_form_id"), Newtonsoft.Json.JsonProperty("request_form_tab_request_form_id")]
		public RowIdentifier request_form_tab_request_form_id
		{
			get { return base.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-4319022968023954718L))); }
			set { base.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-4319022968023954718L)), value); }
		}

		[Column("request_form_tab_title"), Newtonsoft.Json.JsonProperty("request_form_tab_title")]
		public string request_form_tab_title
		{
			get { return base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-729312618274340079L))) ?? ""; }
			set { base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-729312618274340079L)), value); }
		}

		[Column("request_form_tab_write_in_app"), Newtonsoft.Json.JsonProperty("request_form_tab_write_in_app"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_tab_write_in_app
		{
			get { return base.GetPropertyValue<uint>((PropertyNameHash)2095960081942097441L); }
			set { base.SetPropertyValue<uint>((PropertyNameHash)2095960081942097441L, value); }
		}

		[Column("request_form_tab_write_in_web"), Newtonsoft.Json.JsonProperty("request_form_tab_write_in_web"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_tab_write_in_web
		{
			get { return base.GetPropertyValue<uint>(unchecked((PropertyNameHash)(-565275750125836700L))); }
			set { base.SetPropertyValue<uint>(unchecked((PropertyNameHash)(-565275750125836700L)), value); }
		}

		[Column("request_form_tab_write_request_rule_code"), Newtonsoft.Json.JsonProperty("request_form_tab_write_request_rule_code")]
		public string request_form_tab_write_request_rule_code
		{
			get { return base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-3451236681286640282L))) ?? ""; }
			set { base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-3451236681286640282L)), value); }
		}

		RowIdentifier IFormTab.form_tab_id
		{
			// The tab id is the base row id rather than a mapped column.
			get { return id; }
		}

		string IFormTab.form_tab_name
		{
			get { return this.request_form_tab_name; }
		}

		string IFormTab.form_tab_title
		{
			get { return this.request_form_tab_title; }
		}

		long IFormItem.form_item_order
		{
			// Widens the uint order to long without loss, so 4294967295 stays 4294967295.
			get { return this.request_form_tab_order; }
		}

		uint IFormTab.form_tab_read_in_app
		{
			// Passes the wrapper and the two read flags to Filter and maps its result to 1 or 0.
			// For example, read_in_app = 0 and read_in_web = 1 reach Filter as (false, true), and
			// a stored 2 reaches it as false.
			get { return Forms.FormsAppWebRestrictionExtensions.Filter(base._wrapper, this.request_form_tab_read_in_app == 1, this.request_form_tab_read_in_web == 1) ? 1u : 0u; }
		}

		uint IFormTab.form_tab_write_in_app
		{
			// Same folding as form_tab_read_in_app, applied to the write flag pair.
			get { return Forms.FormsAppWebRestrictionExtensions.Filter(base._wrapper, this.request_form_tab_write_in_app == 1, this.request_form_tab_write_in_web == 1) ? 1u : 0u; }
		}

		/// <summary>
		/// Returns null when IsThereCode rejects the stored read rule code. Otherwise it parses the
		/// code with an ExpressionSource naming this table, the column literal and this row's id,
		/// and that literal must match the property's Column attribute.
		/// </summary>
		IExpression IFormTab.GetReadRule()
		{
			if (!ExpressionHelper.IsThereCode(request_form_tab_read_request_rule_code))
				return null;

			return RequestRuleContext.ParseCode(base._wrapper, request_form_tab_read_request_rule_code, new ExpressionSource
			{
				CodeTableName = this.Table.TableName,
				CodeColumnName = "request_form_tab_read_request_rule_code",
				CodeEntityId = this.id
			});
		}

		/// <summary>
		/// Same shape as GetReadRule, using the write rule column and its literal name.
		/// </summary>
		IExpression IFormTab.GetWriteRule()
		{
			if (!ExpressionHelper.IsThereCode(request_form_tab_write_request_rule_code))
				return null;

			return RequestRuleContext.ParseCode(base._wrapper, request_form_tab_write_request_rule_code, new ExpressionSource
			{
				CodeTableName = this.Table.TableName,
				CodeColumnName = "request_form_tab_write_request_rule_code",
				CodeEntityId = this.id
			});
		}
	}

	/// <summary>
	/// Column registry for request_form_tab. Its entries mirror RequestFormTabModel's column
	/// properties in name and type, so keep both aligned when columns change.
	/// </summary>
	public sealed class RequestFormTabTable : Table
	{
		public RequestFormTabTable() : base("request_form_tab", typeof(RequestFormTabModel))
		{
			AddMapping("request_form_tab_name", typeof(string));
			AddMapping("request_form_tab_order", typeof(uint));
			AddMapping("request_form_tab_read_in_app", typeof(uint));
			AddMapping("request_form_tab_read_in_web", typeof(uint));
			AddMapping("request_form_tab_read_request_rule_code", typeof(string));
			AddMapping("request_form_tab_request_form_id", typeof(RowIdentifier));
			AddMapping("request_form_tab_title", typeof(string));
			AddMapping("request_form_tab_write_in_app", typeof(uint));
			AddMapping("request_form_tab_write_in_web", typeof(uint));
			AddMapping("request_form_tab_write_request_rule_code", typeof(string));
		}
	}
}
