using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
using ColumnAttribute = ALVITIA.Standard.Attributes.ColumnAttribute;

namespace ALVITIA.Models
{
	/// <summary>
	///     A class to represent data from the "_legal" table.
	/// </summary>
	[Table("_legal")]
	public sealed class LegalModel : Model<LegalTable>
	{
		/// <summary>
		///     Get the description for the "legal_type" value.
		/// </summary>
		public string GetTypeDescription() => Wrapper.Get<Framework.ListService>().ListLegalType.Get(legal_type, legal_type);

		/// <summary>
		///     Get the detail page title.
		/// </summary>
		public string GetPageTitle() => GetTypeDescription() + " (" + legal_version_name + ")";

		/// <summary>
		///     The <see cref="LegalConsentModel" /> for the current user.
		/// </summary>
		public LegalConsentModel GetCurrentUserConsent()
		{
			// The user is read again on every call, so a consent lookup always follows whoever is
			// signed in at that moment, not the user at construction time.
			var user_guid = _wrapper.AuthenticationDetails.CurrentUser.user_guid;
			// A consent matches on both the document row id and the user guid; one user's consent
			// never counts for another user on the same device.
			return Wrapper.Get<Framework.LegalConsentService>().GetRow(lc => lc.legal_consent_legal_id == id && lc.legal_consent_user_guid == user_guid);
		}

		/// <summary>
		///     Whether the current user has consented.
		/// </summary>
		public bool HasCurrentUserConsented() => GetCurrentUserConsent() != null;

		/// <summary>
		///     Saves a consent row for the current user.
		/// </summary>
		public void AddCurrentUserConsent()
		{
			// Checking first keeps at most one consent row per document and user from this method;
			// a second call is a no-op.
			var consent = GetCurrentUserConsent();
			if (consent != null)
			{
				return;
			}

			// The device and build details are serialised to JSON so the consent records which app
			// build and which hardware it was given on.
			var source = new
			{
				Platform.ApplicationDetails.AppNameShort,
				Platform.MSBuild.AppVersionBuild,
				Platform.MSBuild.AppVersionName,
				Platform.MSBuild.GitBranch,
				Platform.HardwareDetails.MachineName,
				Platform.HardwareDetails.ModelCode,
				Platform.HardwareDetails.Manufacturer
			}.ToJson();

			// The consent row is created on this document's server_id, so it stays with the same
			// server as the document it refers to.
			var insert = new LegalConsentModel(TableInstance.Create(_wrapper, server_id))
			{
				legal_consent_legal_id = id, legal_consent_source = source, legal_consent_time_consent = UnixTimestamp.Now, legal_consent_user_guid = _wrapper.AuthenticationDetails.CurrentUser.user_guid
			};
			// Save runs only after every field is set, so the stored row never lacks the document
			// id, time or user guid.
			insert.Save();
		}

		/// <summary>
		///     Creates a new instance from query parameters.
		/// </summary>
		/// <param name="parameters">The creation parameters.</param>
		public LegalModel(ModelParameters parameters) : base(parameters)
		{
		}

		/// <summary>
		///     Used by <see cref="RowHelper{TModel}" />
		/// </summary>
		private LegalModel() : base(new ModelParameters
		{
			Mode = ModelCreationMode.Instance
		})
		{
		}

		/// <summary>
		///     Used for JSON deserialization.
		/// </summary>
		/// <param name="server_id">The server ID.</param>
		/// <param name="id">The row ID.</param>
		[JsonConstructor]
		private LegalModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
		{
			Mode = ModelCreationMode.Load, server_id = server_id, id = id
		})
		{
		}

		/// <summary>
		///     Get any related instances in the "list_company" table.
		/// </summary>
		/// <returns>This instance, or null if none exists.</returns>
		public ListCompanyModel GetListCompany()
		{
			// The relation is followed through legal_company_id; an unset id or a missing company
			// row yields null, not an exception.
			var rows = GetRelated<ListCompanyModel>(legal_company_id);
			// ReSharper disable once PossibleNullReferenceException
			return rows?.FirstOrDefault();
		}


		/// <summary>
		///     The body of the legal document
		/// </summary>
		[Column("legal_body")]
		[JsonProperty("legal_body")]
		public string legal_body
		{
			// A null stored value reads back as an empty string, so callers such as the page title
			// never need a null check.
			get => GetPropertyValue<string>((PropertyNameHash) 2255670451199501879) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 2255670451199501879, value);
		}

		/// <summary>
		///     Foreign key to list_company.id
		/// </summary>
		[Column("legal_company_id")]
		[JsonProperty("legal_company_id")]
		public RowIdentifier legal_company_id
		{
			// Unlike the string columns, this value has no empty fallback and is returned exactly
			// as stored.
			get => GetPropertyValue<RowIdentifier>((PropertyNameHash) (-8834699201624304394)); set => SetPropertyValue((PropertyNameHash) (-8834699201624304394), value);
		}

		/// <summary>
		///     The order of the documents
		/// </summary>
		[Column("legal_order")]
		[JsonProperty("legal_order")]
		[JsonConverter(typeof(Standard.JsonConverters.IntConverter))]
		public int legal_order
		{
			// The JSON converter lets the order arrive from the server in a form other than a
			// plain number and still land as an int.
			get => GetPropertyValue<int>((PropertyNameHash) (-9217582676250963052)); set => SetPropertyValue((PropertyNameHash) (-9217582676250963052), value);
		}

		/// <summary>
		///     A list value
		/// </summary>
		[Column("legal_type")]
		[JsonProperty("legal_type")]
		public string legal_type
		{
			// This raw key is also the fallback text when the type list has no entry for it, so an
			// unknown type shows its key.
			get => GetPropertyValue<string>((PropertyNameHash) 7264152391034940504) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 7264152391034940504, value);
		}

		/// <summary>
		///     A references to legal_version_id
		/// </summary>
		[Column("legal_version_id")]
		[JsonProperty("legal_version_id")]
		[JsonConverter(typeof(Standard.JsonConverters.IntConverter))]
		public int legal_version_id
		{
			// Read through the same converter as legal_order, so a non-numeric JSON form still
			// maps to an int.
			get => GetPropertyValue<int>((PropertyNameHash) 4341809920995697162); set => SetPropertyValue((PropertyNameHash) 4341809920995697162, value);
		}

		/// <summary>
		///     A reference to list_legal_version_id
		/// </summary>
		[Column("legal_version_name")]
		[JsonProperty("legal_version_name")]
		public string legal_version_name
		{
			// Shown in brackets after the type text in the page title, for example "Terms (2.1)";
			// an empty value gives "Terms ()".
			get => GetPropertyValue<string>((PropertyNameHash) 4039174739831313657) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 4039174739831313657, value);
		}
	}
}
