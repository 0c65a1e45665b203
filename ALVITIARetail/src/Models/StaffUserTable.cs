/*
 * Describes the staff_user table for the schema layer by passing the table name and StaffUserModel
 * type to the base Table and registering every column with its CLR type. The columns cover
 * address, geolocation, contact, personal, education, finance, availability, skill and
 * clothing-size fields. Entries are listed alphabetically by column name.
 */
namespace ALVITIA.Models
{
	using System;
	using ALVITIA;
	using ALVITIA.DatabaseSchema;
	using ALVITIA.Standard;
	using static System.FormattableString;

	public sealed class StaffUserTable : Table
	{
		/// <summary>
		/// The name passed here is the table name, and each later AddMapping adds one column to it;
		/// a column name with a mismatched type here would disagree with the model's property type.
		/// </summary>
		public StaffUserTable() : base( "staff_user", typeof(StaffUserModel) )
		{
			AddMapping( "staff_user_addr_city", typeof( string ) );
			// The country is stored as a row id of another record, not as a name string.
			AddMapping( "staff_user_addr_country_id", typeof( RowIdentifier ) );
			// Latitude and longitude are the only floating-point columns in this table.
			AddMapping( "staff_user_addr_geo_lat", typeof( double ) );
			AddMapping( "staff_user_addr_geo_lng", typeof( double ) );
			AddMapping( "staff_user_addr_street", typeof( string ) );
			AddMapping( "staff_user_addr_streetnr", typeof( string ) );
			AddMapping( "staff_user_addr_zip", typeof( string ) );
			// The birthdate is kept as a UnixTimestamp rather than a string or DateTime.
			AddMapping( "staff_user_birthdate", typeof( UnixTimestamp ) );
			AddMapping( "staff_user_cellphone", typeof( string ) );
			AddMapping( "staff_user_drivers_licence_details", typeof( string ) );
			AddMapping( "staff_user_education", typeof( string ) );
			AddMapping( "staff_user_education_study", typeof( string ) );
			AddMapping( "staff_user_email", typeof( string ) );
			AddMapping( "staff_user_experience_company", typeof( string ) );
			AddMapping( "staff_user_experience_product", typeof( string ) );
			AddMapping( "staff_user_finance_authority", typeof( string ) );
			AddMapping( "staff_user_finance_tax_id", typeof( string ) );
			AddMapping( "staff_user_first", typeof( string ) );
			// All the has_ columns from here through has_vehicle are mapped as uint, not bool, so
			// their stored values are unsigned integers.
			AddMapping( "staff_user_has_availability_always", typeof( uint ) );
			AddMapping( "staff_user_has_availability_city", typeof( uint ) );
			AddMapping( "staff_user_has_availability_day", typeof( uint ) );
			AddMapping( "staff_user_has_availability_night", typeof( uint ) );
			AddMapping( "staff_user_has_availability_regional", typeof( uint ) );
			AddMapping( "staff_user_has_availability_travel", typeof( uint ) );
			AddMapping( "staff_user_has_availability_weekend", typeof( uint ) );
			AddMapping( "staff_user_has_conduct_certificate", typeof( uint ) );
			AddMapping( "staff_user_has_drivers_licence", typeof( uint ) );
			AddMapping( "staff_user_has_finance_ust", typeof( uint ) );
			AddMapping( "staff_user_has_piercing", typeof( uint ) );
			AddMapping( "staff_user_has_skill_callcenter", typeof( uint ) );
			AddMapping( "staff_user_has_skill_catering", typeof( uint ) );
			AddMapping( "staff_user_has_skill_decoration", typeof( uint ) );
			AddMapping( "staff_user_has_skill_expert_service", typeof( uint ) );
			AddMapping( "staff_user_has_skill_flyer", typeof( uint ) );
			AddMapping( "staff_user_has_skill_hosting", typeof( uint ) );
			AddMapping( "staff_user_has_skill_hosting_vip", typeof( uint ) );
			AddMapping( "staff_user_has_skill_interview", typeof( uint ) );
			AddMapping( "staff_user_has_skill_leasing_fieldwork", typeof( uint ) );
			AddMapping( "staff_user_has_skill_merchandising", typeof( uint ) );
			AddMapping( "staff_user_has_skill_moderation", typeof( uint ) );
			AddMapping( "staff_user_has_skill_mysteryshopping", typeof( uint ) );
			AddMapping( "staff_user_has_skill_sampling", typeof( uint ) );
			AddMapping( "staff_user_has_skill_tasting", typeof( uint ) );
			AddMapping( "staff_user_has_skill_teamleader", typeof( uint ) );
			AddMapping( "staff_user_has_trading_licence", typeof( uint ) );
			AddMapping( "staff_user_has_vehicle", typeof( uint ) );
			// Height is also a uint but sits after the has_ group only because of the alphabetical
			// order.
			AddMapping( "staff_user_height", typeof( uint ) );
			AddMapping( "staff_user_languages_additional", typeof( string ) );
			AddMapping( "staff_user_last", typeof( string ) );
			AddMapping( "staff_user_nationality", typeof( string ) );
			AddMapping( "staff_user_phone", typeof( string ) );
			AddMapping( "staff_user_professional_training", typeof( string ) );
			AddMapping( "staff_user_salutation", typeof( string ) );
			// The clothing, jeans and shoe sizes are strings, so values that are not plain numbers
			// can be stored.
			AddMapping( "staff_user_size_clothes", typeof( string ) );
			AddMapping( "staff_user_size_jeans", typeof( string ) );
			AddMapping( "staff_user_size_shoes", typeof( string ) );
			AddMapping( "staff_user_team", typeof( string ) );
		}
	}

}
