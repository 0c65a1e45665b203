/*
 * Registers stock_article with its model type and maps the external id, external table name and
 * article name to the types of the matching StockArticleModel properties.
 */
namespace ALVITIA.Models
{
	using System;
	using ALVITIA;
	using ALVITIA.DatabaseSchema;
	using ALVITIA.Standard;
	using static System.FormattableString;

	public sealed class StockArticleTable : Table
	{
		public StockArticleTable() : base( "stock_article", typeof(StockArticleModel) )
		{
			AddMapping( "stock_article_ext_id", typeof( RowIdentifier ) );
			AddMapping( "stock_article_ext_table", typeof( string ) );
			AddMapping( "stock_article_name", typeof( string ) );
		}
	}

}
