/*
 * Declares the staff_user2language table by passing its name and model type to the base, then adds
 * one AddMapping per column, each name and type matching a Column-attributed property of
 * StaffUser2languageModel.
 */
namespace ALVITIA.Models
{
	using System;
	using ALVITIA;
	using ALVITIA.DatabaseSchema;
	using ALVITIA.Standard;
	using static System.FormattableString;

	public sealed class StaffUser2languageTable : Table
	{
		public StaffUser2languageTable() : base( "staff_user2language", typeof(StaffUser2languageModel) )
		{
			AddMapping( "staff_user2language_skill_level", typeof( string ) );
			AddMapping( "staff_user2language_staff_language_id", typeof( RowIdentifier ) );
			AddMapping( "staff_user2language_staff_user_id", typeof( RowIdentifier ) );
		}
	}

}
