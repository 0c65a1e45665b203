/*
 * Registers the staff_user2tenant table name and model type, then maps each of its six columns to
 * the CLR type used by the matching StaffUser2tenantModel property.
 */
namespace ALVITIA.Models
{
	using System;
	using ALVITIA;
	using ALVITIA.DatabaseSchema;
	using ALVITIA.Standard;
	using static System.FormattableString;

	public sealed class StaffUser2tenantTable : Table
	{
		public StaffUser2tenantTable() : base( "staff_user2tenant", typeof(StaffUser2tenantModel) )
		{
			AddMapping( "staff_user2tenant_enabled", typeof( uint ) );
			AddMapping( "staff_user2tenant_experience", typeof( uint ) );
			AddMapping( "staff_user2tenant_qualification", typeof( uint ) );
			AddMapping( "staff_user2tenant_staff_user_id", typeof( RowIdentifier ) );
			// This column alone maps to TenantIdentifier; both user and role stay on their own
			// types, mirroring the model's property declarations.
			AddMapping( "staff_user2tenant_tenant_id", typeof( TenantIdentifier ) );
			AddMapping( "staff_user2tenant_user_role", typeof( string ) );
		}
	}

}
