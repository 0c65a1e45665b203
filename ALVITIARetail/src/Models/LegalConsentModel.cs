/*
 * Maps one row of the _legal_consent table to typed properties: a link to a legal record, a source
 * string, a consent timestamp and a user guid string. All values go through the base model's
 * property store, and GetLegal follows legal_consent_legal_id to the related legal model.
 */
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
using Properties = ALVITIA.Standard.NameOf;

namespace ALVITIA.Models
{
	[Table("_legal_consent")]
	public sealed class LegalConsentModel : Model<LegalConsentTable>
	{
		#region Properties
		[Column("legal_consent_legal_id")]
		[JsonProperty("legal_consent_legal_id")]
		public RowIdentifier legal_consent_legal_id
		{
			get => this.GetPropertyValue< RowIdentifier >(Properties.legal_consent_legal_id);
			set => this.SetPropertyValue(Properties.legal_consent_legal_id, value);
		}
		
		[Column("legal_consent_source")]
		[JsonProperty("legal_consent_source")]
		public string legal_consent_source
		{
			get => this.GetPropertyValue< string >(Properties.legal_consent_source) ?? string.Empty;
			set => this.SetPropertyValue(Properties.legal_consent_source, value);
		}

		/// <summary>
		/// Held as a UnixTimestamp; JSON reading and writing go through
		/// UnixTimestampWrittenOutConverter.
		/// </summary>
		[Column("legal_consent_time_consent")]
		[JsonProperty("legal_consent_time_consent")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp legal_consent_time_consent
		{
			get => this.GetPropertyValue< UnixTimestamp >(Properties.legal_consent_time_consent);
			set => this.SetPropertyValue(Properties.legal_consent_time_consent, value);
		}

		/// <summary>
		/// Kept as a plain string rather than a parsed Guid, and read back as empty when null.
		/// </summary>
		[Column("legal_consent_user_guid")]
		[JsonProperty("legal_consent_user_guid")]
		public string legal_consent_user_guid
		{
			get => this.GetPropertyValue< string >(Properties.legal_consent_user_guid) ?? string.Empty;
			set => this.SetPropertyValue(Properties.legal_consent_user_guid, value);
		}
		#endregion Properties

		public LegalConsentModel(ModelParameters parameters)
			: base(parameters)
		{
		}

		LegalConsentModel()
			: base(new ModelParameters { Mode = ModelCreationMode.Create })
		{
		}

		/// <summary>
		/// Deserialisation passes only server_id and id in Load mode; Json.NET then sets the other
		/// columns through their setters.
		/// </summary>
		[JsonConstructor]
		private LegalConsentModel(
			[JsonProperty] ServerIdentifier server_id,
			[JsonProperty] RowIdentifier id)
			: base(new ModelParameters { Mode = ModelCreationMode.Load, server_id = server_id, id = id })
		{
		}

		/// <summary>
		/// Takes the first related legal model for legal_consent_legal_id, or null when the lookup
		/// returns null or nothing.
		/// </summary>
		public LegalModel GetLegal()
		{
			System.Collections.Generic.IReadOnlyList<LegalModel> items = this.GetRelated<LegalModel>(legal_consent_legal_id);

			return items?.FirstOrDefault();
		}
	}
}
