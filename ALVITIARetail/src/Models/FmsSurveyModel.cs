/*
 * Maps one row of the fms_survey table to a model object and decides whether the survey should be
 * shown. Each column property reads and writes its value through the base class by a fixed key,
 * and the string columns never return null. The survey payload is stored as gzip-compressed,
 * Base64-encoded JSON, which GetFmsSurveyData decodes once and then caches. IsVisibleAsync
 * combines up to three checks: a user rule, a shop rule, and a limit on how many completed actions
 * a shop may have in the current day, week, month or quarter. It records each partial result in a
 * diagnostics object.
 */
using ALVITIA;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.Zlib;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;

namespace ALVITIA.Models
{
	[Table("fms_survey")]
	public sealed class FmsSurveyModel : ALVITIA.DatabaseSchema.Model<FmsSurveyTable>, IFmsSurveyModel
	{
		/// <summary>
		/// Holds the decoded survey JSON so GetFmsSurveyData does not inflate the Base64 column on
		/// every call.
		/// </summary>
		private sealed class FmsJsonCache
		{
			public String Json = null;
		}
		public FmsSurveyDiagnostics Diagnostics;

		/// <summary>
		/// Per-wrapper holder for the decoded JSON, read through GetValue(this.Wrapper); its
		/// factory starts each holder with Json set to null.
		/// </summary>
		private readonly Reference<FmsJsonCache> _fms_survey_data = Reference.Create<FmsJsonCache>(w => new FmsJsonCache(), ReferenceFlags.None);

		public FmsSurveyModel(ALVITIA.DatabaseSchema.ModelParameters parameters) : base(parameters) { }

		/// <summary>
		/// The shop a survey list shows this survey for; not a column.
		/// </summary>
		[JsonIgnore]
		public RowIdentifier shop_id { get => GetPropertyValue<RowIdentifier>(); set => SetPropertyValue(value); }

	#region Framework Use Only

		/// <summary>
		/// Used by the framework to build instances in the ForInternalPurposesOnly mode, outside
		/// the normal server or parameter paths.
		/// </summary>
		private FmsSurveyModel() : base(new ALVITIA.DatabaseSchema.ModelParameters { Mode = ALVITIA.DatabaseSchema.ModelCreationMode.ForInternalPurposesOnly }) { }

		/// <summary>
		/// Lets Json.NET rebuild a model from a payload with server_id and id, creating it in
		/// FromServer mode.
		/// </summary>
		[JsonConstructor]
		private FmsSurveyModel([JsonProperty]ServerIdentifier server_id, [JsonProperty]RowIdentifier id) :
			base(new ALVITIA.DatabaseSchema.ModelParameters { Mode = ALVITIA.DatabaseSchema.ModelCreationMode.FromServer, server_id = server_id, id = id }) { }

	#endregion

	#region Relationships One (read-only generated properties)
		/// <summary>
		/// GetRelated may return null or a list; either no list or an empty list yields null,
		/// otherwise the first related division is returned.
		/// </summary>
		public ListDivisionModel GetListDivision()
		{
			var result_list = this.GetRelated<ListDivisionModel>(this.division_id);
			if (result_list == null) { return null; }
			return System.Linq.Enumerable.FirstOrDefault(result_list);
		}
	#endregion
	#region Relationships One (read-only generated properties)
		/// <summary>
		/// Follows fms_type_survey_id the same way, returning null when nothing is related.
		/// </summary>
		public FmsListTypeSurveyModel GetFmsListTypeSurvey()
		{
			var result_list = this.GetRelated<FmsListTypeSurveyModel>(this.fms_type_survey_id);
			if (result_list == null) { return null; }
			return System.Linq.Enumerable.FirstOrDefault(result_list);
		}
	#endregion
	#region Relationships One (read-only generated properties)
		/// <summary>
		/// Follows user_id; null when there is no related user.
		/// </summary>
		public UserModel GetUser()
		{
			var result_list = this.GetRelated<UserModel>(this.user_id);
			if (result_list == null) { return null; }
			return System.Linq.Enumerable.FirstOrDefault(result_list);
		}
	#endregion
	#region Table Columns
		[Column(FmsSurveyTable.DivisionId)]
		[JsonProperty(FmsSurveyTable.DivisionId)]
		public ALVITIA.Standard.RowIdentifier division_id { get { return this.GetPropertyValue<ALVITIA.Standard.RowIdentifier>(-8627299862820081360); } set { this.SetPropertyValue(-8627299862820081360, value); } }

		[Column(FmsSurveyTable.FmsSurveyComment)]
		[JsonProperty(FmsSurveyTable.FmsSurveyComment)]
		public String fms_survey_comment { get { return this.GetPropertyValue<String>(2107623126289264547) ?? string.Empty; } set { this.SetPropertyValue(2107623126289264547, value); } }

