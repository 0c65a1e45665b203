/*
 * Maps one row of the supplier table, holding five string fields: barcode text, a company key, two
 * serial prefixes and a title. Each property reads and writes the base model's property store
 * under a fixed PropertyNameHash key, and getter and setter share that key so a stored value is
 * the one read back. Column and JsonProperty give each field the same name in storage and JSON.
 * Every getter turns null or unset into an empty string, so no property of this model returns
 * null. SupplierTable, the base's generic argument, maps the same five columns.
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
	/// Models for Supplier
	/// </summary>
	[Table( "supplier" )]
	public sealed class SupplierModel : Model<SupplierTable>
	{
#region .init
		/// <summary>
		/// To be used, when creating a new item locally.
		/// </summary>
		public SupplierModel( ModelParameters parameters ) : base( parameters )
		{
		}


		/// <summary>
		/// Default empty ctor() for deserialization
		/// </summary>
		private SupplierModel() : base( new ModelParameters { Mode = ModelCreationMode.Deserialize } )
		{
		}


		/// <summary>
		/// Deserialized Ctor
		/// </summary>
		[ JsonConstructor ]
		private SupplierModel( [ JsonProperty( "server_id" ) ]ServerIdentifier server_id, [ JsonProperty( "id" ) ]RowIdentifier id) : base( new ModelParameters { Mode = ModelCreationMode.Sync, server_id = server_id, id = id } )
		{
		}


#endregion

#region db-properties
		/// <summary>
		/// The negative key needs the unchecked cast to compile as a constant conversion; positive
		/// keys such as the company key's are cast directly.
		/// </summary>
		[ Column( "supplier_barcode_text" ) ]
		[ JsonProperty( "supplier_barcode_text" ) ]
		public string supplier_barcode_text
		{
			get
			{
				// An unset barcode text reads as an empty string, so string operations on it need
				// no null check.
				return GetPropertyValue<string>( unchecked( (PropertyNameHash)(-2929034196208341366L) ) ) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>( unchecked( (PropertyNameHash)(-2929034196208341366L) ), value );
			}
		}

		[ Column( "supplier_company_key" ) ]
		[ JsonProperty( "supplier_company_key" ) ]
		public string supplier_company_key
		{
			get
			{
				return GetPropertyValue<string>( (PropertyNameHash)4839932396216944673L ) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>( (PropertyNameHash)4839932396216944673L, value );
			}
		}

		/// <summary>
		/// The two prefixes are separate columns with their own keys; a value set on one never
		/// shows up on the other.
		/// </summary>
		[ Column( "supplier_serial_prefix1" ) ]
		[ JsonProperty( "supplier_serial_prefix1" ) ]
		public string supplier_serial_prefix1
		{
			get
			{
				return GetPropertyValue<string>( unchecked( (PropertyNameHash)(-5590206729196317898L) ) ) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>( unchecked( (PropertyNameHash)(-5590206729196317898L) ), value );
			}
		}

		[ Column( "supplier_serial_prefix2" ) ]
		[ JsonProperty( "supplier_serial_prefix2" ) ]
		public string supplier_serial_prefix2
		{
			get
			{
				return GetPropertyValue<string>( unchecked( (PropertyNameHash)(-1129767526286752009L) ) ) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>( unchecked( (PropertyNameHash)(-1129767526286752009L) ), value );
			}
		}

		[ Column( "supplier_title" ) ]
		[ JsonProperty( "supplier_title" ) ]
		public string supplier_title
		{
			get
			{
				return GetPropertyValue<string>( unchecked( (PropertyNameHash)(-603837423505681011L) ) ) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>( unchecked( (PropertyNameHash)(-603837423505681011L) ), value );
			}
		}

#endregion
	}

}
