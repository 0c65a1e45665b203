/*
 * Declares the expression_function table schema: code and module as strings, an int language
 * version, and a name that must be unique.
 */
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
using global::System;
using Divisions = global::ALVITIA.Models.Divisions;
using float32 = global::System.Single;
using float64 = global::System.Double;
using global::ALVITIA.Standard;

using Newtonsoft.Json;

public sealed class
ExpressionFunctionTable
:
	Table
{
	public
	ExpressionFunctionTable
	()
	:
		base
		(
			name : "expression_function"
			,
			modelType : typeof( ExpressionFunctionModel )
		)
	{
		this.AddMapping( "expression_function_code", typeof( string ) );

		this.AddMapping( "expression_function_language_version", typeof( int ) );

		this.AddMapping( "expression_function_module", typeof( string ) );

		// isUnique makes the name column unique, so two rows cannot share a name.
		this.AddMapping( "expression_function_name", typeof( string ), isUnique: true );
	}
}

} // namespace
