/*
 * Represents one dunning row, holding its date, up to three email addresses, an external email
 * time, a finished date, a shop reference and a status. Values live in the base class, keyed by
 * PropertyNameHash entries. GetShop resolves dunning_shop_id to a ShopModel through GetRelated.
 * Status maps the raw unsigned column to the DunningStatus enum in both directions. DunningTable
 * declares the matching column names and types.
 */
using System.Linq;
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
/// Bound to the dunning table, with DunningTable as its schema.
/// </summary>
[Table("dunning")]
public sealed
class
DunningModel
:
	Model< DunningTable >
{
	public
	DunningModel
	(
	ModelParameters
	parameters
	)
	:
		base(parameters)
	{}

	private
	DunningModel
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
	/// Newtonsoft.Json builds the instance here from server_id and id in Deserialized mode, then
	/// sets the remaining columns through their setters.
	/// </summary>
	[JsonConstructor]
	private
	DunningModel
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
	/// Returns the first ShopModel that GetRelated yields for dunning_shop_id, or null when the
	/// sequence is null or empty.
	/// </summary>
	public
	ShopModel
	GetShop
	()
	{
		var shop_s = base.GetRelated<ShopModel>
		(
			this.dunning_shop_id
		);

		return shop_s?.FirstOrDefault();
	}

	/// <summary>
	/// Gets/Sets dunning_date
    /// </summary>
	[Column( "dunning_date" )]
	[JsonProperty( "dunning_date" ), JsonConverter( typeof( ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter ) )]
	public UnixTimestamp dunning_date
	{
		// Dates are UnixTimestamp values, serialized through UnixTimestampWrittenOutConverter and
		// not coalesced on read.
		get { return base.GetPropertyValue< UnixTimestamp >( PropertyNameHash.dunning_date /* -2793402167364913258L */ ) ; }
		set { base.SetPropertyValue< UnixTimestamp >( PropertyNameHash.dunning_date /* -2793402167364913258L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets dunning_email_1_address
    /// </summary>
	[Column( "dunning_email_1_address" )]
	[JsonProperty( "dunning_email_1_address" )]
	public string dunning_email_1_address
	{
		// The three addresses are separate columns, not a list. An unset or null address reads as
		// string.Empty, so a caller can test for absence with a length check.
		get { return base.GetPropertyValue< string >( PropertyNameHash.dunning_email_1_address /* -6251947480226416550L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.dunning_email_1_address /* -6251947480226416550L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets dunning_email_2_address
    /// </summary>
	[Column( "dunning_email_2_address" )]
	[JsonProperty( "dunning_email_2_address" )]
	public string dunning_email_2_address
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.dunning_email_2_address /* 5359290246452645894L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.dunning_email_2_address /* 5359290246452645894L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets dunning_email_3_address
    /// </summary>
	[Column( "dunning_email_3_address" )]
	[JsonProperty( "dunning_email_3_address" )]
	public string dunning_email_3_address
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.dunning_email_3_address /* 1926414405875479496L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.dunning_email_3_address /* 1926414405875479496L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets dunning_external_email_time
    /// </summary>
	[Column( "dunning_external_email_time" )]
	[JsonProperty( "dunning_external_email_time" ), JsonConverter( typeof( ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter ) )]
	public UnixTimestamp dunning_external_email_time
	{
		get { return base.GetPropertyValue< UnixTimestamp >( PropertyNameHash.dunning_external_email_time /* 6999077503085677308L */ ) ; }
		set { base.SetPropertyValue< UnixTimestamp >( PropertyNameHash.dunning_external_email_time /* 6999077503085677308L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets dunning_finished_date
    /// </summary>
	[Column( "dunning_finished_date" )]
	[JsonProperty( "dunning_finished_date" ), JsonConverter( typeof( ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter ) )]
	public UnixTimestamp dunning_finished_date
	{
		get { return base.GetPropertyValue< UnixTimestamp >( PropertyNameHash.dunning_finished_date /* 4516917641035249157L */ ) ; }
		set { base.SetPropertyValue< UnixTimestamp >( PropertyNameHash.dunning_finished_date /* 4516917641035249157L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets dunning_shop_id
    /// </summary>
	[Column( "dunning_shop_id" )]
	[JsonProperty( "dunning_shop_id" )]
	public RowIdentifier dunning_shop_id
	{
		get { return base.GetPropertyValue< RowIdentifier >( PropertyNameHash.dunning_shop_id /* 6160822507633465137L */ ) ; }
		set { base.SetPropertyValue< RowIdentifier >( PropertyNameHash.dunning_shop_id /* 6160822507633465137L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets dunning_status
    /// </summary>
	[Column( "dunning_status" )]
	[JsonProperty( "dunning_status" ), JsonConverter( typeof( ALVITIA.Standard.JsonConverters.UnsignedIntConverter ) )]
	public uint dunning_status
	{
		get { return base.GetPropertyValue< uint >( PropertyNameHash.dunning_status /* -8480510003401000826L */ ) ; }
		set { base.SetPropertyValue< uint >( PropertyNameHash.dunning_status /* -8480510003401000826L */ , value ) ; }
	}

	/// <summary>
	/// JsonIgnore leaves only dunning_status in JSON. The cast checks no range, so an undefined
	/// stored number comes back as an unnamed DunningStatus value.
	/// </summary>
	[JsonIgnore]
	public DunningStatus Status
	{
		get { return (DunningStatus)this.dunning_status; }
		set { this.dunning_status = (uint)value; }
	}


} // class

/// <summary>
/// Schema for dunning, with the mappings in the same order as the model's properties.
/// </summary>
public sealed class
DunningTable
:
	Table
{


	public
	DunningTable
	()
	:
		base
		(
			name : "dunning"
			,
			modelType : typeof( DunningModel )
		)
	{

		this.AddMapping(  "dunning_date", typeof( UnixTimestamp ) );

		this.AddMapping(  "dunning_email_1_address", typeof( string ) );

		this.AddMapping(  "dunning_email_2_address", typeof( string ) );

		this.AddMapping(  "dunning_email_3_address", typeof( string ) );

		this.AddMapping(  "dunning_external_email_time", typeof( UnixTimestamp ) );

		this.AddMapping(  "dunning_finished_date", typeof( UnixTimestamp ) );

		this.AddMapping(  "dunning_shop_id", typeof( RowIdentifier ) );

		this.AddMapping(  "dunning_status", typeof( uint ) );

	}
}

} // namespace
