/*
 * Registers stock_serial with its model type and maps each of its five columns to the type of the
 * matching StockSerialModel property.
 */
namespace ALVITIA.Models
{
	using System;
	using ALVITIA;
	using ALVITIA.DatabaseSchema;
	using ALVITIA.Standard;
	using static System.FormattableString;

	public sealed class StockSerialTable : Table
	{
		public StockSerialTable() : base( "stock_serial", typeof(StockSerialModel) )
		{
			AddMapping( "stock_article_id", typeof( RowIdentifier ) );
			// The extra true argument appears only on this column, alongside the Indexed attribute
			// on the model's stock_article_serial property.
			AddMapping( "stock_article_serial", typeof( string ), true );
			AddMapping( "stock_id", typeof( RowIdentifier ) );
			AddMapping( "stock_serial_condition", typeof( string ) );
			AddMapping( "stock_serial_property1_id", typeof( RowIdentifier ) );
		}
	}

}
