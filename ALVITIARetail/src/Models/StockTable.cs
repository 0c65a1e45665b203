/*
 * Registers the stock table and its model type with a single string column, stock_name.
 */
namespace ALVITIA.Models
{
	using System;
	using ALVITIA;
	using ALVITIA.DatabaseSchema;
	using ALVITIA.Standard;
	using static System.FormattableString;

	public sealed class StockTable : Table
	{
		public StockTable() : base( "stock", typeof(StockModel) )
		{
			AddMapping( "stock_name", typeof( string ) );
		}
	}

}
