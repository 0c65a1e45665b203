/*
 * Maps one row of the staff_user table to an object whose columns are also exposed as JSON
 * properties of the same names. Each property reads and writes through the base model's
 * GetPropertyValue and SetPropertyValue, keyed by a fixed PropertyNameHash constant instead of a
 * backing field, so the base class holds all column values. Three constructors choose how the base
 * model starts: from caller-supplied parameters, as an empty never-saved record, or as an imported
 * record whose server and row identifiers come from JSON. Text columns read back as an empty
 * string rather than null, while identifier, numeric and timestamp columns return whatever the
 * base store yields for their type.
 */
using Newtonsoft.Json;

using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;

using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
	/// <summary>
	/// The Table attribute names the database table, and the generic argument ties this model to
	/// the StaffUserTable schema type; each property's Column attribute then names its column
	/// inside that table.
	/// </summary>
	[Table("staff_user")]
	public class StaffUserModel : Model<StaffUserTable>
	{
		/// <summary>
		/// Hands the caller's parameters straight to the base model, so the creation mode and any
		/// identifiers are whatever the caller put into them.
		/// </summary>
		public StaffUserModel (ModelParameters parameters)
			: base(parameters)
		{}


		/// <summary>
		/// Starts a blank record in NeverSavedEmpty mode with no identifiers supplied; because it
		/// is private, it can only be reached from inside this class or through reflection.
		/// </summary>
		private StaffUserModel ()
			: base(
				new ModelParameters {
					Mode = ModelCreationMode.NeverSavedEmpty
				}
			)
		{}


		/// <summary>
		/// Newtonsoft.Json builds instances through this attributed constructor, binding the JSON
		/// keys server_id and id to its parameters and starting the base model in Imported mode
		/// with those identifiers. The remaining JSON keys are applied afterwards through the
		/// property setters below, so each of them passes through SetPropertyValue like any other
		/// assignment.
		/// </summary>
		[JsonConstructor]
		private StaffUserModel (
			[JsonProperty ("server_id")] ServerIdentifier server_id,
			[JsonProperty ("id")] RowIdentifier id
		)
			: base(
				new ModelParameters {
					Mode = ModelCreationMode.Imported,

					server_id = server_id,
					id = id
				}
			)
		{}


		/// <summary>
		/// The Column and JsonProperty strings name the database column and JSON key independently
		/// of the C# identifier, so renaming the property alone moves neither; both attribute
		/// strings must change to move the key.
		/// </summary>
		[Column ("staff_user_addr_city")]
		[JsonProperty ("staff_user_addr_city")]
		public string staff_user_addr_city
		{
			// The null-coalescing fallback turns a stored null into an empty string, so after
			// staff_user_addr_city = null the getter yields "". The unchecked wrapper appears only
			// around negative literals like this one, letting them convert to PropertyNameHash
			// without a compile-time overflow check.
			get { return GetPropertyValue<string> (unchecked ((PropertyNameHash) (-4228094216488058541L))) ?? string.Empty; }
			// Getter and setter must carry the same hash constant; if they differed, a written
			// value would be stored under one key and read back from another.
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-4228094216488058541L)), value); }
		}


		/// <summary>
		/// Identifier values get no fallback, unlike the text columns, so the getter returns
		/// exactly what GetPropertyValue&lt;RowIdentifier&gt; yields for this key.
		/// </summary>
		[Column ("staff_user_addr_country_id")]
		[JsonProperty ("staff_user_addr_country_id")]
		public RowIdentifier staff_user_addr_country_id
		{
			get { return GetPropertyValue<RowIdentifier> (unchecked ((PropertyNameHash) (-8281839348571247500L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-8281839348571247500L)), value); }
		}


		/// <summary>
		/// DoubleConverter replaces Newtonsoft's default handling of double for this coordinate, so
		/// its JSON form depends on that converter.
		/// </summary>
		[Column ("staff_user_addr_geo_lat")]
		[JsonProperty ("staff_user_addr_geo_lat")]
		[JsonConverter(typeof(DoubleConverter))]
		public double staff_user_addr_geo_lat
		{
			get { return GetPropertyValue<double> (unchecked ((PropertyNameHash) (-5666816762363751809L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-5666816762363751809L)), value); }
		}


		/// <summary>
		/// Uses the same converter as the latitude so both coordinates share one JSON form, while
		/// each keeps its own hash key and is stored separately.
		/// </summary>
		[Column ("staff_user_addr_geo_lng")]
		[JsonProperty ("staff_user_addr_geo_lng")]
		[JsonConverter(typeof(DoubleConverter))]
		public double staff_user_addr_geo_lng
		{
			get { return GetPropertyValue<double> (unchecked ((PropertyNameHash) (-3716374155341951959L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-3716374155341951959L)), value); }
		}


		[Column ("staff_user_addr_street")]
		[JsonProperty ("staff_user_addr_street")]
		public string staff_user_addr_street
		{
			// Street and street number are separate columns; this class offers no combined address
			// value, so each is read and written on its own.
			get { return GetPropertyValue<string> ((PropertyNameHash) 5583054038472236612L) ?? string.Empty; }
			set { SetPropertyValue ((PropertyNameHash) 5583054038472236612L, value); }
		}


		[Column ("staff_user_addr_streetnr")]
		[JsonProperty ("staff_user_addr_streetnr")]
		public string staff_user_addr_streetnr
		{
			// Held as text, so non-digit characters are accepted and stored as given instead of
			// being parsed as a number.
			get { return GetPropertyValue<string> ((PropertyNameHash) 4167981602029164511L) ?? string.Empty; }
			set { SetPropertyValue ((PropertyNameHash) 4167981602029164511L, value); }
		}


		[Column ("staff_user_addr_zip")]
		[JsonProperty ("staff_user_addr_zip")]
		public string staff_user_addr_zip
		{
			// Postal codes are text too, which keeps leading zeros that a numeric column would
			// drop; "00123" set here reads back as "00123".
			get { return GetPropertyValue<string> (unchecked ((PropertyNameHash) (-4322717299503507230L))) ?? string.Empty; }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-4322717299503507230L)), value); }
		}


		/// <summary>
		/// The birth date is held as a UnixTimestamp, and UnixTimestampWrittenOutConverter takes
		/// over its JSON serialisation, so the JSON shape of this field follows that converter
		/// rather than Newtonsoft's default for the type.
		/// </summary>
		[Column ("staff_user_birthdate")]
		[JsonProperty ("staff_user_birthdate")]
		[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp staff_user_birthdate
		{
			get { return GetPropertyValue<UnixTimestamp> (unchecked ((PropertyNameHash) (-7559263333466231914L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-7559263333466231914L)), value); }
		}


		[Column ("staff_user_cellphone")]
		[JsonProperty ("staff_user_cellphone")]
		public string staff_user_cellphone
		{
			// Phone numbers are free text; no format check happens here, so any string, empty
			// included, goes to SetPropertyValue as assigned.
			get { return GetPropertyValue<string> (unchecked ((PropertyNameHash) (-4126634726909035399L))) ?? string.Empty; }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-4126634726909035399L)), value); }
		}


		[Column ("staff_user_drivers_licence_details")]
		[JsonProperty ("staff_user_drivers_licence_details")]
		public string staff_user_drivers_licence_details
		{
			// This details text is independent of the staff_user_has_drivers_licence flag further
			// down; setting one leaves the other untouched, so the two can disagree.
			get { return GetPropertyValue<string> ((PropertyNameHash) 7394804672032052853L) ?? string.Empty; }
			set { SetPropertyValue ((PropertyNameHash) 7394804672032052853L, value); }
		}


		[Column ("staff_user_education")]
		[JsonProperty ("staff_user_education")]
		public string staff_user_education
		{
			// Education and its study field are two separate text columns, and this class enforces
			// no link between them.
			get { return GetPropertyValue<string> (unchecked ((PropertyNameHash) (-2148096081449720074L))) ?? string.Empty; }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-2148096081449720074L)), value); }
		}


		[Column ("staff_user_education_study")]
		[JsonProperty ("staff_user_education_study")]
		public string staff_user_education_study
		{
			get { return GetPropertyValue<string> ((PropertyNameHash) 6397811371509116086L) ?? string.Empty; }
			set { SetPropertyValue ((PropertyNameHash) 6397811371509116086L, value); }
		}


		[Column ("staff_user_email")]
		[JsonProperty ("staff_user_email")]
		public string staff_user_email
		{
			// The email is kept as plain text under its own key; neither its format nor its
			// uniqueness is checked in this class.
			get { return GetPropertyValue<string> (unchecked ((PropertyNameHash) (-8152545547561091475L))) ?? string.Empty; }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-8152545547561091475L)), value); }
		}


		[Column ("staff_user_experience_company")]
		[JsonProperty ("staff_user_experience_company")]
		public string staff_user_experience_company
		{
			// Company and product experience are separate free-text columns, each with its own
			// hash key.
			get { return GetPropertyValue<string> ((PropertyNameHash) 5979949017663697969L) ?? string.Empty; }
			set { SetPropertyValue ((PropertyNameHash) 5979949017663697969L, value); }
		}


		[Column ("staff_user_experience_product")]
		[JsonProperty ("staff_user_experience_product")]
		public string staff_user_experience_product
		{
			get { return GetPropertyValue<string> (unchecked ((PropertyNameHash) (-724329089994099932L))) ?? string.Empty; }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-724329089994099932L)), value); }
		}


		[Column ("staff_user_finance_authority")]
		[JsonProperty ("staff_user_finance_authority")]
		public string staff_user_finance_authority
		{
			// Stored as text alongside the tax id below; the two finance columns are read and
			// written independently.
			get { return GetPropertyValue<string> ((PropertyNameHash) 5114737874786217187L) ?? string.Empty; }
			set { SetPropertyValue ((PropertyNameHash) 5114737874786217187L, value); }
		}


		[Column ("staff_user_finance_tax_id")]
		[JsonProperty ("staff_user_finance_tax_id")]
		public string staff_user_finance_tax_id
		{
			get { return GetPropertyValue<string> (unchecked ((PropertyNameHash) (-4239856287963871828L))) ?? string.Empty; }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-4239856287963871828L)), value); }
		}


		[Column ("staff_user_first")]
		[JsonProperty ("staff_user_first")]
		public string staff_user_first
		{
			// First and last name are separate columns; this class builds no full name from them.
			get { return GetPropertyValue<string> ((PropertyNameHash) 4006226491813563309L) ?? string.Empty; }
			set { SetPropertyValue ((PropertyNameHash) 4006226491813563309L, value); }
		}


		/// <summary>
		/// From here on the availability, certificate, licence and skill columns are uint values
		/// serialised through UnsignedIntConverter; nothing in this class limits them to 0 and 1,
		/// so any uint assigned is stored as given.
		/// </summary>
		[Column ("staff_user_has_availability_always")]
		[JsonProperty ("staff_user_has_availability_always")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_availability_always
		{
			// uint cannot be null, so there is no fallback here; an unset key reads as whatever
			// GetPropertyValue<uint> returns for it.
			get { return GetPropertyValue<uint> ((PropertyNameHash) 6856023060534612272L); }
			set { SetPropertyValue ((PropertyNameHash) 6856023060534612272L, value); }
		}


		[Column ("staff_user_has_availability_city")]
		[JsonProperty ("staff_user_has_availability_city")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_availability_city
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-1743971060440817590L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-1743971060440817590L)), value); }
		}


		[Column ("staff_user_has_availability_day")]
		[JsonProperty ("staff_user_has_availability_day")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_availability_day
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-9160550220574410377L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-9160550220574410377L)), value); }
		}


		[Column ("staff_user_has_availability_night")]
		[JsonProperty ("staff_user_has_availability_night")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_availability_night
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-5282318662575665577L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-5282318662575665577L)), value); }
		}


		[Column ("staff_user_has_availability_regional")]
		[JsonProperty ("staff_user_has_availability_regional")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_availability_regional
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-3183155807134296092L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-3183155807134296092L)), value); }
		}


		[Column ("staff_user_has_availability_travel")]
		[JsonProperty ("staff_user_has_availability_travel")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_availability_travel
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-8845565964746317789L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-8845565964746317789L)), value); }
		}


		[Column ("staff_user_has_availability_weekend")]
		[JsonProperty ("staff_user_has_availability_weekend")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_availability_weekend
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-5039885703340200999L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-5039885703340200999L)), value); }
		}


		[Column ("staff_user_has_conduct_certificate")]
		[JsonProperty ("staff_user_has_conduct_certificate")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_conduct_certificate
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-3013152492311254057L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-3013152492311254057L)), value); }
		}


		[Column ("staff_user_has_drivers_licence")]
		[JsonProperty ("staff_user_has_drivers_licence")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_drivers_licence
		{
			// This flag and the licence details text above are separate keys, so updating one does
			// not update the other.
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-4706437396712332429L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-4706437396712332429L)), value); }
		}


		/// <summary>
		/// Kept as a uint flag apart from the tax id text; this class does not keep the two
		/// consistent.
		/// </summary>
		[Column ("staff_user_has_finance_ust")]
		[JsonProperty ("staff_user_has_finance_ust")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_finance_ust
		{
			get { return GetPropertyValue<uint> ((PropertyNameHash) 877380323681816721L); }
			set { SetPropertyValue ((PropertyNameHash) 877380323681816721L, value); }
		}


		[Column ("staff_user_has_piercing")]
		[JsonProperty ("staff_user_has_piercing")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_piercing
		{
			get { return GetPropertyValue<uint> ((PropertyNameHash) 2857956473729544816L); }
			set { SetPropertyValue ((PropertyNameHash) 2857956473729544816L, value); }
		}


		[Column ("staff_user_has_skill_callcenter")]
		[JsonProperty ("staff_user_has_skill_callcenter")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_callcenter
		{
			get { return GetPropertyValue<uint> ((PropertyNameHash) 6805847069181944204L); }
			set { SetPropertyValue ((PropertyNameHash) 6805847069181944204L, value); }
		}


		[Column ("staff_user_has_skill_catering")]
		[JsonProperty ("staff_user_has_skill_catering")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_catering
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-6935915719248107443L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-6935915719248107443L)), value); }
		}


		[Column ("staff_user_has_skill_decoration")]
		[JsonProperty ("staff_user_has_skill_decoration")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_decoration
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-3387034358725646517L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-3387034358725646517L)), value); }
		}


		/// <summary>
		/// Each skill has its own column, JSON name and distinct hash constant, so adding a skill
		/// means adding all three together in a new property.
		/// </summary>
		[Column ("staff_user_has_skill_expert_service")]
		[JsonProperty ("staff_user_has_skill_expert_service")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_expert_service
		{
			get { return GetPropertyValue<uint> ((PropertyNameHash) 893635978145360416L); }
			set { SetPropertyValue ((PropertyNameHash) 893635978145360416L, value); }
		}


		[Column ("staff_user_has_skill_flyer")]
		[JsonProperty ("staff_user_has_skill_flyer")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_flyer
		{
			get { return GetPropertyValue<uint> ((PropertyNameHash) 320573832895164410L); }
			set { SetPropertyValue ((PropertyNameHash) 320573832895164410L, value); }
		}


		[Column ("staff_user_has_skill_hosting")]
		[JsonProperty ("staff_user_has_skill_hosting")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_hosting
		{
			get { return GetPropertyValue<uint> ((PropertyNameHash) 8356101613534823526L); }
			set { SetPropertyValue ((PropertyNameHash) 8356101613534823526L, value); }
		}


		/// <summary>
		/// Stored separately from staff_user_has_skill_hosting; in this class neither flag implies
		/// the other.
		/// </summary>
		[Column ("staff_user_has_skill_hosting_vip")]
		[JsonProperty ("staff_user_has_skill_hosting_vip")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_hosting_vip
		{
			get { return GetPropertyValue<uint> ((PropertyNameHash) 8378190774168146668L); }
			set { SetPropertyValue ((PropertyNameHash) 8378190774168146668L, value); }
		}


		[Column ("staff_user_has_skill_interview")]
		[JsonProperty ("staff_user_has_skill_interview")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_interview
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-624012956009055261L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-624012956009055261L)), value); }
		}


		[Column ("staff_user_has_skill_leasing_fieldwork")]
		[JsonProperty ("staff_user_has_skill_leasing_fieldwork")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_leasing_fieldwork
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-5344106189841605748L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-5344106189841605748L)), value); }
		}


		[Column ("staff_user_has_skill_merchandising")]
		[JsonProperty ("staff_user_has_skill_merchandising")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_merchandising
		{
			get { return GetPropertyValue<uint> ((PropertyNameHash) 4469952844638290130L); }
			set { SetPropertyValue ((PropertyNameHash) 4469952844638290130L, value); }
		}


		[Column ("staff_user_has_skill_moderation")]
		[JsonProperty ("staff_user_has_skill_moderation")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_moderation
		{
			get { return GetPropertyValue<uint> ((PropertyNameHash) 6462020826452334297L); }
			set { SetPropertyValue ((PropertyNameHash) 6462020826452334297L, value); }
		}


		[Column ("staff_user_has_skill_mysteryshopping")]
		[JsonProperty ("staff_user_has_skill_mysteryshopping")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_mysteryshopping
		{
			get { return GetPropertyValue<uint> ((PropertyNameHash) 6389282578346501160L); }
			set { SetPropertyValue ((PropertyNameHash) 6389282578346501160L, value); }
		}


		[Column ("staff_user_has_skill_sampling")]
		[JsonProperty ("staff_user_has_skill_sampling")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_sampling
		{
			get { return GetPropertyValue<uint> ((PropertyNameHash) 5664312436993445747L); }
			set { SetPropertyValue ((PropertyNameHash) 5664312436993445747L, value); }
		}


		[Column ("staff_user_has_skill_tasting")]
		[JsonProperty ("staff_user_has_skill_tasting")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_tasting
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-4751397783418605278L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-4751397783418605278L)), value); }
		}


		[Column ("staff_user_has_skill_teamleader")]
		[JsonProperty ("staff_user_has_skill_teamleader")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_skill_teamleader
		{
			get { return GetPropertyValue<uint> ((PropertyNameHash) 7721016130537085614L); }
			set { SetPropertyValue ((PropertyNameHash) 7721016130537085614L, value); }
		}


		[Column ("staff_user_has_trading_licence")]
		[JsonProperty ("staff_user_has_trading_licence")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_trading_licence
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-8331528752871801905L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-8331528752871801905L)), value); }
		}


		/// <summary>
		/// Separate from the drivers licence flag; nothing here requires one when the other is set.
		/// </summary>
		[Column ("staff_user_has_vehicle")]
		[JsonProperty ("staff_user_has_vehicle")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_has_vehicle
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-9003383039839336658L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-9003383039839336658L)), value); }
		}


		/// <summary>
		/// Declared like the flag columns with uint and UnsignedIntConverter, but nothing here ties
		/// it to flag values or to any unit.
		/// </summary>
		[Column ("staff_user_height")]
		[JsonProperty ("staff_user_height")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint staff_user_height
		{
			get { return GetPropertyValue<uint> (unchecked ((PropertyNameHash) (-1083830042057185092L))); }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-1083830042057185092L)), value); }
		}


		[Column ("staff_user_languages_additional")]
		[JsonProperty ("staff_user_languages_additional")]
		public string staff_user_languages_additional
		{
			// Free text with no fixed list, so several entries have to fit in one string in
			// whatever form the caller chooses.
			get { return GetPropertyValue<string> (unchecked ((PropertyNameHash) (-6119673916528558010L))) ?? string.Empty; }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-6119673916528558010L)), value); }
		}


		[Column ("staff_user_last")]
		[JsonProperty ("staff_user_last")]
		public string staff_user_last
		{
			get { return GetPropertyValue<string> ((PropertyNameHash) 6462941803982597448L) ?? string.Empty; }
			set { SetPropertyValue ((PropertyNameHash) 6462941803982597448L, value); }
		}


		/// <summary>
		/// Nationality is text rather than an identifier, unlike the country column, which uses a
		/// RowIdentifier.
		/// </summary>
		[Column ("staff_user_nationality")]
		[JsonProperty ("staff_user_nationality")]
		public string staff_user_nationality
		{
			get { return GetPropertyValue<string> ((PropertyNameHash) 2298613415290697727L) ?? string.Empty; }
			set { SetPropertyValue ((PropertyNameHash) 2298613415290697727L, value); }
		}


		[Column ("staff_user_phone")]
		[JsonProperty ("staff_user_phone")]
		public string staff_user_phone
		{
			get { return GetPropertyValue<string> ((PropertyNameHash) 1186282949669086522L) ?? string.Empty; }
			set { SetPropertyValue ((PropertyNameHash) 1186282949669086522L, value); }
		}


		[Column ("staff_user_professional_training")]
		[JsonProperty ("staff_user_professional_training")]
		public string staff_user_professional_training
		{
			get { return GetPropertyValue<string> ((PropertyNameHash) 2963224187745742732L) ?? string.Empty; }
			set { SetPropertyValue ((PropertyNameHash) 2963224187745742732L, value); }
		}


		[Column ("staff_user_salutation")]
		[JsonProperty ("staff_user_salutation")]
		public string staff_user_salutation
		{
			// Like the other text getters, a missing value reads as an empty string, so callers
			// cannot tell an unset salutation from one set to "".
			get { return GetPropertyValue<string> (unchecked ((PropertyNameHash) (-2978252853834829205L))) ?? string.Empty; }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-2978252853834829205L)), value); }
		}


		/// <summary>
		/// Clothing, jeans and shoe sizes are text rather than numbers, so non-numeric values can
		/// be stored; comparing them numerically needs parsing elsewhere.
		/// </summary>
		[Column ("staff_user_size_clothes")]
		[JsonProperty ("staff_user_size_clothes")]
		public string staff_user_size_clothes
		{
			get { return GetPropertyValue<string> ((PropertyNameHash) 3859898928983533719L) ?? string.Empty; }
			set { SetPropertyValue ((PropertyNameHash) 3859898928983533719L, value); }
		}


		[Column ("staff_user_size_jeans")]
		[JsonProperty ("staff_user_size_jeans")]
		public string staff_user_size_jeans
		{
			get { return GetPropertyValue<string> (unchecked ((PropertyNameHash) (-2641725462367014182L))) ?? string.Empty; }
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-2641725462367014182L)), value); }
		}


		[Column ("staff_user_size_shoes")]
		[JsonProperty ("staff_user_size_shoes")]
		public string staff_user_size_shoes
		{
			get { return GetPropertyValue<string> ((PropertyNameHash) 4850419927251704327L) ?? string.Empty; }
			set { SetPropertyValue ((PropertyNameHash) 4850419927251704327L, value); }
		}


		[Column ("staff_user_team")]
		[JsonProperty ("staff_user_team")]
		public string staff_user_team
		{
			// The last mapped column follows the same pattern: text read through the hash key with
			// an empty-string fallback.
			get { return GetPropertyValue<string> (unchecked ((PropertyNameHash) (-5145680041718384394L))) ?? string.Empty; }
			// A null assigned here is passed on to the store unchanged, yet the getter above turns
			// it back into an empty string on the next read.
			set { SetPropertyValue (unchecked ((PropertyNameHash) (-5145680041718384394L)), value); }
		}
	}
}
