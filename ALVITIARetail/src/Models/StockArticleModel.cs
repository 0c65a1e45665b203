/*
 * Maps one row of the stock_article table: an article name plus an external reference made of a
 * table name and a row id in that table. The properties keep their values in the base model's
 * property store, each under a fixed PropertyNameHash key shared by getter and setter. Column and
 * JsonProperty names are the same, so one name serves both storage and JSON. StockSerialModel
 * looks up this model through its stock_article_id and uses stock_article_name when it builds
 * display names.
 */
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
	/// Models for Stock-Article
	/// </summary>
	[Table( "stock_article" )]
	public class StockArticleModel : Model<StockArticleTable>
	{
#region .init
		/// <summary>
		/// To be used, when creating a new item locally.
		/// </summary>
		public StockArticleModel( ModelParameters parameters ) : base( parameters )
		{
		}


		/// <summary>
		/// Default empty ctor() for deserialization
		/// </summary>
		private StockArticleModel() : base( new ModelParameters { Mode = ModelCreationMode.Deserialize } )
		{
		}


		/// <summary>
		/// Deserialized Ctor
		/// </summary>
		[ JsonConstructor ]
		private StockArticleModel( [ JsonProperty( "server_id" ) ]ServerIdentifier server_id, [ JsonProperty( "id" ) ]RowIdentifier id) : base( new ModelParameters { Mode = ModelCreationMode.Sync, server_id = server_id, id = id } )
		{
		}


#endregion

#region db-properties
		/// <summary>
		/// Together with stock_article_ext_table this forms a reference to a row elsewhere: the id
		/// alone does not say which table it belongs to.
		/// </summary>
		[ Column( "stock_article_ext_id" ) ]
		[ JsonProperty( "stock_article_ext_id" ) ]
		public RowIdentifier stock_article_ext_id
		{
			get
			{
				return GetPropertyValue<RowIdentifier>( unchecked( (PropertyNameHash)(-6644763136035591285L) ) );
			}
			set
			{
				SetPropertyValue<RowIdentifier>( unchecked( (PropertyNameHash)(-6644763136035591285L) ), value );
			}
		}

		[ Column( "stock_article_ext_table" ) ]
		[ JsonProperty( "stock_article_ext_table" ) ]
		public string stock_article_ext_table
		{
			get
			{
				// Empty rather than null when unset, so callers that compare or concatenate the
				// external table name need no null check.
				return GetPropertyValue<string>( (PropertyNameHash)4619282528561991145L ) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>( (PropertyNameHash)4619282528561991145L, value );
			}
		}

		[ Column( "stock_article_name" ) ]
		[ JsonProperty( "stock_article_name" ) ]
		public string stock_article_name
		{
			get
			{
				return GetPropertyValue<string>( (PropertyNameHash)7002517187081833020L ) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>( (PropertyNameHash)7002517187081833020L, value );
			}
		}

#endregion
	}

}
