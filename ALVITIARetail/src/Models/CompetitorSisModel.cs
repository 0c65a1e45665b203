/*
 * Exposes one row of the competitor_sis table as a typed model, and registers the column schema
 * that model is read and written through. Every column property hands its value to the base
 * class's GetPropertyValue and SetPropertyValue, keyed by a PropertyNameHash entry, so the model
 * keeps no fields of its own. GetShop and GetCompetitor follow the stored row identifiers to
 * related models. GetDivision builds on GetCompetitor and falls back to a locally built Division
 * when no competitor or division is found. CompetitorSisTable lists the same column names and CLR
 * types that the model's Column attributes declare.
 */
using System.Linq;
using ALVITIA;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
using global::System;
using float32 = global::System.Single;
using float64 = global::System.Double;
using global::ALVITIA.Standard;

using Newtonsoft.Json;

/// <summary>
/// The Table attribute binds this class to the competitor_sis table. The generic argument ties it
/// to CompetitorSisTable, which supplies the column mappings.
/// </summary>
[Table("competitor_sis")]
public sealed
class
CompetitorSisModel
:
	Model< CompetitorSisTable >
{
	/// <summary>
	/// Passes the caller's parameters to the base unchanged, so the caller chooses the creation
	/// mode and identifiers.
	/// </summary>
	public
	CompetitorSisModel
	(
	ModelParameters
	parameters
	)
	:
		base(parameters)
	{}

	/// <summary>
	/// Creates an instance in Uninitialized mode with no server or row identifier set.
	/// </summary>
	private
	CompetitorSisModel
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
	/// Newtonsoft.Json calls this marked constructor during deserialization, binding the server_id
	/// and id JSON properties to the base in Deserialized mode. It then sets the remaining
	/// JsonProperty columns through their setters.
	/// </summary>
	[JsonConstructor]
	private
	CompetitorSisModel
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


	public
	ShopModel
	GetShop
	()
	{
		// GetRelated yields a sequence of matches for the stored shop id rather than a single
		// model.
		var shop_s = base.GetRelated<ShopModel>
		(
			this.competitor_sis_shop_id
		);

		// The null-conditional guards against a null sequence, and FirstOrDefault covers an empty
		// one, so callers get null whenever no shop resolves.
		return shop_s?.FirstOrDefault();
	}

	public
	CompetitorModel
	GetCompetitor
	()
	{

		// Same lookup pattern as GetShop, keyed by competitor_sis_competitor_id. GetDivision
		// relies on this returning null when nothing is found.
		var competitor_s = base.GetRelated<CompetitorModel>
		(
			this.competitor_sis_competitor_id
		);


		return competitor_s?.FirstOrDefault();
	}

	/// <summary>
	/// Gets/Sets competitor_sis_alarm
    /// </summary>
	[Column( "competitor_sis_alarm" )]
	[JsonProperty( "competitor_sis_alarm" )]
	public string competitor_sis_alarm
	{
		// Each string getter turns a stored null into string.Empty, so readers never see null. The
		// setter stores the value as given, so setting null and then reading returns "".
		get { return base.GetPropertyValue< string >( PropertyNameHash.competitor_sis_alarm /* -6285406501044336643L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.competitor_sis_alarm /* -6285406501044336643L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets comments
    /// </summary>
	[Column( "competitor_sis_comment" )]
	[JsonProperty( "competitor_sis_comment" )]
	public string competitor_sis_comment
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.competitor_sis_comment /* 6073159417915020407L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.competitor_sis_comment /* 6073159417915020407L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_competitor_id
    /// </summary>
	[Column( "competitor_sis_competitor_id" )]
	[JsonProperty( "competitor_sis_competitor_id" )]
	public RowIdentifier competitor_sis_competitor_id
	{
		// RowIdentifier columns are returned as stored, with no fallback. This one is the key
		// GetCompetitor passes to GetRelated.
		get { return base.GetPropertyValue< RowIdentifier >( PropertyNameHash.competitor_sis_competitor_id /* 5717291955392872849L */ ) ; }
		set { base.SetPropertyValue< RowIdentifier >( PropertyNameHash.competitor_sis_competitor_id /* 5717291955392872849L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_cons
    /// </summary>
	[Column( "competitor_sis_cons" )]
	[JsonProperty( "competitor_sis_cons" )]
	public string competitor_sis_cons
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.competitor_sis_cons /* -4558768606069525678L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.competitor_sis_cons /* -4558768606069525678L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_current_campaign
    /// </summary>
	[Column( "competitor_sis_current_campaign" )]
	[JsonProperty( "competitor_sis_current_campaign" )]
	public string competitor_sis_current_campaign
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.competitor_sis_current_campaign /* 1016140394210417057L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.competitor_sis_current_campaign /* 1016140394210417057L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_customer_effect
    /// </summary>
	[Column( "competitor_sis_customer_effect" )]
	[JsonProperty( "competitor_sis_customer_effect" )]
	public string competitor_sis_customer_effect
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.competitor_sis_customer_effect /* -869952073972981863L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.competitor_sis_customer_effect /* -869952073972981863L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_customer_magnet
    /// </summary>
	[Column( "competitor_sis_customer_magnet" )]
	[JsonProperty( "competitor_sis_customer_magnet" )]
	public string competitor_sis_customer_magnet
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.competitor_sis_customer_magnet /* 3992662306851909973L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.competitor_sis_customer_magnet /* 3992662306851909973L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_distance_entry
    /// </summary>
	[Column( "competitor_sis_distance_entry" )]
	[JsonProperty( "competitor_sis_distance_entry" ), JsonConverter( typeof( ALVITIA.Standard.JsonConverters.UnsignedIntConverter ) )]
	public uint competitor_sis_distance_entry
	{
		// Unsigned integer column; the attribute routes its JSON form through
		// UnsignedIntConverter.
		get { return base.GetPropertyValue< uint >( PropertyNameHash.competitor_sis_distance_entry /* -1429999536557092319L */ ) ; }
		set { base.SetPropertyValue< uint >( PropertyNameHash.competitor_sis_distance_entry /* -1429999536557092319L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_distance_own_sis
    /// </summary>
	[Column( "competitor_sis_distance_own_sis" )]
	[JsonProperty( "competitor_sis_distance_own_sis" ), JsonConverter( typeof( ALVITIA.Standard.JsonConverters.UnsignedIntConverter ) )]
	public uint competitor_sis_distance_own_sis
	{
		get { return base.GetPropertyValue< uint >( PropertyNameHash.competitor_sis_distance_own_sis /* 5248685105165168846L */ ) ; }
		set { base.SetPropertyValue< uint >( PropertyNameHash.competitor_sis_distance_own_sis /* 5248685105165168846L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_innovation
    /// </summary>
	[Column( "competitor_sis_innovation" )]
	[JsonProperty( "competitor_sis_innovation" )]
	public string competitor_sis_innovation
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.competitor_sis_innovation /* 3445244153477906016L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.competitor_sis_innovation /* 3445244153477906016L */ , value ) ; }
	}


	/// <summary>
	/// Gets/Sets competitor_sis_location_from_entry
    /// </summary>
	[Column( "competitor_sis_location_from_entry" )]
	[JsonProperty( "competitor_sis_location_from_entry" )]
	public string competitor_sis_location_from_entry
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.competitor_sis_location_from_entry /* 1400567704626242291L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.competitor_sis_location_from_entry /* 1400567704626242291L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_location_score
    /// </summary>
	[Column( "competitor_sis_location_score" )]
	[JsonProperty( "competitor_sis_location_score" )]
	public string competitor_sis_location_score
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.competitor_sis_location_score /* -5630079056302975529L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.competitor_sis_location_score /* -5630079056302975529L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_photo_count
    /// </summary>
	[Column( "competitor_sis_photo_count" )]
	[JsonProperty( "competitor_sis_photo_count" ), JsonConverter( typeof( ALVITIA.Standard.JsonConverters.UnsignedIntConverter ) )]
	public uint competitor_sis_photo_count
	{
		get { return base.GetPropertyValue< uint >( PropertyNameHash.competitor_sis_photo_count /* -4776063372775243806L */ ) ; }
		set { base.SetPropertyValue< uint >( PropertyNameHash.competitor_sis_photo_count /* -4776063372775243806L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_pros
    /// </summary>
	[Column( "competitor_sis_pros" )]
	[JsonProperty( "competitor_sis_pros" )]
	public string competitor_sis_pros
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.competitor_sis_pros /* 1608879244245179763L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.competitor_sis_pros /* 1608879244245179763L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_shop_asset_guid
    /// </summary>
	[Column( "competitor_sis_shop_asset_guid" )]
	[JsonProperty( "competitor_sis_shop_asset_guid" )]
	public string competitor_sis_shop_asset_guid
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.competitor_sis_shop_asset_guid /* -4843305314487980872L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.competitor_sis_shop_asset_guid /* -4843305314487980872L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_shop_id
    /// </summary>
	[Column( "competitor_sis_shop_id" )]
	[JsonProperty( "competitor_sis_shop_id" )]
	public RowIdentifier competitor_sis_shop_id
	{
		// Key that GetShop passes to GetRelated.
		get { return base.GetPropertyValue< RowIdentifier >( PropertyNameHash.competitor_sis_shop_id /* 60173090901014093L */ ) ; }
		set { base.SetPropertyValue< RowIdentifier >( PropertyNameHash.competitor_sis_shop_id /* 60173090901014093L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_size_sqm
    /// </summary>
	[Column( "competitor_sis_size_sqm" )]
	[JsonProperty( "competitor_sis_size_sqm" ), JsonConverter( typeof( ALVITIA.Standard.JsonConverters.UnsignedIntConverter ) )]
	public uint competitor_sis_size_sqm
	{
		get { return base.GetPropertyValue< uint >( PropertyNameHash.competitor_sis_size_sqm /* 2260390258554069732L */ ) ; }
		set { base.SetPropertyValue< uint >( PropertyNameHash.competitor_sis_size_sqm /* 2260390258554069732L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_staff_presence_hex
    /// </summary>
	[Column( "competitor_sis_staff_presence_hex" )]
	[JsonProperty( "competitor_sis_staff_presence_hex" )]
	public string competitor_sis_staff_presence_hex
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.competitor_sis_staff_presence_hex /* 8480634582813880603L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.competitor_sis_staff_presence_hex /* 8480634582813880603L */ , value ) ; }
	}


	/// <summary>
	/// Gets/Sets competitor_sis_time_delivery
    /// </summary>
	[Column( "competitor_sis_time_delivery" )]
	[JsonProperty( "competitor_sis_time_delivery" ), JsonConverter( typeof( ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter ) )]
	public UnixTimestamp competitor_sis_time_delivery
	{
		// Timestamp columns are stored as UnixTimestamp, and their JSON passes through
		// UnixTimestampWrittenOutConverter.
		get { return base.GetPropertyValue< UnixTimestamp >( PropertyNameHash.competitor_sis_time_delivery /* -7989494966975956582L */ ) ; }
		set { base.SetPropertyValue< UnixTimestamp >( PropertyNameHash.competitor_sis_time_delivery /* -7989494966975956582L */ , value ) ; }
	}
	/// <summary>
	/// Gets/Sets competitor_sis_time_pickup
    /// </summary>

	[Column( "competitor_sis_time_pickup" )]
	[JsonProperty( "competitor_sis_time_pickup" ), JsonConverter( typeof( ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter ) )]
	public UnixTimestamp competitor_sis_time_pickup
	{
		get { return base.GetPropertyValue< UnixTimestamp >( PropertyNameHash.competitor_sis_time_pickup /* 1466405390618293212L */ ) ; }
		set { base.SetPropertyValue< UnixTimestamp >( PropertyNameHash.competitor_sis_time_pickup /* 1466405390618293212L */ , value ) ; }
	}

	/// <summary>
	/// Gets/Sets competitor_sis_visibility
    /// </summary>
	[Column( "competitor_sis_visibility" )]
	[JsonProperty( "competitor_sis_visibility" )]
	public string competitor_sis_visibility
	{
		get { return base.GetPropertyValue< string >( PropertyNameHash.competitor_sis_visibility /* -8926796035550852641L */ ) ?? string.Empty ; }
		set { base.SetPropertyValue< string >( PropertyNameHash.competitor_sis_visibility /* -8926796035550852641L */ , value ) ; }
	}

	public
	Division
	GetDivision
	()
	{

		// When GetCompetitor returns null, the chain stops and yields null without calling
		// GetDivision. Otherwise the competitor's result, a nullable Division, is taken as is.
		var division_o = GetCompetitor()
					?.GetDivision();


		// A found division is unwrapped. Otherwise a Division is built from the base's _wrapper,
		// this model's server_id, RowIdentifier.Zero for both identifiers, and the name
		// Divisions.CM.ToString(), so this method never returns null.
		return
			division_o != null
				? division_o.Value
				: new Division(
                    this._wrapper,
                    this.server_id,
                    RowIdentifier.Zero,
                    Divisions.CM.ToString(),
                    RowIdentifier.Zero
                );
	}

	/// <summary>
	/// The long and short display names translate the same key, so both return identical text.
	/// </summary>
	protected
	override
	string
	_getDisplayNameLong
	()
	{
		return "#competitor_sis".Translate();
	}

	protected
	override
	string
	_getDisplayNameShort
	()
	{
		return "#competitor_sis".Translate();
	}


} // class

