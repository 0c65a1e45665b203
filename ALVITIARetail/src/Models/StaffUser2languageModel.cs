/*
 * Maps one row of the staff_user2language table, which links a staff user id to a staff language
 * id and carries a skill level string. Each property keeps its value in the base model's property
 * store, read by GetPropertyValue and written by SetPropertyValue under a fixed PropertyNameHash
 * key. The Column and JsonProperty attributes give one name for both the database column and the
 * JSON field. The generic base ties the model to StaffUser2languageTable, whose AddMapping entries
 * list the same three columns with the same types.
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
	/// Models for Staff-User-To-Staff-Language
	/// </summary>
	[Table( "staff_user2language" )]
	public class StaffUser2languageModel : Model<StaffUser2languageTable>
	{
#region .init
		/// <summary>
		/// To be used, when creating a new item locally.
		/// </summary>
		public StaffUser2languageModel( ModelParameters parameters ) : base( parameters )
		{
		}


		/// <summary>
		/// Default empty ctor() for deserialization
		/// </summary>
		private StaffUser2languageModel() : base( new ModelParameters { Mode = ModelCreationMode.Deserialize } )
		{
		}


		/// <summary>
		/// Deserialized Ctor
		/// </summary>
		[ JsonConstructor ]
		private StaffUser2languageModel( [ JsonProperty( "server_id" ) ]ServerIdentifier server_id, [ JsonProperty( "id" ) ]RowIdentifier id) : base( new ModelParameters { Mode = ModelCreationMode.Sync, server_id = server_id, id = id } )
		{
		}


#endregion

#region db-properties
		/// <summary>
		/// The getter and setter use the same hash key, so a value that is set here is the one read
		/// back; unchecked lets the negative constant be cast without a compile-time overflow
		/// check.
		/// </summary>
		[ Column( "staff_user2language_skill_level" ) ]
		[ JsonProperty( "staff_user2language_skill_level" ) ]
		public string staff_user2language_skill_level
		{
			get
			{
				// A value that was never set, or was set to null, reads as an empty string, so
				// callers never receive null from this property.
				return GetPropertyValue<string>( unchecked( (PropertyNameHash)(-7813199580308175553L) ) ) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>( unchecked( (PropertyNameHash)(-7813199580308175553L) ), value );
			}
		}

		/// <summary>
		/// Unlike the string property, this getter substitutes no default, so an unset id reads as
		/// whatever GetPropertyValue returns for RowIdentifier.
		/// </summary>
		[ Column( "staff_user2language_staff_language_id" ) ]
		[ JsonProperty( "staff_user2language_staff_language_id" ) ]
		public RowIdentifier staff_user2language_staff_language_id
		{
			get
			{
				return GetPropertyValue<RowIdentifier>( (PropertyNameHash)4140348224629554995L );
			}
			set
			{
				SetPropertyValue<RowIdentifier>( (PropertyNameHash)4140348224629554995L, value );
			}
		}

		[ Column( "staff_user2language_staff_user_id" ) ]
		[ JsonProperty( "staff_user2language_staff_user_id" ) ]
		public RowIdentifier staff_user2language_staff_user_id
		{
			get
			{
				return GetPropertyValue<RowIdentifier>( (PropertyNameHash)8259442016319901236L );
			}
			set
			{
				SetPropertyValue<RowIdentifier>( (PropertyNameHash)8259442016319901236L, value );
			}
		}

#endregion
	}

}
