/*
 * Maps one request_field row onto typed properties and adapts them to the IField view used by form
 * handling. Each column property stores its value through the base GetPropertyValue and
 * SetPropertyValue under a fixed long key. String getters turn a null into an empty string, and
 * flags are kept as UInt32 and serialized through UnsignedIntConverter. The IField members read
 * those properties: strings pass through unchanged, flags become Boolean by comparing with 1, and
 * the three rule-code columns are parsed into IExpression objects by RequestRuleContext.ParseCode
 * on each read, using the base _wrapper and the row id.
 */
using System;
using Newtonsoft.Json;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;



namespace ALVITIA.Models
{
	/// <summary>
	/// Row model for request_field, a configurable form field; the IField members below turn its
	/// raw columns into typed values for form handling.
	/// </summary>
	[TableAttribute("request_field")]
	public sealed class RequestFieldModel : Model<RequestFieldTable>
		, IField // Model, inline entity
	{
		/// <summary>
		/// Hands the caller's parameters straight to the base, so the creation mode and any
		/// identifiers come from the caller.
		/// </summary>
		public RequestFieldModel( ModelParameters parameters ) : base( parameters ) { }
		/// <summary>
		/// Builds an instance in Clean mode with no identifiers. Because it is private, only
		/// reflection-based creation such as JSON.NET can reach it.
		/// </summary>
		private RequestFieldModel() : base( new ModelParameters { Mode = ModelCreationMode.Clean } ) { } // For JSON.NET

		/// <summary>
		/// JSON.NET uses this constructor. It receives only server_id and id and creates the base
		/// in FromJSON mode with them. JSON.NET then assigns the remaining JsonProperty members
		/// through their setters.
		/// </summary>
		[JsonConstructor]
		private RequestFieldModel (
			[JsonProperty] ServerIdentifier server_id,
			[JsonProperty] RowIdentifier id
		) : base( new ModelParameters {
			Mode = ModelCreationMode.FromJSON,
			server_id = server_id,
			id = id
		} ) { }

		/// <summary>
		/// Holds rule code as text; IField.field_barcode_scanner_getrow_code parses it into an
		/// expression on each read.
		/// </summary>
		[Column( "request_field_barcode_scanner_getrow_code" )]
		[JsonProperty( "request_field_barcode_scanner_getrow_code" )]
		public String request_field_barcode_scanner_getrow_code
		{
			// A null stored value reads as an empty string, so this getter never returns null and
			// the IsThereCode check in IField.field_barcode_scanner_getrow_code always receives a
			// string.
			get { return GetPropertyValue<String>( -1052095127226816929L ) ?? string.Empty; }
			// The value is stored as given, null included; only reads apply the empty-string
			// fallback. The getter and setter share one key, so a write here is what the getter
			// above returns.
			set { SetPropertyValue<String>( -1052095127226816929L, value ); }
		}

		/// <summary>
		/// Flags such as this one are stored as UInt32 and mean true only when the value is exactly
		/// 1; 0, 2 or any other value reads as false through IField.
		/// </summary>
		[Column( "request_field_cachekey_include_field" )]
		[JsonProperty( "request_field_cachekey_include_field" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_cachekey_include_field
		{
			// Unlike the string properties there is no fallback here; what an unset key yields
			// depends on the base GetPropertyValue.
			get { return GetPropertyValue<UInt32>( -1080965644657235739L ); }
			set { SetPropertyValue<UInt32>( -1080965644657235739L, value ); }
		}

		/// <summary>
		/// Read through IField.field_cachekey_include_formdata, which is true only when this holds
		/// 1.
		/// </summary>
		[Column( "request_field_cachekey_include_formdata" )]
		[JsonProperty( "request_field_cachekey_include_formdata" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_cachekey_include_formdata
		{
			get { return GetPropertyValue<UInt32>( -7360798786991704648L ); }
			set { SetPropertyValue<UInt32>( -7360798786991704648L, value ); }
		}

		/// <summary>
		/// Feeds IField.field_cachekey_include_entity, since no IField member carries the issue
		/// name.
		/// </summary>
		[Column( "request_field_cachekey_include_issue" )]
		[JsonProperty( "request_field_cachekey_include_issue" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_cachekey_include_issue
		{
			get { return GetPropertyValue<UInt32>( -4032475996491098829L ); }
			set { SetPropertyValue<UInt32>( -4032475996491098829L, value ); }
		}

		/// <summary>
		/// Read as IField.field_cachekey_include_lifecycleevent with the same equals-1 test.
		/// </summary>
		[Column( "request_field_cachekey_include_lifecycleevent" )]
		[JsonProperty( "request_field_cachekey_include_lifecycleevent" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_cachekey_include_lifecycleevent
		{
			get { return GetPropertyValue<UInt32>( -1336455845179526618L ); }
			set { SetPropertyValue<UInt32>( -1336455845179526618L, value ); }
		}

		/// <summary>
		/// Read as IField.field_cachekey_include_shop with the same equals-1 test.
		/// </summary>
		[Column( "request_field_cachekey_include_shop" )]
		[JsonProperty( "request_field_cachekey_include_shop" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_cachekey_include_shop
		{
			get { return GetPropertyValue<UInt32>( -7662093136937380843L ); }
			set { SetPropertyValue<UInt32>( -7662093136937380843L, value ); }
		}

		/// <summary>
		/// Read as IField.field_cachekey_include_status with the same equals-1 test.
		/// </summary>
		[Column( "request_field_cachekey_include_status" )]
		[JsonProperty( "request_field_cachekey_include_status" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_cachekey_include_status
		{
			get { return GetPropertyValue<UInt32>( -6030457824437865052L ); }
			set { SetPropertyValue<UInt32>( -6030457824437865052L, value ); }
		}

		/// <summary>
		/// Only reported through IField.field_has_barcode_scanner; the scanner rule code is parsed
		/// whether or not this holds 1.
		/// </summary>
		[Column( "request_field_has_barcode_scanner" )]
		[JsonProperty( "request_field_has_barcode_scanner" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_has_barcode_scanner
		{
			get { return GetPropertyValue<UInt32>( -5263653532997332181L ); }
			set { SetPropertyValue<UInt32>( -5263653532997332181L, value ); }
		}

		/// <summary>
		/// Empty when unset, and passed unchanged to IField.field_helptext.
		/// </summary>
		[Column( "request_field_helptext" )]
		[JsonProperty( "request_field_helptext" )]
		public String request_field_helptext
		{
			get { return GetPropertyValue<String>( -5623252106123466714L ) ?? string.Empty; }
			set { SetPropertyValue<String>( -5623252106123466714L, value ); }
		}

		/// <summary>
		/// Exposed as IField.field_in_database. For example, a stored 1 gives true and a stored 2
		/// gives false.
		/// </summary>
		[Column( "request_field_in_database" )]
		[JsonProperty( "request_field_in_database" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_in_database
		{
			get { return GetPropertyValue<UInt32>( 8509191074687362142L ); }
			set { SetPropertyValue<UInt32>( 8509191074687362142L, value ); }
		}

		/// <summary>
		/// The IField members below do not expose this flag or request_field_is_watcher, so form
		/// code that goes through IField cannot see them.
		/// </summary>
		[Column( "request_field_is_assignee" )]
		[JsonProperty( "request_field_is_assignee" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_is_assignee
		{
			get { return GetPropertyValue<UInt32>( -6459681000114425576L ); }
			set { SetPropertyValue<UInt32>( -6459681000114425576L, value ); }
		}

		/// <summary>
		/// This and the three following is_shared columns each map to one Boolean sharing member at
		/// the end of the class.
		/// </summary>
		[Column( "request_field_is_shared_allow_inconsistency" )]
		[JsonProperty( "request_field_is_shared_allow_inconsistency" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_is_shared_allow_inconsistency
		{
			get { return GetPropertyValue<UInt32>( 5347010073836246377L ); }
			set { SetPropertyValue<UInt32>( 5347010073836246377L, value ); }
		}

		[Column( "request_field_is_shared_ask_confirmation" )]
		[JsonProperty( "request_field_is_shared_ask_confirmation" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_is_shared_ask_confirmation
		{
			get { return GetPropertyValue<UInt32>( 6677598598981005258L ); }
			set { SetPropertyValue<UInt32>( 6677598598981005258L, value ); }
		}

		[Column( "request_field_is_shared_on_create" )]
		[JsonProperty( "request_field_is_shared_on_create" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_is_shared_on_create
		{
			get { return GetPropertyValue<UInt32>( 2214930182097086101L ); }
			set { SetPropertyValue<UInt32>( 2214930182097086101L, value ); }
		}

		[Column( "request_field_is_shared_on_edit" )]
		[JsonProperty( "request_field_is_shared_on_edit" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_is_shared_on_edit
		{
			get { return GetPropertyValue<UInt32>( 7328581187196989417L ); }
			set { SetPropertyValue<UInt32>( 7328581187196989417L, value ); }
		}

		/// <summary>
		/// Like request_field_is_assignee, this value is readable only from the model itself and
		/// not from an IField reference.
		/// </summary>
		[Column( "request_field_is_watcher" )]
		[JsonProperty( "request_field_is_watcher" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_is_watcher
		{
			get { return GetPropertyValue<UInt32>( 8260352565185000658L ); }
			set { SetPropertyValue<UInt32>( 8260352565185000658L, value ); }
		}

		/// <summary>
		/// Exposed as IField.field_name, never null on read.
		/// </summary>
		[Column( "request_field_name" )]
		[JsonProperty( "request_field_name" )]
		public String request_field_name
		{
			get { return GetPropertyValue<String>( -2613079397022954688L ) ?? string.Empty; }
			set { SetPropertyValue<String>( -2613079397022954688L, value ); }
		}

		/// <summary>
		/// The four source columns map one to one onto IField.field_source through field_source4,
		/// and each is empty rather than null on read.
		/// </summary>
		[Column( "request_field_source" )]
		[JsonProperty( "request_field_source" )]
		public String request_field_source
		{
			get { return GetPropertyValue<String>( -2734624575707517621L ) ?? string.Empty; }
			set { SetPropertyValue<String>( -2734624575707517621L, value ); }
		}

		/// <summary>
		/// Parsed by IField.field_source_transform_label_code. Text that
		/// ExpressionHelper.IsThereCode reports as holding no code yields null there instead of an
		/// expression.
		/// </summary>
		[Column( "request_field_source_transform_label_request_rule_code" )]
		[JsonProperty( "request_field_source_transform_label_request_rule_code" )]
		public String request_field_source_transform_label_request_rule_code
		{
			get { return GetPropertyValue<String>( -8554447782720080953L ) ?? string.Empty; }
			set { SetPropertyValue<String>( -8554447782720080953L, value ); }
		}

		/// <summary>
		/// Parsed by IField.field_source_transform_row_code under the same null-on-no-code check.
		/// </summary>
		[Column( "request_field_source_transform_row_request_rule_code" )]
		[JsonProperty( "request_field_source_transform_row_request_rule_code" )]
		public String request_field_source_transform_row_request_rule_code
		{
			get { return GetPropertyValue<String>( -7469962674941126059L ) ?? string.Empty; }
			set { SetPropertyValue<String>( -7469962674941126059L, value ); }
		}

		[Column( "request_field_source2" )]
		[JsonProperty( "request_field_source2" )]
		public String request_field_source2
		{
			get { return GetPropertyValue<String>( 2612601140691743664L ) ?? string.Empty; }
			set { SetPropertyValue<String>( 2612601140691743664L, value ); }
		}

		[Column( "request_field_source3" )]
		[JsonProperty( "request_field_source3" )]
		public String request_field_source3
		{
			get { return GetPropertyValue<String>( 9166602435667596845L ) ?? string.Empty; }
			set { SetPropertyValue<String>( 9166602435667596845L, value ); }
		}

		[Column( "request_field_source4" )]
		[JsonProperty( "request_field_source4" )]
		public String request_field_source4
		{
			get { return GetPropertyValue<String>( -222968415516958035L ) ?? string.Empty; }
			set { SetPropertyValue<String>( -222968415516958035L, value ); }
		}

		/// <summary>
		/// Exposed as IField.field_title.
		/// </summary>
		[Column( "request_field_title" )]
		[JsonProperty( "request_field_title" )]
		public String request_field_title
		{
			get { return GetPropertyValue<String>( 6632410147276920422L ) ?? string.Empty; }
			set { SetPropertyValue<String>( 6632410147276920422L, value ); }
		}

		/// <summary>
		/// Exposed as IField.field_type as raw text, with no parsing or validation here.
		/// </summary>
		[Column( "request_field_type" )]
		[JsonProperty( "request_field_type" )]
		public String request_field_type
		{
			get { return GetPropertyValue<String>( 6169043697925644756L ) ?? string.Empty; }
			set { SetPropertyValue<String>( 6169043697925644756L, value ); }
		}

		/// <summary>
		/// Feeds IField.field_use_app_cell_layout.
		/// </summary>
		[Column( "request_field_use_app_cell_layout" )]
		[JsonProperty( "request_field_use_app_cell_layout" )]
		[JsonConverter( typeof( UnsignedIntConverter ) )]
		public UInt32 request_field_use_app_cell_layout
		{
			get { return GetPropertyValue<UInt32>( 3202393806821330638L ); }
			set { SetPropertyValue<UInt32>( 3202393806821330638L, value ); }
		}

		/// <summary>
		/// Returns the base id, the same value the parsed expressions carry as CodeEntityId.
		/// </summary>
		RowIdentifier IField.field_id { get { return id; } }

		/// <summary>
		/// The string members pass the model properties through, so through IField they are empty
		/// rather than null when the column is unset.
		/// </summary>
		String IField.field_title { get { return request_field_title; } }

		String IField.field_name { get { return request_field_name; } }

		String IField.field_type { get { return request_field_type; } }

		String IField.field_source { get { return request_field_source; } }

		String IField.field_source2 { get { return request_field_source2; } }

		String IField.field_source3 { get { return request_field_source3; } }

		String IField.field_source4 { get { return request_field_source4; } }

		/// <summary>
		/// Returns null when the text holds no code; otherwise it parses on every access, tagging
		/// the result with table, column and row id so an expression can be traced back to its
		/// source cell.
		/// </summary>
		IExpression IField.field_source_transform_row_code { get { if (!ExpressionHelper.IsThereCode(request_field_source_transform_row_request_rule_code)) return null; return RequestRuleContext.ParseCode(_wrapper, request_field_source_transform_row_request_rule_code, new ExpressionSource{ CodeTableName = Table.TableName, CodeColumnName = "request_field_source_transform_row_request_rule_code", CodeEntityId = id } ); } }

		/// <summary>
		/// Parses the label-transform rule with the same null-on-no-code rule and source tagging as
		/// the row transform.
		/// </summary>
		IExpression IField.field_source_transform_label_code { get { if (!ExpressionHelper.IsThereCode(request_field_source_transform_label_request_rule_code)) return null; return RequestRuleContext.ParseCode(_wrapper, request_field_source_transform_label_request_rule_code, new ExpressionSource{ CodeTableName = Table.TableName, CodeColumnName = "request_field_source_transform_label_request_rule_code", CodeEntityId = id } ); } }

		/// <summary>
		/// Parses the scanner row-lookup rule in the same way, regardless of the
		/// request_field_has_barcode_scanner flag.
		/// </summary>
		IExpression IField.field_barcode_scanner_getrow_code { get { if (!ExpressionHelper.IsThereCode(request_field_barcode_scanner_getrow_code)) return null; return RequestRuleContext.ParseCode(_wrapper, request_field_barcode_scanner_getrow_code, new ExpressionSource{ CodeTableName = Table.TableName, CodeColumnName = "request_field_barcode_scanner_getrow_code", CodeEntityId = id } ); } }

		/// <summary>
		/// Same empty-not-null behaviour as the other string members.
		/// </summary>
		String IField.field_helptext { get { return request_field_helptext; } }

		/// <summary>
		/// Only the value 1 counts as true; every other stored number maps to false.
		/// </summary>
		Boolean IField.field_use_app_cell_layout { get { return request_field_use_app_cell_layout == 1; } }

		/// <summary>
		/// Example: request_field_in_database holding 1 yields true, and 0 or 3 yields false.
		/// </summary>
		Boolean IField.field_in_database { get { return request_field_in_database == 1; } }

		/// <summary>
		/// Reports only the flag; it does not check whether
		/// request_field_barcode_scanner_getrow_code holds code.
		/// </summary>
		Boolean IField.field_has_barcode_scanner { get { return request_field_has_barcode_scanner == 1; } }

		/// <summary>
		/// The cache-key members below each test one column for exactly 1, so an unset or
		/// out-of-range value leaves that part out.
		/// </summary>
		Boolean IField.field_cachekey_include_field { get { return request_field_cachekey_include_field == 1; } }

		Boolean IField.field_cachekey_include_formdata { get { return request_field_cachekey_include_formdata == 1; } }

		/// <summary>
		/// The generic "entity" flag maps to the issue column, because in this module the entity a
		/// field belongs to is a request issue.
		/// </summary>
		Boolean IField.field_cachekey_include_entity { get { return request_field_cachekey_include_issue == 1; } }

		/// <summary>
		/// Same equals-1 test on the shop column.
		/// </summary>
		Boolean IField.field_cachekey_include_shop { get { return request_field_cachekey_include_shop == 1; } }

		Boolean IField.field_cachekey_include_status { get { return request_field_cachekey_include_status == 1; } }

		/// <summary>
		/// Same equals-1 test on the lifecycle-event column.
		/// </summary>
		Boolean IField.field_cachekey_include_lifecycleevent { get { return request_field_cachekey_include_lifecycleevent == 1; } }

		/// <summary>
		/// Declared public rather than as an explicit IField member, so it can be read from a
		/// RequestFieldModel reference without a cast. The other sharing members need an IField
		/// reference.
		/// </summary>
		public Boolean field_is_shared_on_create { get { return request_field_is_shared_on_create == 1; } }

		/// <summary>
		/// Explicit like the remaining sharing members, so it is reachable only through an IField
		/// reference.
		/// </summary>
		Boolean IField.field_is_shared_on_edit { get { return request_field_is_shared_on_edit == 1; } }

		Boolean IField.field_is_shared_ask_confirmation { get { return request_field_is_shared_ask_confirmation == 1; } }

		/// <summary>
		/// The four sharing flags are exposed one to one; combining them is left to the code that
		/// reads IField.
		/// </summary>
		Boolean IField.field_is_shared_allow_inconsistency { get { return request_field_is_shared_allow_inconsistency == 1; } }
	}
}