		[Column(FmsSurveyTable.FmsSurveyDataGzipBase64)]
		[JsonProperty(FmsSurveyTable.FmsSurveyDataGzipBase64)]
		public String fms_survey_data_gzip_base64 { get { return this.GetPropertyValue<String>(-6091413209663897531) ?? string.Empty; } set { this.SetPropertyValue(-6091413209663897531, value); } }
		/// <summary>
		/// Decodes the Base64 text, gunzips it and reads the bytes as UTF-8 JSON, returning an
		/// empty string if the column is blank or decoding throws.
		/// </summary>
		public String GetFmsSurveyData()
		{
			// The cache is trusted only when it holds a non-empty string, so a payload that
			// decodes to an empty string is decoded again on each call.
			if (!String.IsNullOrEmpty(_fms_survey_data.GetValue(this.Wrapper).Json))
			{
				return _fms_survey_data.GetValue(this.Wrapper).Json;
			}
			try
			{
				if (String.IsNullOrWhiteSpace(this.fms_survey_data_gzip_base64))
				{
					Log.Debug("{0} is empty!", "fms_survey_data_gzip_base64");
					return String.Empty;
				}
				// Convert.FromBase64String throws on malformed text; the catch below turns that
				// into an empty result.
				using (var ms = new MemoryStream(Convert.FromBase64String(this.fms_survey_data_gzip_base64)))
				using (var decompressed_ms = new MemoryStream())
				{
					using (var gzs = new GZipStream(ms, CompressionMode.Decompress))
					{
						// The gzip stream is disposed before ToArray so all inflated bytes are in
						// decompressed_ms.
						gzs.CopyTo(decompressed_ms);
					}
					var bytes = decompressed_ms.ToArray();
					var json_string = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
					Log.Debug("fms_survey_data from {0}: length = {1}", "fms_survey_data_gzip_base64", json_string?.Length);
					// Only a successful decode is cached; the empty results returned above and in
					// the catch leave the cache unset.
					_fms_survey_data.GetValue(this.Wrapper).Json = json_string;
					return json_string;
				}
			}
			catch(Exception e)
			{
				Log.Fatal("Unable to decode {0}: {1}\ndata:\n{2}", "fms_survey_data_gzip_base64", e, this.fms_survey_data_gzip_base64);
				return String.Empty;
			}
		}

		[Column(FmsSurveyTable.FmsSurveyHideBtnSave)]
		[JsonProperty(FmsSurveyTable.FmsSurveyHideBtnSave), JsonConverter(typeof(UnsignedIntConverter))]
		public uint fms_survey_hide_btn_save { get { return this.GetPropertyValue<uint>(-8823477763078060511); } set { this.SetPropertyValue(-8823477763078060511, value); } }

		[Column(FmsSurveyTable.FmsSurveyHideBtnSavesend)]
		[JsonProperty(FmsSurveyTable.FmsSurveyHideBtnSavesend), JsonConverter(typeof(UnsignedIntConverter))]
		public uint fms_survey_hide_btn_savesend { get { return this.GetPropertyValue<uint>(-7728553628312077909); } set { this.SetPropertyValue(-7728553628312077909, value); } }

		[Column(FmsSurveyTable.FmsSurveyInterval)]
		[JsonProperty(FmsSurveyTable.FmsSurveyInterval), JsonConverter(typeof(UnsignedIntConverter))]
		public uint fms_survey_interval { get { return this.GetPropertyValue<uint>(6222172674186652340); } set { this.SetPropertyValue(6222172674186652340, value); } }

		[Column(FmsSurveyTable.FmsSurveyLabelFormId)]
		[JsonProperty(FmsSurveyTable.FmsSurveyLabelFormId)]
		public ALVITIA.Standard.RowIdentifier fms_survey_label_form_id { get { return this.GetPropertyValue<ALVITIA.Standard.RowIdentifier>(7696314113690976940); } set { this.SetPropertyValue(7696314113690976940, value); } }

		[Column(FmsSurveyTable.FmsSurveyName)]
		[JsonProperty(FmsSurveyTable.FmsSurveyName)]
		public String fms_survey_name { get { return this.GetPropertyValue<String>(1534256388594646115) ?? string.Empty; } set { this.SetPropertyValue(1534256388594646115, value); } }

		[Column(FmsSurveyTable.FmsSurveyRecurrence)]
		[JsonProperty(FmsSurveyTable.FmsSurveyRecurrence), JsonConverter(typeof(UnsignedIntConverter))]
		public uint fms_survey_recurrence { get { return this.GetPropertyValue<uint>(-6073798555386300612); } set { this.SetPropertyValue(-6073798555386300612, value); } }

