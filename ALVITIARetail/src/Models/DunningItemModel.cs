/*
 * Models one dunning_item row and the table schema behind it. Column values live in the base
 * class, keyed by PropertyNameHash entries. Three getters resolve the stored dunning, product and
 * list type product identifiers to related models through GetRelated, returning null when nothing
 * matches. Status gives an enum view over the raw unsigned status column and writes back through
 * it.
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
/// Bound to the dunning_item table, with DunningItemTable as its schema.
/// </summary>
[Table("dunning_item")]
public sealed
class
DunningItemModel
:
	Model< DunningItemTable >
{
	public
	DunningItemModel
	(
	ModelParameters
	parameters
	)
	:
		base(parameters)
	{}

	private
	DunningItemModel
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
	/// Deserialization entry point: binds server_id and id into Deserialized mode before
	/// Newtonsoft.Json fills the other columns.
	/// </summary>
	[JsonConstructor]
	private
	DunningItemModel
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
	/// Resolves the parent dunning from dunning_item_dunning_id and returns null for a null or
	/// empty result.
	/// </summary>
	public
	DunningModel
	GetDunning
	()
	{
		var dunning_s = base.GetRelated<DunningModel>
		(
			this.dunning_item_dunning_id
		);

		return dunning_s?.FirstOrDefault();
	}
	public
	ProductModel
	GetProduct
	()
	{
		var product_s = base.GetRelated<ProductModel>
		(
			this.dunning_item_product_id
		);

		return product_s?.FirstOrDefault();
	}
	/// <summary>
	/// Keyed by dunning_item_type_product_id, not by dunning_item_product_id, which GetProduct
	/// uses.
	/// </summary>
	public
	ListTypeProductModel
	GetListTypeProduct
	()
	{
		var listtypeproduct_s = base.GetRelated<ListTypeProductModel>
		(
			this.dunning_item_type_product_id
		);

		return listtypeproduct_s?.FirstOrDefault();
	}

	/// <summary>
	/// Gets/Sets dunning_item_dunning_id
    /// </summary>
	[Column( "dunning_item_dunning_id" )]
	[JsonProperty( "dunning_item_dunning_id" )]
	public RowIdentifier dunning_item_dunning_id
	{
		get { return base.GetPropertyValue< RowIdentifier >( PropertyNameHash.dunning_item_dunning_id /* 7956557121764521207L */ ) ; }
		set { base.SetPropertyValue< RowIdentifier >( PropertyNameHash.dunning_item_dunning_id /* 7956557121764521207L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets dunning_item_overdue_date
    /// </summary>
	[Column( "dunning_item_overdue_date" )]
	[JsonProperty( "dunning_item_overdue_date" ), JsonConverter( typeof( ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter ) )]
	public UnixTimestamp dunning_item_overdue_date
	{
		get { return base.GetPropertyValue< UnixTimestamp >( PropertyNameHash.dunning_item_overdue_date /* -7612746394928181292L */ ) ; }
		set { base.SetPropertyValue< UnixTimestamp >( PropertyNameHash.dunning_item_overdue_date /* -7612746394928181292L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets dunning_item_product_id
    /// </summary>
	[Column( "dunning_item_product_id" )]
	[JsonProperty( "dunning_item_product_id" )]
	public RowIdentifier dunning_item_product_id
	{
		get { return base.GetPropertyValue< RowIdentifier >( PropertyNameHash.dunning_item_product_id /* 9190891463163498150L */ ) ; }
		set { base.SetPropertyValue< RowIdentifier >( PropertyNameHash.dunning_item_product_id /* 9190891463163498150L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets dunning_item_return_time
    /// </summary>
	[Column( "dunning_item_return_time" )]
	[JsonProperty( "dunning_item_return_time" ), JsonConverter( typeof( ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter ) )]
	public UnixTimestamp dunning_item_return_time
	{
		get { return base.GetPropertyValue< UnixTimestamp >( PropertyNameHash.dunning_item_return_time /* -1627884240750035468L */ ) ; }
		set { base.SetPropertyValue< UnixTimestamp >( PropertyNameHash.dunning_item_return_time /* -1627884240750035468L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets dunning_item_status
    /// </summary>
	[Column( "dunning_item_status" )]
	[JsonProperty( "dunning_item_status" ), JsonConverter( typeof( ALVITIA.Standard.JsonConverters.UnsignedIntConverter ) )]
	public uint dunning_item_status
	{
		// Raw numeric status as persisted and serialized; Status is a typed view of this same
		// value.
		get { return base.GetPropertyValue< uint >( PropertyNameHash.dunning_item_status /* -8780414222997658525L */ ) ; }
		set { base.SetPropertyValue< uint >( PropertyNameHash.dunning_item_status /* -8780414222997658525L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets dunning_item_type_product_id
    /// </summary>
	[Column( "dunning_item_type_product_id" )]
	[JsonProperty( "dunning_item_type_product_id" )]
	public RowIdentifier dunning_item_type_product_id
	{
		get { return base.GetPropertyValue< RowIdentifier >( PropertyNameHash.dunning_item_type_product_id /* -9031540576296335198L */ ) ; }
		set { base.SetPropertyValue< RowIdentifier >( PropertyNameHash.dunning_item_type_product_id /* -9031540576296335198L */ , value ) ; }
	}

	/// <summary>
	/// JsonIgnore keeps this out of JSON, so only dunning_item_status is serialized. The cast
	/// checks no range: a stored 7 with no matching member reads back as (DunningItemStatus)7.
	/// Writes go through dunning_item_status, so both views always agree.
	/// </summary>
	[JsonIgnore]
	public DunningItemStatus Status
	{
		get { return (DunningItemStatus)this.dunning_item_status; }
		set { this.dunning_item_status = (uint)value; }
	}


} // class

/// <summary>
/// Schema for dunning_item, with one mapping per column of the model above.
/// </summary>
public sealed class
DunningItemTable
:
	Table
{


	public
	DunningItemTable
	()
	:
		base
		(
			name : "dunning_item"
			,
			modelType : typeof( DunningItemModel )
		)
	{

		this.AddMapping(  "dunning_item_dunning_id", typeof( RowIdentifier ) );

		this.AddMapping(  "dunning_item_overdue_date", typeof( UnixTimestamp ) );

		this.AddMapping(  "dunning_item_product_id", typeof( RowIdentifier ) );

		this.AddMapping(  "dunning_item_return_time", typeof( UnixTimestamp ) );

		this.AddMapping(  "dunning_item_status", typeof( uint ) );

		this.AddMapping(  "dunning_item_type_product_id", typeof( RowIdentifier ) );

	}
}

} // namespace
