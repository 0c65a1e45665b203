/*
 * Maps one row of the staff_user2tenant table, which links a staff user id to a tenant id and
 * stores enabled, experience and qualification counters plus a user role string. Every property
 * reads and writes the base model's property store under its own constant PropertyNameHash key.
 * The Column and JsonProperty names match, so database rows and JSON share one field name. The
 * three uint properties are serialized through UnsignedIntConverter rather than Json.NET's default
 * number handling. StaffUser2tenantTable, the generic argument of the base, maps the same six
 * columns with the same types.
 */
namespace ALVITIA.Models
{
	using System;

	using ALVITIA;
	using ALVITIA.DatabaseSchema;
	using ALVITIA.Standard;
	using ALVITIA.Standard.Attributes;
	using ALVITIA.Standard.JsonConverters;
	using Newtonsoft.Json;
	using static System.FormattableString;
	using static TranslationExtensions;

	/// <summary>
	/// Models for Staff-User-To-Tenant
	/// </summary>
	[Table( "staff_user2tenant" )]
	public class StaffUser2tenantModel : Model<StaffUser2tenantTable>
	{
#region .init
		/// <summary>
		/// To be used, when creating a new item locally.
		/// </summary>
		public StaffUser2tenantModel( ModelParameters parameters ) : base( parameters )
		{
		}


		/// <summary>
		/// Default empty ctor() for deserialization
		/// </summary>
		private StaffUser2tenantModel() : base( new ModelParameters { Mode = ModelCreationMode.Deserialize } )
		{
		}


		/// <summary>
		/// Deserialized Ctor
		/// </summary>
		[ JsonConstructor ]
		private StaffUser2tenantModel( [ JsonProperty( "server_id" ) ]ServerIdentifier server_id, [ JsonProperty( "id" ) ]RowIdentifier id) : base( new ModelParameters { Mode = ModelCreationMode.Sync, server_id = server_id, id = id } )
		{
		}


#endregion

#region db-properties
		/// <summary>
		/// The JsonConverter attribute routes this uint through UnsignedIntConverter on both read
		/// and write, and the getter and setter must keep the identical hash key so stored and
		/// returned values match.
		/// </summary>
		[ Column( "staff_user2tenant_enabled" ) ]
		[ JsonProperty( "staff_user2tenant_enabled" ) ]
		[ JsonConverter( typeof( UnsignedIntConverter ) ) ]
		public uint staff_user2tenant_enabled
		{
			get
			{
				// No default is applied here, so an unset value comes back as whatever
				// GetPropertyValue yields for uint.
				return GetPropertyValue<uint>( unchecked( (PropertyNameHash)(-1642151879703332210L) ) );
			}
			set
			{
				SetPropertyValue<uint>( unchecked( (PropertyNameHash)(-1642151879703332210L) ), value );
			}
		}

		[ Column( "staff_user2tenant_experience" ) ]
		[ JsonProperty( "staff_user2tenant_experience" ) ]
		[ JsonConverter( typeof( UnsignedIntConverter ) ) ]
		public uint staff_user2tenant_experience
		{
			get
			{
				return GetPropertyValue<uint>( unchecked( (PropertyNameHash)(-731129456646392330L) ) );
			}
			set
			{
				SetPropertyValue<uint>( unchecked( (PropertyNameHash)(-731129456646392330L) ), value );
			}
		}

		[ Column( "staff_user2tenant_qualification" ) ]
		[ JsonProperty( "staff_user2tenant_qualification" ) ]
		[ JsonConverter( typeof( UnsignedIntConverter ) ) ]
		public uint staff_user2tenant_qualification
		{
			get
			{
				return GetPropertyValue<uint>( (PropertyNameHash)5880828270986598965L );
			}
			set
			{
				SetPropertyValue<uint>( (PropertyNameHash)5880828270986598965L, value );
			}
		}

		/// <summary>
		/// The positive key needs no unchecked cast; only the negative constants in this class are
		/// wrapped in unchecked.
		/// </summary>
		[ Column( "staff_user2tenant_staff_user_id" ) ]
		[ JsonProperty( "staff_user2tenant_staff_user_id" ) ]
		public RowIdentifier staff_user2tenant_staff_user_id
		{
			get
			{
				return GetPropertyValue<RowIdentifier>( (PropertyNameHash)29778008716804945L );
			}
			set
			{
				SetPropertyValue<RowIdentifier>( (PropertyNameHash)29778008716804945L, value );
			}
		}

		/// <summary>
		/// The tenant link is typed TenantIdentifier, not RowIdentifier like the staff user link,
		/// and the table mapping uses the same type.
		/// </summary>
		[ Column( "staff_user2tenant_tenant_id" ) ]
		[ JsonProperty( "staff_user2tenant_tenant_id" ) ]
		public TenantIdentifier staff_user2tenant_tenant_id
		{
			get
			{
				return GetPropertyValue<TenantIdentifier>( unchecked( (PropertyNameHash)(-5611697414495496097L) ) );
			}
			set
			{
				SetPropertyValue<TenantIdentifier>( unchecked( (PropertyNameHash)(-5611697414495496097L) ), value );
			}
		}

		[ Column( "staff_user2tenant_user_role" ) ]
		[ JsonProperty( "staff_user2tenant_user_role" ) ]
		public string staff_user2tenant_user_role
		{
			get
			{
				// Null or unset reads as an empty string, so a role that was never assigned
				// compares equal to string.Empty, not to null.
				return GetPropertyValue<string>( unchecked( (PropertyNameHash)(-5764625769955766310L) ) ) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>( unchecked( (PropertyNameHash)(-5764625769955766310L) ), value );
			}
		}

#endregion
	}

}
