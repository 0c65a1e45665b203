/*
 * Maps rows of the app_message table to AppMessageModel, which keeps each column in the base
 * Model's property store under a fixed PropertyNameHash key. AppMessageTable registers the same
 * nine columns and their types. Text columns read as string.Empty when null. The three time
 * columns are UnixTimestamp values whose JSON form passes through
 * UnixTimestampWrittenOutConverter, and no column is indexed.
 */
using System.Xml.Serialization;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using Newtonsoft.Json;
using ALVITIA.Standard.JsonConverters;

namespace ALVITIA.Models
{
	/// <summary>
	/// The table name matches AppMessageTable's base constructor argument.
	/// </summary>
	[Table("app_message")]
	public class AppMessageModel : Model<AppMessageTable>
	{
		public AppMessageModel(ModelParameters parameters)
			: base(parameters)
		{
		}

		/// <summary>
		/// This private parameterless constructor creates the model in Default mode without
		/// identifiers.
		/// </summary>
		private AppMessageModel()
			: base(new ModelParameters { Mode = ModelCreationMode.Default })
		{
		}

		/// <summary>
		/// Newtonsoft.Json uses this constructor, taking server_id and id by parameter name and
		/// creating the model in Peeked mode before the other JSON properties are set.
		/// </summary>
		[JsonConstructor]
		private AppMessageModel(
			[JsonProperty] ServerIdentifier server_id,
			[JsonProperty] RowIdentifier id
		) : base(new ModelParameters { Mode = ModelCreationMode.Peeked, server_id = server_id, id = id })
		{
		}


		/// <summary>
		/// Text getters fall back to string.Empty, so callers can test content without a null
		/// check.
		/// </summary>
		[Column("app_message_data")]
        [JsonProperty("app_message_data")]
		public string app_message_data {
			get { return GetPropertyValue<string>((PropertyNameHash)562600051738390497) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)562600051738390497, value); }
		}
		/// <summary>
		/// The displayed and seen machine names are each a single string column; nothing here
		/// splits or parses them.
		/// </summary>
		[Column("app_message_machine_names_displayed")]
        [JsonProperty("app_message_machine_names_displayed")]
		public string app_message_machine_names_displayed {
			get { return GetPropertyValue<string>((PropertyNameHash)2335702440675761290) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)2335702440675761290, value); }
		}
		[Column("app_message_machine_names_seen")]
        [JsonProperty("app_message_machine_names_seen")]
		public string app_message_machine_names_seen {
			get { return GetPropertyValue<string>((PropertyNameHash)(-5895830856206298747)) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)(-5895830856206298747), value); }
		}
		[Column("app_message_source_user_guid")]
        [JsonProperty("app_message_source_user_guid")]
		public string app_message_source_user_guid {
			get { return GetPropertyValue<string>((PropertyNameHash)8911204372075428230) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)8911204372075428230, value); }
		}
		[Column("app_message_target_user_guid")]
        [JsonProperty("app_message_target_user_guid")]
		public string app_message_target_user_guid {
			get { return GetPropertyValue<string>((PropertyNameHash)3278592554646026581) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)3278592554646026581, value); }
		}
		/// <summary>
		/// The displayed, seen and send times are independent columns. The model does not tie them
		/// to the matching machine-name columns, so setting one leaves the others unchanged.
		/// </summary>
		[Column("app_message_time_displayed")]
        [JsonProperty("app_message_time_displayed")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp app_message_time_displayed {
			get { return GetPropertyValue<UnixTimestamp>((PropertyNameHash)(-7863176356884242667)); }
			set { SetPropertyValue((PropertyNameHash)(-7863176356884242667), value); }
		}
		[Column("app_message_time_seen")]
        [JsonProperty("app_message_time_seen")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp app_message_time_seen {
			get { return GetPropertyValue<UnixTimestamp>((PropertyNameHash)(-3085774736750419235)); }
			set { SetPropertyValue((PropertyNameHash)(-3085774736750419235), value); }
		}
		[Column("app_message_time_send")]
        [JsonProperty("app_message_time_send")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp app_message_time_send {
			get { return GetPropertyValue<UnixTimestamp>((PropertyNameHash)299971036743228191); }
			set { SetPropertyValue((PropertyNameHash)299971036743228191, value); }
		}
		[Column("app_message_type")]
        [JsonProperty("app_message_type")]
		public string app_message_type {
			get { return GetPropertyValue<string>((PropertyNameHash)(-8575383959886130450)) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)(-8575383959886130450), value); }
		}
	}

	public sealed class AppMessageTable : Table
	{
		/// <summary>
		/// Registers the nine columns with types matching the properties: six strings and three
		/// UnixTimestamp values, none flagged as indexed.
		/// </summary>
		public AppMessageTable()
			: base("app_message", typeof(AppMessageModel))
		{
			AddMapping("app_message_data", typeof(string));
			AddMapping("app_message_machine_names_displayed", typeof(string));
			AddMapping("app_message_machine_names_seen", typeof(string));
			AddMapping("app_message_source_user_guid", typeof(string));
			AddMapping("app_message_target_user_guid", typeof(string));
			AddMapping("app_message_time_displayed", typeof(UnixTimestamp));
			AddMapping("app_message_time_seen", typeof(UnixTimestamp));
			AddMapping("app_message_time_send", typeof(UnixTimestamp));
			AddMapping("app_message_type", typeof(string));
		}
	}
}
