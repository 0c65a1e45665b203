/*
 * Maps one row of the stock_serial table, tying a serial string to a stock row and a stock article
 * row, with a condition and a property id. GetStock and GetStockArticle resolve those two ids
 * through GetRelated and return the first match or null. The long and short display names both
 * call these lookups on every use and join the stock name, article name and serial with " - ",
 * putting translated placeholders in place of any record that cannot be found. GetStockName does
 * the same for the stock alone.
 */
namespace ALVITIA.Models
{
	using System;
	using System.Linq;
	using System.Text;
	using ALVITIA;
	using ALVITIA.DatabaseSchema;
	using ALVITIA.Standard;
	using ALVITIA.Standard.Attributes;
	using Newtonsoft.Json;
	using static System.FormattableString;
	using static TranslationExtensions;

	/// <summary>
	/// Models for Stock-Serial
	/// </summary>
	[Table( "stock_serial" )]
	public sealed class StockSerialModel : Model<StockSerialTable>
	{
#region .init
		/// <summary>
		/// To be used, when creating a new item locally.
		/// </summary>
		public StockSerialModel( ModelParameters parameters ) : base( parameters )
		{
		}


		/// <summary>
		/// Default empty ctor() for deserialization
		/// </summary>
		private StockSerialModel() : base( new ModelParameters { Mode = ModelCreationMode.Deserialize } )
		{
		}


		/// <summary>
		/// Deserialized Ctor
		/// </summary>
		[ JsonConstructor ]
		private StockSerialModel( [ JsonProperty( "server_id" ) ]ServerIdentifier server_id, [ JsonProperty( "id" ) ]RowIdentifier id) : base( new ModelParameters { Mode = ModelCreationMode.Sync, server_id = server_id, id = id } )
		{
		}


#endregion

#region funcs
		/// <summary>
		/// GetRelated returns a collection for the id; both a null collection and an empty one end
		/// in null, so callers must check the result.
		/// </summary>
		public StockArticleModel GetStockArticle()
		{
			var temp_list = GetRelated<StockArticleModel>( stock_article_id );
			// Guards against a null collection before FirstOrDefault, which would otherwise throw
			// on null.
			if ( temp_list == null )
			{
				return null;
			}
			return temp_list.FirstOrDefault();
		}


		/// <summary>
		/// Works like GetStockArticle but follows stock_id; if several rows match, only the first
		/// is returned.
		/// </summary>
		public StockModel GetStock()
		{
			var temp_list = GetRelated<StockModel>( stock_id );
			if ( temp_list == null )
			{
				return null;
			}
			return temp_list.FirstOrDefault();
		}

#endregion

#region db-properties
		[ Column( "stock_article_id" ) ]
		[ JsonProperty( "stock_article_id" ) ]
		public RowIdentifier stock_article_id
		{
			get
			{
				return GetPropertyValue<RowIdentifier>( (PropertyNameHash)1791809649053261100L );
			}
			set
			{
				SetPropertyValue<RowIdentifier>( (PropertyNameHash)1791809649053261100L, value );
			}
		}

		[ Column( "stock_article_serial" ) ]
		[ JsonProperty( "stock_article_serial" ) ]
		[ Indexed ]
		public string stock_article_serial
		{
			get
			{
				return GetPropertyValue<string>( (PropertyNameHash)4031237976950553879L ) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>( (PropertyNameHash)4031237976950553879L, value );
			}
		}

		[ Column( "stock_id" ) ]
		[ JsonProperty( "stock_id" ) ]
		public RowIdentifier stock_id
		{
			get
			{
				return GetPropertyValue<RowIdentifier>( unchecked( (PropertyNameHash)(-3715153645125829856L) ) );
			}
			set
			{
				SetPropertyValue<RowIdentifier>( unchecked( (PropertyNameHash)(-3715153645125829856L) ), value );
			}
		}

		[ Column( "stock_serial_condition" ) ]
		[ JsonProperty( "stock_serial_condition" ) ]
		public string stock_serial_condition
		{
			get
			{
				return GetPropertyValue<string>( unchecked( (PropertyNameHash)(-1845104286452505583L) ) ) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>( unchecked( (PropertyNameHash)(-1845104286452505583L) ), value );
			}
		}

		[ Column( "stock_serial_property1_id" ) ]
		[ JsonProperty( "stock_serial_property1_id" ) ]
		public RowIdentifier stock_serial_property1_id
		{
			get
			{
				return GetPropertyValue<RowIdentifier>( unchecked( (PropertyNameHash)(-4149497477980686940L) ) );
			}
			set
			{
				SetPropertyValue<RowIdentifier>( unchecked( (PropertyNameHash)(-4149497477980686940L) ), value );
			}
		}

#endregion

#region private-strings
		/// <summary>
		/// Each call performs both related lookups. With stock "Main", article "Phone" and serial
		/// "A1" the result is "Main - Phone - A1"; with no stock found it starts with the
		/// translated "#unknown stock_name" text instead.
		/// </summary>
		protected override string _getDisplayNameLong()
		{
			var result = new StringBuilder();
			var stock_model = this.GetStock();
			var stock_article = this.GetStockArticle();
			if ( stock_model != null )
			{
				result.Append( stock_model.stock_name );
			}
			else
			{
				// The placeholder keys for stock and article differ in word order, so each is
				// translated under its own key.
				result.Append( "#unknown stock_name".Translate() );
			}

			result.Append( " - " );

			if ( stock_article != null )
			{
				result.Append( stock_article.stock_article_name );
			}
			else
			{
				result.Append( "#stock_article_name unknown".Translate() );
			}

			result.Append( " - " );
			// The serial getter never returns null, so an unset serial leaves the text ending in "
			// - ".
			result.Append( stock_article_serial );

			return result.ToString();
		}


		/// <summary>
		/// Builds the same text as the long form, stock name, article name and serial joined by " -
		/// ", with the same placeholders.
		/// </summary>
		protected override string _getDisplayNameShort()
		{
			var result = new StringBuilder();
			var stock_model = this.GetStock();
			var stock_article = this.GetStockArticle();
			if ( stock_model != null )
			{
				result.Append( stock_model.stock_name );
			}
			else
			{
				result.Append( "#unknown stock_name".Translate() );
			}

			result.Append( " - " );
			if ( stock_article != null )
			{
				result.Append( stock_article.stock_article_name );
			}
			else
			{
				result.Append( "#stock_article_name unknown".Translate() );
			}

			result.Append( " - " );
			result.Append( stock_article_serial );

			return result.ToString();
		}


		/// <summary>
		/// The placeholder is used only when no stock is found; a found stock with an empty name
		/// yields an empty string, because the stock_name getter returns string.Empty and ?? does
		/// not replace it.
		/// </summary>
		public string GetStockName()
		{
			return GetStock()?.stock_name ?? "#unknown stock_name".Translate();
		}

#endregion
	}

}
