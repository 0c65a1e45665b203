/*
 * Maps one row of the "expression_function" table: a named function with its code text, its module
 * and a language version number. The row only stores these values, and each property goes through
 * the base class's GetPropertyValue/SetPropertyValue with its own fixed numeric key. String
 * columns return an empty string for a stored null; the version is a signed integer that
 * IntConverter serializes for JSON.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
namespace ALVITIA.Models
{
	[Table("expression_function")]
	public sealed class ExpressionFunctionModel : Model<ExpressionFunctionTable>
	{

		/****************************************
		 * Constructor for TableInstance
		 * DO NOT USE FOR ANYTHING ELSE
		 * USE TableInstance.GetRow() INSTEAD!
		 ****************************************/
		public ExpressionFunctionModel(ModelParameters parameters) : base(parameters) { }

		/****************************************
		 * Temporary Constructor for Serialization
		 * DO NOT USE FOR ANYTHING ELSE
		 ****************************************/
		[JsonConstructor]
		private ExpressionFunctionModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters() { Mode = ModelCreationMode.JSON, server_id = server_id, id = id }) {
		}

		/****************************************
		 * Temporary Constructor for designer support
		 * DO NOT USE FOR ANYTHING ELSE
		 ****************************************/
		private ExpressionFunctionModel() : base(new ModelParameters() { Mode = ModelCreationMode.DESIGNER }) {
		}

		/// <summary>
		/// The function's code is kept as raw text, and a missing value reads back as an empty
		/// string rather than null.
		/// </summary>
		[Column("expression_function_code"), JsonProperty("expression_function_code")]
		public string expression_function_code
		{
			get { return GetPropertyValue<string>(6389707876425747184) ?? string.Empty; }
			set { SetPropertyValue(6389707876425747184, value); }
		}

		/// <summary>
		/// A signed int that IntConverter handles for JSON. Unlike the string columns, an unset
		/// value comes back as the int default from GetPropertyValue.
		/// </summary>
		[Column("expression_function_language_version"), JsonProperty("expression_function_language_version"), JsonConverter(typeof(IntConverter))]
		public int expression_function_language_version
		{
			get { return GetPropertyValue<int>(5256718257836481023); }
			set { SetPropertyValue(5256718257836481023, value); }
		}

		[Column("expression_function_module"), JsonProperty("expression_function_module")]
		public string expression_function_module
		{
			get { return GetPropertyValue<string>(159144892768119749) ?? string.Empty; }
			set { SetPropertyValue(159144892768119749, value); }
		}

		/// <summary>
		/// The name is the only Indexed column in this table.
		/// </summary>
		[Column("expression_function_name"), JsonProperty("expression_function_name"), Indexed]
		public string expression_function_name
		{
			get { return GetPropertyValue<string>(-7342157812794147712) ?? string.Empty; }
			set { SetPropertyValue(-7342157812794147712, value); }
		}

	}

}
