/*
 * Maps one row of the "_config" table: a setting stored under config_key with a string value, plus
 * a group, a label, a visibility flag and a priority. Each property reads and writes its column
 * through the base class's GetPropertyValue/SetPropertyValue with its own fixed numeric key.
 * String columns come back as an empty string instead of null, and the numeric columns use
 * UnsignedIntConverter for JSON.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
namespace ALVITIA.Models
{
	/// <summary>
	/// The Table attribute binds this class to the "_config" table, and the generic base receives
	/// ConfigTable as its schema type.
	/// </summary>
	[Table("_config")]
	public sealed class ConfigModel : Model<ConfigTable>
	{

		/****************************************
		 * Constructor for TableInstance
		 * DO NOT USE FOR ANYTHING ELSE
		 * USE TableInstance.GetRow() INSTEAD!
		 ****************************************/
		public ConfigModel(ModelParameters parameters) : base(parameters) { }

		/****************************************
		 * Temporary Constructor for Serialization
		 * DO NOT USE FOR ANYTHING ELSE
		 ****************************************/
		[JsonConstructor]
		private ConfigModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters() { Mode = ModelCreationMode.JSON, server_id = server_id, id = id }) {
		}

		/****************************************
		 * Temporary Constructor for designer support
		 * DO NOT USE FOR ANYTHING ELSE
		 ****************************************/
		private ConfigModel() : base(new ModelParameters() { Mode = ModelCreationMode.DESIGNER }) {
		}


		[Column("config_group"), JsonProperty("config_group")]
		public string config_group
		{
			get { return GetPropertyValue<string>(2946582087307916165) ?? string.Empty; }
			set { SetPropertyValue(2946582087307916165, value); }
		}

		/// <summary>
		/// The value is stored as an unsigned integer that stands for a flag, and
		/// UnsignedIntConverter handles its JSON form.
		/// </summary>
		[Column("config_is_visible"), JsonProperty("config_is_visible"), JsonConverter(typeof(UnsignedIntConverter))]
		public uint /* bool */config_is_visible
		{
			get { return GetPropertyValue<uint /* bool */>(-3962383678455098953); }
			set { SetPropertyValue(-3962383678455098953, value); }
		}

		/// <summary>
		/// config_key is the only column here marked Indexed.
		/// </summary>
		[Column("config_key"), JsonProperty("config_key"), Indexed]
		public string config_key
		{
			get { return GetPropertyValue<string>(-4024334874106876468) ?? string.Empty; }
			set { SetPropertyValue(-4024334874106876468, value); }
		}

		[Column("config_label"), JsonProperty("config_label")]
		public string config_label
		{
			get { return GetPropertyValue<string>(3439546110284780732) ?? string.Empty; }
			set { SetPropertyValue(3439546110284780732, value); }
		}

		/// <summary>
		/// Holds a plain unsigned number, not a flag, so it cannot be negative.
		/// </summary>
		[Column("config_priority"), JsonProperty("config_priority"), JsonConverter(typeof(UnsignedIntConverter))]
		public uint config_priority
		{
			get { return GetPropertyValue<uint>(-1656541078409098815); }
			set { SetPropertyValue(-1656541078409098815, value); }
		}

		/// <summary>
		/// The value is always held as a string, whatever kind of setting it is. A stored null
		/// reads back as an empty string.
		/// </summary>
		[Column("config_value"), JsonProperty("config_value")]
		public string config_value
		{
			get { return GetPropertyValue<string>(-3721357317534920480) ?? string.Empty; }
			set { SetPropertyValue(-3721357317534920480, value); }
		}

	}

}
