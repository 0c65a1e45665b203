/*
 * Registers the supplier table name and model type and maps each of the five SupplierModel columns
 * as a string, in the same order as the model's properties.
 */
namespace ALVITIA.Models
{
	using System;
	using ALVITIA;
	using ALVITIA.DatabaseSchema;
	using ALVITIA.Standard;
	using static System.FormattableString;

	public sealed class SupplierTable : Table
	{
		public SupplierTable() : base( "supplier", typeof(SupplierModel) )
		{
			AddMapping( "supplier_barcode_text", typeof( string ) );
			AddMapping( "supplier_company_key", typeof( string ) );
			AddMapping( "supplier_serial_prefix1", typeof( string ) );
			AddMapping( "supplier_serial_prefix2", typeof( string ) );
			AddMapping( "supplier_title", typeof( string ) );
		}
	}

}
