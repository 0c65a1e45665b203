/*
 * Maps a row of list_type_product to an object and adds product rules on top of its columns.
 * Division data comes two ways: GetListDivision uses GetRelated, while GetDivision asks the
 * wrapper's ListDivisionService with both the division id and server_id. The long display name
 * depends on that second path. IsSerialValid combines type_product_has_serial with the related
 * validator. GetCategory derives a short category from the family or the title and caches the
 * derived text in a field that SetCategory overwrites.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	[Table("list_type_product")]
	public sealed class ListTypeProductModel : Model<ListTypeProductTable>
	{
		public ListTypeProductModel(ModelParameters parameters) : base(parameters) { }

		private ListTypeProductModel() : base(new ModelParameters { Mode = ModelCreationMode.New })
		{

		}


		[JsonConstructor]
		private ListTypeProductModel([JsonProperty]ServerIdentifier server_id, [JsonProperty]RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.Database, server_id = server_id, id = id })
		{

		}

		public ListDivisionModel GetListDivision()
		{
			var result = GetRelated<ListDivisionModel>(type_product_division_id);
			if (result == null)
				return null;
			
			return result.FirstOrDefault();
		}

		public ListTypeValidatorModel GetListTypeValidator()
		{
			// Returns null when GetRelated returns null or nothing, which IsSerialValid treats as
			// having no validator.
			var result = GetRelated<ListTypeValidatorModel>(type_product_type_validator_id);
			if (result == null)
				return null;
			
			return result.FirstOrDefault();
		}

		[Column("type_product_bg_color")]
		[JsonProperty("type_product_bg_color")]public string type_product_bg_color
		{
			get { return GetPropertyValue<string>(PropertyName.type_product_bg_color)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_product_bg_color, value); }
		}

		[Column("type_product_category_name1")]
		[JsonProperty("type_product_category_name1")]public string type_product_category_name1
		{
			get { return GetPropertyValue<string>(PropertyName.type_product_category_name1)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_product_category_name1, value); }
		}

		[Column("type_product_category_name2")]
		[JsonProperty("type_product_category_name2")]public string type_product_category_name2
		{
			get { return GetPropertyValue<string>(PropertyName.type_product_category_name2)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_product_category_name2, value); }
		}

		[Column("type_product_category_name3")]
		[JsonProperty("type_product_category_name3")]public string type_product_category_name3
		{
			get { return GetPropertyValue<string>(PropertyName.type_product_category_name3)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_product_category_name3, value); }
		}

		[Column("type_product_date_eol")]
		[JsonProperty("type_product_date_eol"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]public UnixTimestamp type_product_date_eol
		{
			get { return GetPropertyValue<UnixTimestamp>(PropertyName.type_product_date_eol); }
			set { SetPropertyValue<UnixTimestamp>(PropertyName.type_product_date_eol, value); }
		}

		[Column("type_product_date_rental")]
		[JsonProperty("type_product_date_rental"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]public UnixTimestamp type_product_date_rental
		{
			get { return GetPropertyValue<UnixTimestamp>(PropertyName.type_product_date_rental); }
			set { SetPropertyValue<UnixTimestamp>(PropertyName.type_product_date_rental, value); }
		}

		[Indexed]
		[Column("type_product_division_id")]
		[JsonProperty("type_product_division_id")]
		public RowIdentifier type_product_division_id
		{
			get { return GetPropertyValue<RowIdentifier>(PropertyName.type_product_division_id); }
			set { SetPropertyValue<RowIdentifier>(PropertyName.type_product_division_id, value); }
		}

		[Column("type_product_family")]
		[JsonProperty("type_product_family")]public string type_product_family
		{
			get { return GetPropertyValue<string>(PropertyName.type_product_family)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_product_family, value); }
		}

		[Column("type_product_family_cluster")]
		[JsonProperty("type_product_family_cluster")]public string type_product_family_cluster
		{
			get { return GetPropertyValue<string>(PropertyName.type_product_family_cluster)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_product_family_cluster, value); }
		}

		[Column("type_product_family_sub")]
		[JsonProperty("type_product_family_sub")]public string type_product_family_sub
		{
			get { return GetPropertyValue<string>(PropertyName.type_product_family_sub)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_product_family_sub, value); }
		}

		[Column("type_product_file_guid")]
		[JsonProperty("type_product_file_guid")]public string type_product_file_guid
		{
			get { return GetPropertyValue<string>(PropertyName.type_product_file_guid)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_product_file_guid, value); }
		}

		[Column("type_product_has_serial")]
		[JsonProperty("type_product_has_serial"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]public uint type_product_has_serial
		{
			get { return GetPropertyValue<uint>(PropertyName.type_product_has_serial); }
			set { SetPropertyValue<uint>(PropertyName.type_product_has_serial, value); }
		}

		[Column("type_product_modelcode")]
		[JsonProperty("type_product_modelcode")]public string type_product_modelcode
		{
			get { return GetPropertyValue<string>(PropertyName.type_product_modelcode)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_product_modelcode, value); }
		}

		[Column("type_product_modelnr")]
		[JsonProperty("type_product_modelnr")]public string type_product_modelnr
		{
			get { return GetPropertyValue<string>(PropertyName.type_product_modelnr)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_product_modelnr, value); }
		}

		[Column("type_product_seg_url")]
		[JsonProperty("type_product_seg_url")]public string type_product_seg_url
		{
			get { return GetPropertyValue<string>(PropertyName.type_product_seg_url)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_product_seg_url, value); }
		}

		[Column("type_product_show_in_inquiry")]
		[JsonProperty("type_product_show_in_inquiry"), JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]public uint type_product_show_in_inquiry
		{
			get { return GetPropertyValue<uint>(PropertyName.type_product_show_in_inquiry); }
			set { SetPropertyValue<uint>(PropertyName.type_product_show_in_inquiry, value); }
		}

		[Indexed]
		[Column("type_product_title")]
		[JsonProperty("type_product_title")]public string type_product_title
		{
			get { return GetPropertyValue<string>(PropertyName.type_product_title)?? string.Empty; }
			set { SetPropertyValue<string>(PropertyName.type_product_title, value); }
		}

		/// <summary>
		/// This column is not marked [Indexed], matching the false passed for it in
		/// ListTypeProductTable.
		/// </summary>
		[Column("type_product_type_validator_id")]
		[JsonProperty("type_product_type_validator_id")]
		public RowIdentifier type_product_type_validator_id
		{
			get { return GetPropertyValue<RowIdentifier>(PropertyName.type_product_type_validator_id); }
			set { SetPropertyValue<RowIdentifier>(PropertyName.type_product_type_validator_id, value); }
		}

		public Division GetDivision()
		{
			// Goes through ListDivisionService instead of GetRelated and returns a Division, not a
			// ListDivisionModel; the server_id is passed along with the division id.
			return this.Wrapper.Get<ListDivisionService>().Get(this.type_product_division_id, this.server_id);
		}

		/// <summary>
		/// This property has no Column or JsonProperty attribute and no entry in
		/// ListTypeProductTable, so it is not among the mapped columns.
		/// </summary>
		public ImageResource ImageResource { get; set; }

		public override void Load()
		{

			base.Load();

		}

		public bool IsSerialValid(string value)
		{
			// Checking happens only when has_serial is exactly 1; a value of 0 or anything else
			// accepts every input, including null.
			if (type_product_has_serial == 1)
			{
				var validator = GetListTypeValidator();

				// When serials are required, null or "" always fails, whether or not a validator
				// exists.
				if (string.IsNullOrEmpty(value))
					return false;

				// The value is upper-cased with the invariant culture before matching, so "ab12"
				// is tested as "AB12". Without a validator row, the ?? true accepts any non-empty
				// value.
				return validator?.Matches(value?.ToUpperInvariant()) ?? true;

			}

			return true;
		}

		/// <summary>
		/// Cache for GetCategory, null until something is derived or set. It is checked before the
		/// family, so once filled, from the title or through SetCategory, it wins over both the
		/// family and the title, and later title changes go unnoticed.
		/// </summary>
		private string selectedCategory;
		public string GetCategory()
		{
			if (selectedCategory != null)
			{
				return selectedCategory;
			}
			// The family is returned as is but is not cached, so a changed family shows up on the
			// next call as long as nothing is cached.
			if (!string.IsNullOrEmpty(type_product_family))
			{
				return type_product_family;
			}

			var modelcode = type_product_title ?? string.Empty;

			// Only a numeral with a space on each side is replaced, and the space before it goes
			// too. For example, "Note II 32" becomes "Note2 32", while a trailing "II" stays.
			modelcode = modelcode.Replace(" II ", "2 ").Replace(" III ", "3 ").Replace(" IV ", "4 ");

			// "Galaxy " is dropped only if the rest still contains a letter. For example, "Galaxy
			// Tab A" becomes "Tab A", but "Galaxy 500" is kept whole.
			var noGalaxyModelcode = modelcode.Replace("Galaxy ", "");
			if (noGalaxyModelcode.ToCharArray().Any(x => char.IsLetter(x))) { // we probably have a Galaxy tab. Remove Galaxy as it serves no purpose here.
				modelcode = noGalaxyModelcode;
			}

			// remove anything related to brackets, like (WiFi) or [WiFi]
			modelcode = modelcode.Split('[')[0];
			// For example, "Tab A (WiFi)" leaves "Tab A ", and TrimEnd then removes the trailing
			// space; '[' is cut before '('.
			modelcode = modelcode.Split('(')[0];

			modelcode = modelcode.TrimEnd();

			// Only the first two words survive, each lower-cased and passed through
			// UppercaseFirst; a single word, or an empty string, is kept unchanged.
			var parts = modelcode.Split(' ');
			if (parts.Length >= 2) // expects at least: Manufacturer, Serial
			{
				modelcode = $"{parts[0].ToLowerInvariant().UppercaseFirst()} {parts[1].ToLowerInvariant().UppercaseFirst()}";
			}

			// A last word of one letter and one digit, as in "Tab S7", is kept whole. Any other
			// ending has trailing digits, '-', '(' and the lowercase s, f and w stripped, so
			// "Pad-10" ends as "Pad".
			if (!Regex.IsMatch(modelcode, @"\s[A-Za-z][0-9]$"))
			{
				modelcode = modelcode.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '-', '(', 's', 'f', 'w');
			}

			// A leading prefix of one to three letters followed by '-' is upper-cased, so "sm-x"
			// becomes "SM-x"; longer prefixes are left alone.
			modelcode = Regex.Replace(modelcode, @"^([A-Za-z]{1,3})-", (m) => $"{m.Groups[1].Value.ToUpperInvariant()}-");

			selectedCategory = modelcode;

			return modelcode;
		}

		public void SetCategory(string value)
		{
			// Passing null clears the cache, so the next GetCategory reads the family or the title
			// again.
			selectedCategory = value;
		}

		protected override string _getDisplayNameLong()
		{
			var sb = new StringBuilder();
			// This form needs GetDivision to return a Division, because vd is dereferenced
			// directly. For example, a division titled "Mobile" and a title "Tab A" give "Mobile -
			// Tab A".
			var vd = GetDivision();
			sb.Append(vd.division_title);
			sb.Append(" - ");
			sb.Append(type_product_title ?? string.Empty);
			return sb.ToString();
		}

		protected override string _getDisplayNameShort()
		{
			return type_product_title ?? string.Empty;
		}
	}
}
