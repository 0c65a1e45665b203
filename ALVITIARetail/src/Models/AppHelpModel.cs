/*
 * Maps rows of the app_help table to AppHelpModel, whose seven text properties each read and write
 * the base Model's property store under a fixed PropertyNameHash key. AppHelpTable registers the
 * same seven columns as strings with no index. Every getter turns a null value into string.Empty.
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
	/// The name app_help matches the one AppHelpTable passes to its base constructor.
	/// </summary>
	[Table("app_help")]
	public class AppHelpModel : Model<AppHelpTable>
	{
		public AppHelpModel(ModelParameters parameters)
			: base(parameters)
		{
		}

		/// <summary>
		/// This private parameterless constructor creates the model in Default mode without a
		/// server or row id.
		/// </summary>
		private AppHelpModel()
			: base(new ModelParameters { Mode = ModelCreationMode.Default })
		{
		}

		/// <summary>
		/// Newtonsoft.Json deserialization enters here with server_id and id matched by parameter
		/// name. It builds the model in Peeked mode before the remaining JSON properties are
		/// assigned.
		/// </summary>
		[JsonConstructor]
		private AppHelpModel(
			[JsonProperty] ServerIdentifier server_id,
			[JsonProperty] RowIdentifier id
		) : base(new ModelParameters { Mode = ModelCreationMode.Peeked, server_id = server_id, id = id })
		{
		}


		/// <summary>
		/// All properties follow one pattern: getter and setter share a hash constant, and a null
		/// stored value reads as string.Empty.
		/// </summary>
		[Column("app_help_app_name")]
        [JsonProperty("app_help_app_name")]
		public string app_help_app_name {
			get { return GetPropertyValue<string>((PropertyNameHash)2643157473998170696) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)2643157473998170696, value); }
		}
		[Column("app_help_iconcolor")]
        [JsonProperty("app_help_iconcolor")]
		public string app_help_iconcolor {
			get { return GetPropertyValue<string>((PropertyNameHash)(-6212165693607170909)) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)(-6212165693607170909), value); }
		}
		[Column("app_help_page_name")]
        [JsonProperty("app_help_page_name")]
		public string app_help_page_name {
			get { return GetPropertyValue<string>((PropertyNameHash)7884000487229564764) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)7884000487229564764, value); }
		}
		[Column("app_help_style_id")]
        [JsonProperty("app_help_style_id")]
		public string app_help_style_id {
			get { return GetPropertyValue<string>((PropertyNameHash)(-4013950999711100110)) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)(-4013950999711100110), value); }
		}
		[Column("app_help_text")]
        [JsonProperty("app_help_text")]
		public string app_help_text {
			get { return GetPropertyValue<string>((PropertyNameHash)3106671085862307884) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)3106671085862307884, value); }
		}
		[Column("app_help_title")]
        [JsonProperty("app_help_title")]
		public string app_help_title {
			get { return GetPropertyValue<string>((PropertyNameHash)(-3901526672494739008)) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)(-3901526672494739008), value); }
		}
		[Column("app_help_user_company")]
        [JsonProperty("app_help_user_company")]
		public string app_help_user_company {
			get { return GetPropertyValue<string>((PropertyNameHash)1131374998306771120) ?? string.Empty; }
			set { SetPropertyValue((PropertyNameHash)1131374998306771120, value); }
		}
	}

	public sealed class AppHelpTable : Table
	{
		/// <summary>
		/// Registers each column as string with no index flag, matching the seven properties above.
		/// </summary>
		public AppHelpTable()
			: base("app_help", typeof(AppHelpModel))
		{
			AddMapping("app_help_app_name", typeof(string));
			AddMapping("app_help_iconcolor", typeof(string));
			AddMapping("app_help_page_name", typeof(string));
			AddMapping("app_help_style_id", typeof(string));
			AddMapping("app_help_text", typeof(string));
			AddMapping("app_help_title", typeof(string));
			AddMapping("app_help_user_company", typeof(string));
		}
	}
}
