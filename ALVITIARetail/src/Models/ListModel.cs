using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
using ColumnAttribute = ALVITIA.Standard.Attributes.ColumnAttribute;
#pragma warning restore 1591

namespace ALVITIA.Models
{
	/// <summary>
	///     A class to represent data from the "list" table.
	/// </summary>
	[Table("list")]
	public sealed class ListModel : Model<ListTable>
	{
		/// <summary>
		///     The value index for given culture
		/// </summary>
		[JsonIgnore]
		public string list_value
		{
			// Not stored or serialised; it is worked out on each read from the language columns
			// and the current language.
			get
			{
				// Every branch below assigns this, and the last one uses an empty string, so the
				// result is never null.
				string val;
				// German and English are checked first by their typed properties; a language match
				// with an empty value falls through to the general lookup below.
				if (_wrapper.GetLanguage() == "DE" && !string.IsNullOrEmpty(list_value_DE))
				{
					// For example language "DE" with list_value_DE "Ja" returns "Ja" at once.
					val = list_value_DE;
				}
				else if (_wrapper.GetLanguage() == "EN" && !string.IsNullOrEmpty(list_value_EN))
				{
					// For example language "EN" with list_value_EN "Yes" returns "Yes" at once.
					val = list_value_EN;
				}
				else
				{
					// Fallback this way:
					var langValue = GetPropertyValue<string>("list_value_" + _wrapper.GetLanguage());
					// The column is looked up by building its name from the language code, so a
					// code with no matching column gives null here and moves on to the fallbacks.
					if (langValue != null && !string.IsNullOrEmpty(langValue))
					{
						// For example language "FR" with list_value_FR "Oui" returns "Oui".
						val = langValue;
					}
					else if (!string.IsNullOrEmpty(list_value_EN))
					{
						// English is the first fallback whenever the user's language column is
						// empty or missing.
						val = list_value_EN;
					}
					else if (!string.IsNullOrEmpty(list_value_DE))
					{
						// German is tried only after English, so an entry with both filled but no
						// value in the user's language shows English.
						val = list_value_DE;
					}
					else
					{
						// An entry with no text in the user's language, English or German shows as
						// blank, not null.
						val = string.Empty;
					}
				}

				// The language is read on every access, so a language change shows on the next
				// read without reloading the row.
				return val;
			}
		}
		/// <summary>
		///     Creates a new instance from query parameters.
		/// </summary>
		/// <param name="parameters">The creation parameters.</param>
		public ListModel(ModelParameters parameters) : base(parameters)
		{
		}

		/// <summary>
		///     Used by <see cref="RowHelper{TModel}" />
		/// </summary>
		private ListModel() : base(new ModelParameters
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
		private ListModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters
		{
			Mode = ModelCreationMode.Load, server_id = server_id, id = id
		})
		{
		}


		/// <summary>
		///     Key how to identify entry
		/// </summary>
		[Column("list_key")]
		[JsonProperty("list_key")]
		public string list_key
		{
			// Null reads as empty, so an entry without a key matches empty-string comparisons.
			get => GetPropertyValue<string>((PropertyNameHash) 885999890765453495) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 885999890765453495, value);
		}

		/// <summary>
		///     Name of the dropdown list
		/// </summary>
		[Column("list_name")]
		[JsonProperty("list_name")]
		[Indexed]
		public string list_name
		{
			// Entries for one dropdown share this name, and the index serves lookups of a whole
			// list by name.
			get => GetPropertyValue<string>((PropertyNameHash) 1277146315045376196) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 1277146315045376196, value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_BG")]
		[JsonProperty("list_value_BG")]
		public string list_value_BG
		{
			get => GetPropertyValue<string>((PropertyNameHash) 5404224327343498541) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 5404224327343498541, value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_CZ")]
		[JsonProperty("list_value_CZ")]
		public string list_value_CZ
		{
			get => GetPropertyValue<string>((PropertyNameHash) 4837817752176737554) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 4837817752176737554, value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_DE")]
		[JsonProperty("list_value_DE")]
		public string list_value_DE
		{
			// The list_value getter reads this both as the preferred German text and as the last
			// fallback.
			get => GetPropertyValue<string>((PropertyNameHash) 9026289436247668418) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 9026289436247668418, value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_EN")]
		[JsonProperty("list_value_EN")]
		public string list_value_EN
		{
			// The list_value getter reads this both as the preferred English text and as the first
			// fallback for any other language.
			get => GetPropertyValue<string>((PropertyNameHash) 1510386664596718478) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 1510386664596718478, value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_ES")]
		[JsonProperty("list_value_ES")]
		public string list_value_ES
		{
			get => GetPropertyValue<string>((PropertyNameHash) 8013216854001232353) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 8013216854001232353, value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_ET")]
		[JsonProperty("list_value_ET")]
		public string list_value_ET
		{
			get => GetPropertyValue<string>((PropertyNameHash) (-7041643300816030732)) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) (-7041643300816030732), value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_FR")]
		[JsonProperty("list_value_FR")]
		public string list_value_FR
		{
			get => GetPropertyValue<string>((PropertyNameHash) 8789654436187425655) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 8789654436187425655, value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_HR")]
		[JsonProperty("list_value_HR")]
		public string list_value_HR
		{
			get => GetPropertyValue<string>((PropertyNameHash) (-7702439182154396065)) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) (-7702439182154396065), value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_HU")]
		[JsonProperty("list_value_HU")]
		public string list_value_HU
		{
			get => GetPropertyValue<string>((PropertyNameHash) (-2908348708867986745)) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) (-2908348708867986745), value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_IT")]
		[JsonProperty("list_value_IT")]
		public string list_value_IT
		{
			get => GetPropertyValue<string>((PropertyNameHash) (-4945314261521625118)) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) (-4945314261521625118), value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_LT")]
		[JsonProperty("list_value_LT")]
		public string list_value_LT
		{
			get => GetPropertyValue<string>((PropertyNameHash) (-4149594184911883388)) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) (-4149594184911883388), value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_LV")]
		[JsonProperty("list_value_LV")]
		public string list_value_LV
		{
			get => GetPropertyValue<string>((PropertyNameHash) (-5768517073198578705)) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) (-5768517073198578705), value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_NL")]
		[JsonProperty("list_value_NL")]
		public string list_value_NL
		{
			get => GetPropertyValue<string>((PropertyNameHash) (-3921736232027789775)) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) (-3921736232027789775), value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_PL")]
		[JsonProperty("list_value_PL")]
		public string list_value_PL
		{
			get => GetPropertyValue<string>((PropertyNameHash) (-1022793614060272273)) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) (-1022793614060272273), value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_PT")]
		[JsonProperty("list_value_PT")]
		public string list_value_PT
		{
			get => GetPropertyValue<string>((PropertyNameHash) (-9118174623434547950)) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) (-9118174623434547950), value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_RO")]
		[JsonProperty("list_value_RO")]
		public string list_value_RO
		{
			get => GetPropertyValue<string>((PropertyNameHash) 2028731282482474046) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) 2028731282482474046, value);
		}

		/// <summary>
		///     The value in that language
		/// </summary>
		[Column("list_value_SK")]
		[JsonProperty("list_value_SK")]
		public string list_value_SK
		{
			get => GetPropertyValue<string>((PropertyNameHash) (-7360936165022029493)) ?? string.Empty; set => SetPropertyValue((PropertyNameHash) (-7360936165022029493), value);
		}
	}
}