/// <summary>
/// Schema for competitor_sis: the base constructor receives the table name and model type, then the
/// body adds one mapping per column.
/// </summary>
public sealed class
CompetitorSisTable
:
	Table
{


	public
	CompetitorSisTable
	()
	:
		base
		(
			name : "competitor_sis"
			,
			modelType : typeof( CompetitorSisModel )
		)
	{

		// Each mapping pairs with the model property that has the same Column name and CLR type,
		// for example competitor_sis_size_sqm with uint.
		this.AddMapping(  "competitor_sis_alarm", typeof( string ) );

		this.AddMapping(  "competitor_sis_comment", typeof( string ) );

		this.AddMapping(  "competitor_sis_competitor_id", typeof( RowIdentifier ) );

		this.AddMapping(  "competitor_sis_cons", typeof( string ) );

		this.AddMapping(  "competitor_sis_current_campaign", typeof( string ) );

		this.AddMapping(  "competitor_sis_customer_effect", typeof( string ) );

		this.AddMapping(  "competitor_sis_customer_magnet", typeof( string ) );

		this.AddMapping(  "competitor_sis_distance_entry", typeof( uint ) );

		this.AddMapping(  "competitor_sis_distance_own_sis", typeof( uint ) );

		this.AddMapping(  "competitor_sis_innovation", typeof( string ) );

		this.AddMapping(  "competitor_sis_location_from_entry", typeof( string ) );

		this.AddMapping(  "competitor_sis_location_score", typeof( string ) );

		this.AddMapping(  "competitor_sis_photo_count", typeof( uint ) );

		this.AddMapping(  "competitor_sis_pros", typeof( string ) );

		this.AddMapping(  "competitor_sis_shop_asset_guid", typeof( string ) );

		this.AddMapping(  "competitor_sis_shop_id", typeof( RowIdentifier ) );

		this.AddMapping(  "competitor_sis_size_sqm", typeof( uint ) );

		this.AddMapping(  "competitor_sis_staff_presence_hex", typeof( string ) );

		this.AddMapping(  "competitor_sis_time_delivery", typeof( UnixTimestamp ) );

		this.AddMapping(  "competitor_sis_time_pickup", typeof( UnixTimestamp ) );

		this.AddMapping(  "competitor_sis_visibility", typeof( string ) );

	}
}

} // namespace