		[Column(FmsSurveyTable.FmsSurveyRestrictShop)]
		[JsonProperty(FmsSurveyTable.FmsSurveyRestrictShop), JsonConverter(typeof(UnsignedIntConverter))]
		public uint fms_survey_restrict_shop { get { return this.GetPropertyValue<uint>(-4441681514649756743); } set { this.SetPropertyValue(-4441681514649756743, value); } }

		[Column(FmsSurveyTable.FmsSurveyRestrictUser)]
		[JsonProperty(FmsSurveyTable.FmsSurveyRestrictUser), JsonConverter(typeof(UnsignedIntConverter))]
		public uint fms_survey_restrict_user { get { return this.GetPropertyValue<uint>(7627867186706405724); } set { this.SetPropertyValue(7627867186706405724, value); } }

		[Column(FmsSurveyTable.FmsSurveyStatus)]
		[JsonProperty(FmsSurveyTable.FmsSurveyStatus), JsonConverter(typeof(UnsignedIntConverter))]
		public uint fms_survey_status { get { return this.GetPropertyValue<uint>(4992406395877655237); } set { this.SetPropertyValue(4992406395877655237, value); } }

		[Column(FmsSurveyTable.FmsSurveyTimeEnd)]
		[JsonProperty(FmsSurveyTable.FmsSurveyTimeEnd), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp fms_survey_time_end { get { return this.GetPropertyValue<UnixTimestamp>(2589126302389231428); } set { this.SetPropertyValue(2589126302389231428, value); } }

		[Column(FmsSurveyTable.FmsSurveyTimeStart)]
		[JsonProperty(FmsSurveyTable.FmsSurveyTimeStart), JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
		public UnixTimestamp fms_survey_time_start { get { return this.GetPropertyValue<UnixTimestamp>(4310291781488503888); } set { this.SetPropertyValue(4310291781488503888, value); } }

		[Column(FmsSurveyTable.FmsSurveyType)]
		[JsonProperty(FmsSurveyTable.FmsSurveyType)]
		public String fms_survey_type { get { return this.GetPropertyValue<String>(-4787249033094483760) ?? string.Empty; } set { this.SetPropertyValue(-4787249033094483760, value); } }

		[Column(FmsSurveyTable.FmsTypeSurveyId)]
		[JsonProperty(FmsSurveyTable.FmsTypeSurveyId)][Indexed]
		public ALVITIA.Standard.RowIdentifier fms_type_survey_id { get { return this.GetPropertyValue<ALVITIA.Standard.RowIdentifier>(3371075260976752179); } set { this.SetPropertyValue(3371075260976752179, value); } }

		[Column(FmsSurveyTable.UserId)]
		[JsonProperty(FmsSurveyTable.UserId)]
		public ALVITIA.Standard.RowIdentifier user_id { get { return this.GetPropertyValue<ALVITIA.Standard.RowIdentifier>(4697893641688686072); } set { this.SetPropertyValue(4697893641688686072, value); } }
	#endregion

		/// <summary>
		/// Starts from visible and ANDs in each enabled check, so any one failing check hides the
		/// survey. Checks that are switched off, or that need a shop when shop is null, leave the
		/// result unchanged.
		/// </summary>
		public async Task<Boolean> IsVisibleAsync(ShopModel shop, FmsSurveyDiagnostics diagnostics = null)
		{
			// When no diagnostics object is passed, a local one is created so the writes below
			// still work, but the caller cannot read them.
			if (diagnostics == null) { diagnostics = new FmsSurveyDiagnostics(); }
			bool is_visible = true;
			// Only the value 1 turns on the user check; any other value skips it.
			if (this.fms_survey_restrict_user == 1)
			{
				bool survey_matches_user = await this.Wrapper
					.Get<FmsSurveyUserService>()
					.GetCurrentVisibilityRules()
					.MatchesTargetFmsSurveyAsync(this, diagnostics.IsVisibleUserDetails);
				is_visible = is_visible && survey_matches_user;
				diagnostics.IsVisibleUser = survey_matches_user;
			}
			// The shop rule, the interval window and the recurrence count below all need a shop,
			// so a null shop skips them all.
			if (shop != null && this.fms_survey_restrict_shop == 1)
			{
				bool survey_matches_shop = this.Wrapper
					.Get<FmsSurveyShopService>()
					.GetCurrentVisibilityRules()
					.MatchesTargetFmsSurvey(this, shop, diagnostics.IsVisibleShopDetails);
				is_visible = is_visible && survey_matches_shop;
				diagnostics.IsVisibleShop = survey_matches_shop;
			}
			if (shop != null && this.fms_survey_interval > 0)
			{
				DateTime now = DateTime.UtcNow;
				DateTime _min;
				DateTime _max;
				//@fms_survey_interval
				//1 => 'DAILY'
				//2 => 'WEEKLY'
				//3 => 'MONTHLY'
				//4 => 'QUARTERLY'
				if (this.fms_survey_interval == 1)
				{
					// Daily window: from today's midnight UTC to the next midnight.
					_min = now.Date;
					_max = now.Date.AddDays(1);
				}
				else if (this.fms_survey_interval == 2)
				{
					// Steps back to the Monday of the current week. On a Wednesday (DayOfWeek 3)
					// it adds -(3-1) = -2 days. On a Sunday (DayOfWeek 0) it adds -6 days, landing
					// on the Monday before.
					_min = now.Date.AddDays(now.Date.DayOfWeek >= (DayOfWeek)1 ? (int)(now.Date.DayOfWeek - 1) * (-1) : (7 - 1)*(-1)); //in .Net Monday is 1 and Sunday is 0 and 6 is Saturday!
					_max = _min.AddDays(7);
				}
				else if (this.fms_survey_interval == 3)
				{
					// Monthly window: from the first of the current month to the first of the next
					// month.
					_min = new DateTime(year: now.Year, month: now.Month, day: 1, hour: 0, minute: 0, second: 0, kind: DateTimeKind.Utc);
					_max = _min.AddMonths(1);
				}
				else if (this.fms_survey_interval == 4)
				{
					int month;
					// Picks the first month of the calendar quarter. For May (5) it picks 4,
					// giving a window from April 1 to July 1.
					if (now.Month >= 1 && now.Month < 4)
					{
						month = 1;
					}
					else if (now.Month >= 4 && now.Month < 7)
					{
						month = 4;
					}
					else if (now.Month >= 7 && now.Month < 10)
					{
						month = 7;
					}
					else if (now.Month >= 10 && now.Month <= 12)
					{
						month = 10;
					}
					else
					{
						month = 1;
					}
					_min = new DateTime(year: now.Year, month: month, day: 1, hour: 0, minute: 0, second: 0, kind: DateTimeKind.Utc);
					_max = _min.AddMonths(3);
				}
				else
				{
					// Any other interval value leaves both bounds at default(DateTime), which
					// sends the count below to its unbounded branch.
					_min = default(DateTime);
					_max = default(DateTime);
				}
				// A recurrence of 0 means no limit, and the window computed above is then not
				// used.
				if (this.fms_survey_recurrence > 0)
				{
					diagnostics.RecurrenceCountLimit = this.fms_survey_recurrence;
					diagnostics.RecurrenceMin = UnixTimestamp.FromDateTime(_min);
					diagnostics.RecurrenceMax = UnixTimestamp.FromDateTime(_max);
					// With a real window, only completed actions for this shop and survey whose
					// ctime falls between min and max (both ends included) are counted.
					if (_min != default(DateTime) && _max != default(DateTime))
					{
						UnixTimestamp min_timestamp = UnixTimestamp.FromDateTime(_min);
						UnixTimestamp max_timestamp = UnixTimestamp.FromDateTime(_max);
						var recurrence_count = this.Wrapper.Get<FmsSurveyService>().GetDatabaseConnection().GetTableQuery<FmsSurveyActionModel>().Where(a => a.shop_id == shop.id && a.ctime >= min_timestamp && a.ctime <= max_timestamp && a.fms_survey_id == this.id && a.fms_survey_action_is_completed == 1).Count("*");
						// The survey stays visible while fewer completed actions exist than the
						// limit. With a limit of 2, one completed action keeps it visible and two
						// hide it.
						bool survey_does_repeat_in_interval = (recurrence_count < this.fms_survey_recurrence);
						diagnostics.RecurrenceCount = recurrence_count;
						is_visible = is_visible && survey_does_repeat_in_interval;
						diagnostics.Recurrence = survey_does_repeat_in_interval;
					}
					else
					{
						// Without a window, completed actions for this shop and survey are counted
						// over all time against the same limit.
						var recurrence_count = this.Wrapper.Get<FmsSurveyService>().GetDatabaseConnection().GetTableQuery<FmsSurveyActionModel>().Where(a => a.shop_id == shop.id && a.fms_survey_id == this.id && a.fms_survey_action_is_completed == 1).Count("*");
						bool survey_does_repeat_in_interval = (recurrence_count < this.fms_survey_recurrence);
						diagnostics.RecurrenceCount = recurrence_count;
						is_visible = is_visible && survey_does_repeat_in_interval;
						diagnostics.Recurrence = survey_does_repeat_in_interval;
					}
				}
			}
			// Records the combined result alongside the per-check values written above.
			diagnostics.IsVisibleFinal = is_visible;
			return is_visible;
		}
	}
}
