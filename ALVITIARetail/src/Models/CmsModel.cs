/*
 * Maps one row of the "cms" table onto typed properties and adds two helpers over that data.
 * TryExtractUrl finds the first anchor tag in cms_content, returns its target and text, and builds
 * a cleaned copy of the body with the anchor tags removed. GetListDivision follows cms_division_id
 * to the related division row. Every column property reads and writes through the base class's
 * GetPropertyValue/SetPropertyValue with its own fixed numeric key, so a value set on one property
 * never reaches another.
 */
using System.Linq;
using System.Text.RegularExpressions;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	/// <summary>
	/// The Table attribute ties this class to the "cms" table. The Column and JsonProperty
	/// attributes on each property give the same name for the database column and the JSON field.
	/// </summary>
	[Table("cms")]
	public sealed class CmsModel : Model<CmsTable>
	{
		/// <summary>
		/// Searches for a link embedded within the CMS body text and strips it if found.
		/// If a link is found, both url and content are returned since the href will only
		/// ever link back to some external website, not within the app.
		/// </summary>
		public bool TryExtractUrl(out string url, out string linktext, out string title, out string cms_content_clean)
		{
			// All four out values start as null, so every false return leaves them null. Callers
			// must check the return value before using them.
			cms_content_clean = null;
			url = linktext = title = null;

			// cms_content's getter turns a stored null into an empty string, so this check in
			// practice catches an empty body.
			if (string.IsNullOrEmpty(cms_content)) {
				return false;
			}

			// The pattern accepts a quoted href, which may contain spaces, or an unquoted one that
			// runs up to the first whitespace. The link text is captured up to a closing </a> on
			// the same line, because '.' does not cross newlines without RegexOptions.Singleline.
			// IgnoreCase also matches <A HREF=...>.
			Regex regex = new Regex(@"<a\s*href\s*=\s*(?:""(?<url>[^""]*)""|(?<url>\S+))\s*>(?<linktext>.*)\s*</a>", RegexOptions.IgnoreCase);
			var match = regex.Match(cms_content);

			if (match.Success) {
				// url and linktext come only from the first match, even when the body holds
				// several links.
				url = match.Result("${url}") ?? string.Empty;
				linktext = match.Result("${linktext}") ?? string.Empty;
				// The title removes every literal "Zum " and then drops every character outside
				// printable ASCII (0x20 to 0x7E). For example, "Zum Shop →" becomes "Shop ": the
				// arrow goes, and the trailing space stays.
				title = Regex.Replace(linktext.Replace("Zum ", string.Empty), @"[^\u0020-\u007E]", string.Empty);
				// Replace removes every matching anchor in the body, not just the first one. Text
				// around the anchors is kept unchanged.
				cms_content_clean = regex.Replace(cms_content, string.Empty);
				return true;
			}

			return false;
		}

		/****************************************
		 * Constructor for TableInstance
		 * DO NOT USE FOR ANYTHING ELSE
		 * USE TableInstance.GetRow() INSTEAD!
		 ****************************************/
		public CmsModel(ModelParameters parameters) : base(parameters) { }


		/****************************************
		 * Temporary Constructor for Serialization
		 * DO NOT USE FOR ANYTHING ELSE
		 ****************************************/
		[JsonConstructor]
		private CmsModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters() { Mode = ModelCreationMode.JSON, server_id = server_id, id = id }) {
		}



		/****************************************
		 * Temporary Constructor for designer support
		 * DO NOT USE FOR ANYTHING ELSE
		 ****************************************/
		private CmsModel() : base(new ModelParameters() { Mode = ModelCreationMode.DESIGNER }) {
		}

		/// <summary>
		/// Returns null both when GetRelated gives no list and when the list is empty. Otherwise it
		/// returns only the first related division.
		/// </summary>
		public ListDivisionModel GetListDivision()
		{
			var list = GetRelated<ListDivisionModel>(cms_division_id);
			if (list == null) {
				return null;
			}
			return list.FirstOrDefault();
		}

		[Column("cms_app_button_icon"), JsonProperty("cms_app_button_icon")]
		public string cms_app_button_icon
		{
			get { return GetPropertyValue<string>(8309889343242105032) ?? string.Empty; }
			set { SetPropertyValue(8309889343242105032, value); }
		}

		[Column("cms_app_button_text"), JsonProperty("cms_app_button_text")]
		public string cms_app_button_text
		{
			get { return GetPropertyValue<string>(-5895025530280625374) ?? string.Empty; }
			set { SetPropertyValue(-5895025530280625374, value); }
		}

		/// <summary>
		/// The value is stored as an unsigned integer that stands for a flag. UnsignedIntConverter
		/// controls how it is read from and written to JSON.
		/// </summary>
		[Column("cms_app_is_button"), JsonProperty("cms_app_is_button"), JsonConverter(typeof(UnsignedIntConverter))]
		public uint /* bool */cms_app_is_button
		{
			get { return GetPropertyValue<uint /* bool */>(3859459507766204811); }
			set { SetPropertyValue(3859459507766204811, value); }
		}

		[Column("cms_app_is_news"), JsonProperty("cms_app_is_news"), JsonConverter(typeof(UnsignedIntConverter))]
		public uint /* bool */cms_app_is_news
		{
			get { return GetPropertyValue<uint /* bool */>(5458796981073058494); }
			set { SetPropertyValue(5458796981073058494, value); }
		}

		[Column("cms_content"), JsonProperty("cms_content")]
		public string cms_content
		{
			get { return GetPropertyValue<string>(-3696454437387207827) ?? string.Empty; }
			set { SetPropertyValue(-3696454437387207827, value); }
		}

		/// <summary>
		/// UnixTimestampWrittenOutConverter handles this timestamp's JSON form instead of the
		/// default serialization.
		/// </summary>
		[Column("cms_date"), JsonProperty("cms_date"), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp cms_date
		{
			get { return GetPropertyValue<UnixTimestamp>(5453784493177537923); }
			set { SetPropertyValue(5453784493177537923, value); }
		}

		/// <summary>
		/// This row identifier is the key that GetListDivision passes to GetRelated.
		/// </summary>
		[Column("cms_division_id"), JsonProperty("cms_division_id")]
		public RowIdentifier cms_division_id
		{
			get { return GetPropertyValue<RowIdentifier>(-7746387679715822257); }
			set { SetPropertyValue(-7746387679715822257, value); }
		}

		[Column("cms_heading"), JsonProperty("cms_heading")]
		public string cms_heading
		{
			get { return GetPropertyValue<string>(3827999237437341327) ?? string.Empty; }
			set { SetPropertyValue(3827999237437341327, value); }
		}

		[Column("cms_info"), JsonProperty("cms_info")]
		public string cms_info
		{
			get { return GetPropertyValue<string>(-1890494819254875246) ?? string.Empty; }
			set { SetPropertyValue(-1890494819254875246, value); }
		}

		[Column("cms_prio"), JsonProperty("cms_prio")]
		public string cms_prio
		{
			get { return GetPropertyValue<string>(1115935912639173388) ?? string.Empty; }
			set { SetPropertyValue(1115935912639173388, value); }
		}

		[Column("cms_sub_heading"), JsonProperty("cms_sub_heading")]
		public string cms_sub_heading
		{
			get { return GetPropertyValue<string>(3075138140239823334) ?? string.Empty; }
			set { SetPropertyValue(3075138140239823334, value); }
		}

		[Column("cms_type"), JsonProperty("cms_type")]
		public string cms_type
		{
			get { return GetPropertyValue<string>(6688510468003573004) ?? string.Empty; }
			set { SetPropertyValue(6688510468003573004, value); }
		}

	}
}
