/*
 * Maps one row of the request_form_data table to an object and exposes it to the generic form
 * layer through IFormData and IFormItem. Each column property reads and writes the base model's
 * value store under a fixed PropertyNameHash key, and RequestFormDataTable registers the same
 * column names and types. The explicit interface members rename the columns into the form_data_*
 * vocabulary. They also fold each app/web flag pair into one value through
 * FormsAppWebRestrictionExtensions.Filter and turn stored rule code into parsed expressions.
 * Related form, field, tab and block rows are reached either through GetRelated or through the
 * cached tab and block services.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using System.Collections.Generic;
using System.Linq;

namespace ALVITIA.Models {
	/// <summary>
	/// Names the same table as the RequestFormDataTable constructor, so keep the two strings in
	/// step when renaming.
	/// </summary>
	[Table("request_form_data")]
	public sealed class RequestFormDataModel : Model<RequestFormDataTable>, IFormData, IFormItem {
		/// <summary>
		/// Takes the creation mode and identifiers entirely from the caller's ModelParameters.
		/// </summary>
		public RequestFormDataModel(ModelParameters parameters) : base(parameters) {
		}

		/// <summary>
		/// Builds a new row in Create mode with no server or row identifier; being private, it is
		/// reachable only from inside the class.
		/// </summary>
		private RequestFormDataModel() : base(new ModelParameters { Mode = ModelCreationMode.Create }) {
		}

		/// <summary>
		/// Newtonsoft.Json calls this constructor when deserializing, so the object is bound to an
		/// existing row (ExistingModel) by the JSON server_id and id. The other column properties
		/// are then filled through their JsonProperty setters.
		/// </summary>
		[Newtonsoft.Json.JsonConstructor]
		private RequestFormDataModel([Newtonsoft.Json.JsonProperty]ServerIdentifier server_id, [Newtonsoft.Json.JsonProperty]RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.ExistingModel, server_id = server_id, id = id }) {
		}

		/// <summary>
		/// Follows request_form_data_request_form_id through GetRelated. It returns null both when
		/// GetRelated yields null and when it yields an empty list, and only the first entry when
		/// several come back.
		/// </summary>
		public RequestFormModel GetRequestForm() {
			IReadOnlyList<RequestFormModel> results = base.GetRelated<RequestFormModel>(request_form_data_request_form_id);
			return results == null ? null : results.FirstOrDefault();
		}

		/// <summary>
		/// Same lookup pattern as GetRequestForm, keyed by request_form_data_request_field_id;
		/// IFormData.GetRelatedField delegates here.
		/// </summary>
		public RequestFieldModel GetRequestField() {
			IReadOnlyList<RequestFieldModel> results = base.GetRelated<RequestFieldModel>(request_form_data_request_field_id);
			return results == null ? null : results.FirstOrDefault();
		}

		/// <summary>
		/// Returns the concrete RequestFormTabModel from GetRelated, whereas IFormData.GetParentTab
		/// looks the same id up in RequestFormTabService's cached data and returns an IFormTab.
		/// </summary>
		public RequestFormTabModel GetRequestFormTab() {
			IReadOnlyList<RequestFormTabModel> results = base.GetRelated<RequestFormTabModel>(request_form_data_request_form_tab_id);
			return results == null ? null : results.FirstOrDefault();
		}

		/// <summary>
		/// Returns the concrete RequestFormBlockModel from GetRelated, whereas
		/// IFormData.GetParentBlock reads the same id from RequestFormBlockService's cached data.
		/// </summary>
		public RequestFormBlockModel GetRequestFormBlock() {
			IReadOnlyList<RequestFormBlockModel> results = base.GetRelated<RequestFormBlockModel>(request_form_data_request_form_block_id);
			return results == null ? null : results.FirstOrDefault();
		}

		/// <summary>
		/// Every column property follows this pattern: getter and setter share one PropertyNameHash
		/// key into the base value store, so the two keys must be changed together or writes stop
		/// being visible to reads.
		/// </summary>
		[Column("request_form_data_has_new_entry"), Newtonsoft.Json.JsonProperty("request_form_data_has_new_entry"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_data_has_new_entry {
			get { return base.GetPropertyValue<uint>((PropertyNameHash)9195732342500697974L); }
			set { base.SetPropertyValue<uint>((PropertyNameHash)9195732342500697974L, value); }
		}

		[Column("request_form_data_helptext"), Newtonsoft.Json.JsonProperty("request_form_data_helptext")]
		public string request_form_data_helptext {
			// String getters turn a null stored value into an empty string, so readers never see
			// null. The setter still passes whatever it is given, including null, straight to
			// SetPropertyValue.
			get { return base.GetPropertyValue<string>((PropertyNameHash)2102688365440645358L) ?? ""; }
			set { base.SetPropertyValue<string>((PropertyNameHash)2102688365440645358L, value); }
		}

		[Column("request_form_data_layout_show_title"), Newtonsoft.Json.JsonProperty("request_form_data_layout_show_title"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_data_layout_show_title {
			get { return base.GetPropertyValue<uint>(unchecked((PropertyNameHash)(-5468051848536727236L))); }
			set { base.SetPropertyValue<uint>(unchecked((PropertyNameHash)(-5468051848536727236L)), value); }
		}

		/// <summary>
		/// Rule code read by IFormData.GetOptionFilterRule, which parses it only when
		/// ExpressionHelper.IsThereCode accepts it.
		/// </summary>
		[Column("request_form_data_option_filter_request_rule_code"), Newtonsoft.Json.JsonProperty("request_form_data_option_filter_request_rule_code")]
		public string request_form_data_option_filter_request_rule_code {
			get { return base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-5041495675106572179L))) ?? ""; }
			set { base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-5041495675106572179L)), value); }
		}

		/// <summary>
		/// Sort position, surfaced both as IFormData.form_data_order (uint) and as
		/// IFormItem.form_item_order (widened to long).
		/// </summary>
		[Column("request_form_data_order"), Newtonsoft.Json.JsonProperty("request_form_data_order"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_data_order {
			get { return base.GetPropertyValue<uint>((PropertyNameHash)2384732223913253702L); }
			set { base.SetPropertyValue<uint>((PropertyNameHash)2384732223913253702L, value); }
		}

		[Column("request_form_data_placeholder"), Newtonsoft.Json.JsonProperty("request_form_data_placeholder")]
		public string request_form_data_placeholder {
			get { return base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-7104303952827234849L))) ?? ""; }
			set { base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-7104303952827234849L)), value); }
		}

		/// <summary>
		/// The app and web read flags are stored as two columns and combined only in
		/// IFormData.form_data_read_in_app.
		/// </summary>
		[Column("request_form_data_read_in_app"), Newtonsoft.Json.JsonProperty("request_form_data_read_in_app"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_data_read_in_app {
			get { return base.GetPropertyValue<uint>((PropertyNameHash)2261208740366983055L); }
			set { base.SetPropertyValue<uint>((PropertyNameHash)2261208740366983055L, value); }
		}

		[Column("request_form_data_read_in_web"), Newtonsoft.Json.JsonProperty("request_form_data_read_in_web"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_data_read_in_web {
			get { return base.GetPropertyValue<uint>(unchecked((PropertyNameHash)(-5152602870827548080L))); }
			set { base.SetPropertyValue<uint>(unchecked((PropertyNameHash)(-5152602870827548080L)), value); }
		}

		[Column("request_form_data_read_request_rule_code"), Newtonsoft.Json.JsonProperty("request_form_data_read_request_rule_code")]
		public string request_form_data_read_request_rule_code {
			get { return base.GetPropertyValue<string>((PropertyNameHash)4941237321748192541L) ?? ""; }
			set { base.SetPropertyValue<string>((PropertyNameHash)4941237321748192541L, value); }
		}

		/// <summary>
		/// Foreign key followed by GetRequestField and also exposed unchanged as
		/// IFormData.form_data_field_id.
		/// </summary>
		[Column("request_form_data_request_field_id"), Newtonsoft.Json.JsonProperty("request_form_data_request_field_id")]
		public RowIdentifier request_form_data_request_field_id {
			get { return base.GetPropertyValue<RowIdentifier>((PropertyNameHash)675161005606430910L); }
			set { base.SetPropertyValue<RowIdentifier>((PropertyNameHash)675161005606430910L, value); }
		}

		/// <summary>
		/// Parent block id, used by GetRequestFormBlock, IFormData.form_data_parent_block_id and
		/// IFormData.GetParentBlock.
		/// </summary>
		[Column("request_form_data_request_form_block_id"), Newtonsoft.Json.JsonProperty("request_form_data_request_form_block_id")]
		public RowIdentifier request_form_data_request_form_block_id {
			get { return base.GetPropertyValue<RowIdentifier>((PropertyNameHash)7140935723517853500L); }
			set { base.SetPropertyValue<RowIdentifier>((PropertyNameHash)7140935723517853500L, value); }
		}

		[Column("request_form_data_request_form_id"), Newtonsoft.Json.JsonProperty("request_form_data_request_form_id")]
		public RowIdentifier request_form_data_request_form_id {
			get { return base.GetPropertyValue<RowIdentifier>((PropertyNameHash)43669274892157741L); }
			set { base.SetPropertyValue<RowIdentifier>((PropertyNameHash)43669274892157741L, value); }
		}

		/// <summary>
		/// Parent tab id, used by GetRequestFormTab, IFormData.form_data_parent_tab_id and
		/// IFormData.GetParentTab.
		/// </summary>
		[Column("request_form_data_request_form_tab_id"), Newtonsoft.Json.JsonProperty("request_form_data_request_form_tab_id")]
		public RowIdentifier request_form_data_request_form_tab_id {
			get { return base.GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-5676343040078065241L))); }
			set { base.SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-5676343040078065241L)), value); }
		}

		/// <summary>
		/// Required flags for app and web, combined by IFormData.form_data_required_in_app; the
		/// matching rule code lives in request_form_data_required_request_rule_code.
		/// </summary>
		[Column("request_form_data_required_in_app"), Newtonsoft.Json.JsonProperty("request_form_data_required_in_app"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_data_required_in_app {
			get { return base.GetPropertyValue<uint>(unchecked((PropertyNameHash)(-4203979273602147079L))); }
			set { base.SetPropertyValue<uint>(unchecked((PropertyNameHash)(-4203979273602147079L)), value); }
		}

		[Column("request_form_data_required_in_web"), Newtonsoft.Json.JsonProperty("request_form_data_required_in_web"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_data_required_in_web {
			get { return base.GetPropertyValue<uint>(unchecked((PropertyNameHash)(-5687291335662136163L))); }
			set { base.SetPropertyValue<uint>(unchecked((PropertyNameHash)(-5687291335662136163L)), value); }
		}

		[Column("request_form_data_required_request_rule_code"), Newtonsoft.Json.JsonProperty("request_form_data_required_request_rule_code")]
		public string request_form_data_required_request_rule_code {
			get { return base.GetPropertyValue<string>((PropertyNameHash)433660840794722026L) ?? ""; }
			set { base.SetPropertyValue<string>((PropertyNameHash)433660840794722026L, value); }
		}

		[Column("request_form_data_show_in_app_listcell"), Newtonsoft.Json.JsonProperty("request_form_data_show_in_app_listcell"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_data_show_in_app_listcell {
			get { return base.GetPropertyValue<uint>(unchecked((PropertyNameHash)(-4284360855266032723L))); }
			set { base.SetPropertyValue<uint>(unchecked((PropertyNameHash)(-4284360855266032723L)), value); }
		}

		[Column("request_form_data_text"), Newtonsoft.Json.JsonProperty("request_form_data_text")]
		public string request_form_data_text {
			get { return base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-2471619793600411819L))) ?? ""; }
			set { base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-2471619793600411819L)), value); }
		}

		[Column("request_form_data_title"), Newtonsoft.Json.JsonProperty("request_form_data_title")]
		public string request_form_data_title {
			get { return base.GetPropertyValue<string>((PropertyNameHash)6920133432092227538L) ?? ""; }
			set { base.SetPropertyValue<string>((PropertyNameHash)6920133432092227538L, value); }
		}

		/// <summary>
		/// Write flags for app and web, combined by IFormData.form_data_write_in_app.
		/// </summary>
		[Column("request_form_data_write_in_app"), Newtonsoft.Json.JsonProperty("request_form_data_write_in_app"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_data_write_in_app {
			get { return base.GetPropertyValue<uint>((PropertyNameHash)3714421896551745653L); }
			set { base.SetPropertyValue<uint>((PropertyNameHash)3714421896551745653L, value); }
		}

		[Column("request_form_data_write_in_web"), Newtonsoft.Json.JsonProperty("request_form_data_write_in_web"), Newtonsoft.Json.JsonConverter(typeof(UnsignedIntConverter))]
		public uint request_form_data_write_in_web {
			get { return base.GetPropertyValue<uint>((PropertyNameHash)1176647806986612607L); }
			set { base.SetPropertyValue<uint>((PropertyNameHash)1176647806986612607L, value); }
		}

		[Column("request_form_data_write_request_rule_code"), Newtonsoft.Json.JsonProperty("request_form_data_write_request_rule_code")]
		public string request_form_data_write_request_rule_code {
			get { return base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-204749917619903064L))) ?? ""; }
			set { base.SetPropertyValue<string>(unchecked((PropertyNameHash)(-204749917619903064L)), value); }
		}

		/// <summary>
		/// These explicit members are visible only through IFormData or IFormItem references. Most
		/// of them return the matching column unchanged.
		/// </summary>
		uint IFormData.form_data_order {
			get { return this.request_form_data_order; }
		}

		/// <summary>
		/// The form data id is the base row id, not one of the mapped columns.
		/// </summary>
		RowIdentifier IFormData.form_data_id {
			get { return base.id; }
		}

		RowIdentifier IFormData.form_data_field_id {
			get { return this.request_form_data_request_field_id; }
		}

		string IFormData.form_data_title {
			get { return this.request_form_data_title; }
		}

		string IFormData.form_data_text {
			get { return this.request_form_data_text; }
		}

		string IFormData.form_data_helptext {
			get { return this.request_form_data_helptext; }
		}

		/// <summary>
		/// Passes the service wrapper and the app and web read flags, as booleans, to Filter and
		/// maps its result back to 1 or 0. A flag counts as set only when it equals exactly 1. For
		/// example, read_in_app = 1 and read_in_web = 0 reach Filter as (true, false), while a
		/// stored 2 would arrive as false.
		/// </summary>
		uint IFormData.form_data_read_in_app {
			get { return Forms.FormsAppWebRestrictionExtensions.Filter(base._wrapper, this.request_form_data_read_in_app == 1, this.request_form_data_read_in_web == 1) ? 1u : 0u; }
		}

		/// <summary>
		/// Same folding as form_data_read_in_app, applied to the write flag pair.
		/// </summary>
		uint IFormData.form_data_write_in_app {
			get { return Forms.FormsAppWebRestrictionExtensions.Filter(base._wrapper, this.request_form_data_write_in_app == 1, this.request_form_data_write_in_web == 1) ? 1u : 0u; }
		}

		/// <summary>
		/// Same folding as form_data_read_in_app, applied to the required flag pair.
		/// </summary>
		uint IFormData.form_data_required_in_app {
			get { return Forms.FormsAppWebRestrictionExtensions.Filter(base._wrapper, this.request_form_data_required_in_app == 1, this.request_form_data_required_in_web == 1) ? 1u : 0u; }
		}

		uint IFormData.form_data_layout_show_title {
			get { return this.request_form_data_layout_show_title; }
		}

		RowIdentifier IFormData.form_data_parent_block_id {
			get { return this.request_form_data_request_form_block_id; }
		}

		RowIdentifier IFormData.form_data_parent_tab_id {
			get { return this.request_form_data_request_form_tab_id; }
		}

		/// <summary>
		/// Widens the uint order to long without loss; uint.MaxValue, 4294967295, stays 4294967295.
		/// </summary>
		long IFormItem.form_item_order {
			get { return this.request_form_data_order; }
		}

		uint IFormData.form_data_has_new_entry {
			get { return this.request_form_data_has_new_entry; }
		}

		/// <summary>
		/// Hands back GetRequestField's result as an IField, so its null for a missing or empty
		/// relation passes straight through.
		/// </summary>
		IField IFormData.GetRelatedField() {
			return GetRequestField();
		}

		/// <summary>
		/// Returns null without calling the parser when IsThereCode rejects the stored code, so
		/// callers must read null as "no rule". Otherwise the ExpressionSource names this table,
		/// the column the code came from and this row's id as the code's source. The column literal
		/// must match the property's Column attribute.
		/// </summary>
		IExpression IFormData.GetOptionFilterRule() {
			if (!ExpressionHelper.IsThereCode(request_form_data_option_filter_request_rule_code))
				return null;

			return RequestRuleContext.ParseCode(base._wrapper, request_form_data_option_filter_request_rule_code, new ExpressionSource {
				CodeTableName = this.Table.TableName,
				CodeColumnName = "request_form_data_option_filter_request_rule_code",
				CodeEntityId = id
			});
		}

		/// <summary>
		/// Same shape as GetOptionFilterRule, using the read rule column and its literal name in
		/// ExpressionSource.
		/// </summary>
		IExpression IFormData.GetReadRule() {
			if (!ExpressionHelper.IsThereCode(request_form_data_read_request_rule_code))
				return null;

			return RequestRuleContext.ParseCode(base._wrapper, request_form_data_read_request_rule_code, new ExpressionSource {
				CodeTableName = this.Table.TableName,
				CodeColumnName = "request_form_data_read_request_rule_code",
				CodeEntityId = id
			});
		}

		/// <summary>
		/// Same shape as GetOptionFilterRule, using the write rule column and its literal name in
		/// ExpressionSource.
		/// </summary>
		IExpression IFormData.GetWriteRule() {
			if (!ExpressionHelper.IsThereCode(request_form_data_write_request_rule_code))
				return null;

			return RequestRuleContext.ParseCode(base._wrapper, request_form_data_write_request_rule_code, new ExpressionSource {
				CodeTableName = this.Table.TableName,
				CodeColumnName = "request_form_data_write_request_rule_code",
				CodeEntityId = id
			});
		}

		/// <summary>
		/// Same shape as GetOptionFilterRule, using the required rule column and its literal name
		/// in ExpressionSource.
		/// </summary>
		IExpression IFormData.GetRequiredRule() {
			if (!ExpressionHelper.IsThereCode(request_form_data_required_request_rule_code))
				return null;

			return RequestRuleContext.ParseCode(base._wrapper, request_form_data_required_request_rule_code, new ExpressionSource {
				CodeTableName = this.Table.TableName,
				CodeColumnName = "request_form_data_required_request_rule_code",
				CodeEntityId = id
			});
		}

		/// <summary>
		/// Parses code supplied by the caller with the caller's ExpressionSource instead of one
		/// built from this row; code that IsThereCode rejects still yields null.
		/// </summary>
		IExpression IFormData.ParseCode(string code, ExpressionSource caller) {
			if (!ExpressionHelper.IsThereCode(code))
				return null;

			return RequestRuleContext.ParseCode(base._wrapper, code, caller);
		}

		/// <summary>
		/// Resolves the block through RequestFormBlockService's cached data by this row's server_id
		/// and block id, so the result comes from the cache rather than from GetRelated.
		/// </summary>
		IFormBlock IFormData.GetParentBlock() {
			return base._wrapper.Get<Retail.RequestFormBlockService>().CachedData.GetById(base.server_id, this.request_form_data_request_form_block_id);
		}

		/// <summary>
		/// Resolves the tab through RequestFormTabService's cached data by this row's server_id and
		/// tab id, mirroring GetParentBlock.
		/// </summary>
		IFormTab IFormData.GetParentTab() {
			return base._wrapper.Get<Retail.RequestFormTabService>().CachedData.GetById(base.server_id, this.request_form_data_request_form_tab_id);
		}
	}

	/// <summary>
	/// Column registry for request_form_data. Each AddMapping names one column property of
	/// RequestFormDataModel with the same type, so keep both lists aligned when a column is added
	/// or removed.
	/// </summary>
	public sealed class RequestFormDataTable : Table {
		public RequestFormDataTable() : base("request_form_data", typeof(RequestFormDataModel)) {
			AddMapping("request_form_data_has_new_entry", typeof(uint));
			AddMapping("request_form_data_helptext", typeof(string));
			AddMapping("request_form_data_layout_show_title", typeof(uint));
			AddMapping("request_form_data_option_filter_request_rule_code", typeof(string));
			AddMapping("request_form_data_order", typeof(uint));
			AddMapping("request_form_data_placeholder", typeof(string));
			AddMapping("request_form_data_read_in_app", typeof(uint));
			AddMapping("request_form_data_read_in_web", typeof(uint));
			AddMapping("request_form_data_read_request_rule_code", typeof(string));
			AddMapping("request_form_data_request_field_id", typeof(RowIdentifier));
			AddMapping("request_form_data_request_form_block_id", typeof(RowIdentifier));
			AddMapping("request_form_data_request_form_id", typeof(RowIdentifier));
			AddMapping("request_form_data_request_form_tab_id", typeof(RowIdentifier));
			AddMapping("request_form_data_required_in_app", typeof(uint));
			AddMapping("request_form_data_required_in_web", typeof(uint));
			AddMapping("request_form_data_required_request_rule_code", typeof(string));
			AddMapping("request_form_data_show_in_app_listcell", typeof(uint));
			AddMapping("request_form_data_text", typeof(string));
			AddMapping("request_form_data_title", typeof(string));
			AddMapping("request_form_data_write_in_app", typeof(uint));
			AddMapping("request_form_data_write_in_web", typeof(uint));
			AddMapping("request_form_data_write_request_rule_code", typeof(string));
		}
	}
}
