/*
 * Models an expression_playground row with three string columns: code, name and user guid. Values
 * live in the base class, keyed by PropertyNameHash entries, and each getter returns string.Empty
 * for a stored null. The model has no related-model lookups.
 */
using ALVITIA;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
using global::System;
using Divisions = global::ALVITIA.Models.Divisions;
using float32 = global::System.Single;
using float64 = global::System.Double;
using global::ALVITIA.Standard;

using Newtonsoft.Json;

/// <summary>
/// Unlike the other models here, this class is not sealed, so it can be subclassed.
/// </summary>
[Table("expression_playground")]
public
class
ExpressionPlaygroundModel
:
	Model< ExpressionPlaygroundTable >
{
	public
	ExpressionPlaygroundModel
	(
	ModelParameters
	parameters
	)
	:
		base(parameters)
	{}

	private
	ExpressionPlaygroundModel
	()
	:
		base
		(
			new ModelParameters
			{
				Mode = ModelCreationMode.Uninitialized
			}
		)
	{}

	/// <summary>
	/// Deserialization constructor: Newtonsoft.Json passes server_id and id into Deserialized mode,
	/// then assigns the three string properties by their JSON names.
	/// </summary>
	[JsonConstructor]
	private
	ExpressionPlaygroundModel
	(
	[JsonProperty]
	ServerIdentifier	server_id
	,
	[JsonProperty]
	RowIdentifier	id
	)
	:
		base
		(
			new ModelParameters
			{
				Mode = ModelCreationMode.Deserialized
				,
				server_id = server_id
				,
				id = id
			}
		)
	{}


	/// <summary>
	/// Gets/Sets expression_playground_code
    /// </summary>
	[Column( "expression_playground_code" )]
	[JsonProperty( "expression_playground_code" )]
	public string expression_playground_code
	{
		// Null stored values read as string.Empty, but a null written through the setter is stored
		// unchanged.
		get { return base.GetPropertyValue< string >( PropertyNameHash.expression_playground_code /* 6385874948135474294L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.expression_playground_code /* 6385874948135474294L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets expression_playground_name
    /// </summary>
	[Column( "expression_playground_name" )]
	[JsonProperty( "expression_playground_name" )]
	public string expression_playground_name
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.expression_playground_name /* -7986709799115207279L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.expression_playground_name /* -7986709799115207279L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets expression_playground_user_guid
    /// </summary>
	[Column( "expression_playground_user_guid" )]
	[JsonProperty( "expression_playground_user_guid" )]
	public string expression_playground_user_guid
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.expression_playground_user_guid /* 7378858921811650608L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.expression_playground_user_guid /* 7378858921811650608L */ , value ) ; }
	}

} // class

} // namespace
