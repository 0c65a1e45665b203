namespace ALVITIA.Models
{
	using System;

	using ALVITIA;
	using ALVITIA.DatabaseSchema;
	using ALVITIA.Standard;
	using ALVITIA.Standard.Attributes;
	using Newtonsoft.Json;
	using static System.FormattableString;
	using static TranslationExtensions;

	/// <summary>
	/// Models for Stock
	/// </summary>
	[Table( "stock" )]
	public class StockModel : Model<StockTable>
	{
#region .init
		/// <summary>
		/// To be used, when creating a new item locally.
		/// </summary>
		public StockModel( ModelParameters parameters ) : base( parameters )
		{
		}


		/// <summary>
		/// Default empty ctor() for deserialization
		/// </summary>
		private StockModel() : base( new ModelParameters { Mode = ModelCreationMode.Deserialize } )
		{
		}


		/// <summary>
		/// Deserialized Ctor
		/// </summary>
		[ JsonConstructor ]
		private StockModel( [ JsonProperty( "server_id" ) ]ServerIdentifier server_id, [ JsonProperty( "id" ) ]RowIdentifier id) : base( new ModelParameters { Mode = ModelCreationMode.Sync, server_id = server_id, id = id } )
		{
		}


#endregion

#region db-properties
		/// <summary>
		/// The stock name is shown in StockSerialModel display names. An empty string comes back
		/// when it is unset.
		/// </summary>
		[ Column( "stock_name" ) ]
		[ JsonProperty( "stock_name" ) ]
		public string stock_name
		{
			get
			{
				// The null-coalesce guarantees a non-null string for display code that appends
				// this value.
				return GetPropertyValue<string>( unchecked( (PropertyNameHash)(-5970365659420537912L) ) ) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>( unchecked( (PropertyNameHash)(-5970365659420537912L) ), value );
			}
		}

#endregion
	}

}
