/*
 * Defines one stored record, the result of an app test, kept in the app_test_result table and
 * exchanged as JSON. Every property reads and writes through the base class's GetPropertyValue and
 * SetPropertyValue, keyed by a fixed 64-bit PropertyNameHash constant. The three constructors
 * differ only in the ModelParameters they hand to the base class: caller-supplied, New mode, or
 * Server mode carrying identifiers during deserialisation. String fields fall back to empty on
 * read. The UInt32 and UnixTimestamp fields carry their own JSON converters and have no fallback.
 */
using System;
using ALVITIA.Enums;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	/// <summary>
	/// Each property has both a [Column] and a [JsonProperty] with the same name. The column name
	/// binds it to the local table and the JSON name binds it to the server payload, so renaming
	/// either one breaks storage or sync for that field.
	/// </summary>
	[Table("app_test_result")]
	public sealed class AppTestResultModel : Model<AppTestResultTable>
	{
		/// <summary>
		/// Passes the caller's parameters to the base class unchanged. Mode and identifiers
		/// therefore come wholly from the caller, unlike the two private constructors, which fix
		/// the mode themselves.
		/// </summary>
		public AppTestResultModel(ModelParameters parameters) : base(parameters)
		{
		}

		/// <summary>
		/// Creates an empty record in New mode. This is the only constructor here that takes no
		/// arguments.
		/// </summary>
		private AppTestResultModel() : base(new ModelParameters
		{
			Mode = ModelCreationMode.New
		})
		{
		}

		/// <summary>
		/// Newtonsoft.Json calls this constructor when deserialising. It binds the "server_id" and
		/// "id" keys through the parameter names. Records built this way start in Server mode and
		/// carry both identifiers into the base class before any property is set.
		/// </summary>
		[JsonConstructor]
		private AppTestResultModel(
			[JsonProperty] ServerIdentifier server_id,
			[JsonProperty] RowIdentifier id) : base(new ModelParameters
		{
			Mode = ModelCreationMode.Server,
			server_id = server_id,
			id = id
		})
		{
		}

		/// <summary>
		/// No two properties in this class share a hash key. If a key were copied into another
		/// property, both would read and write the same slot and overwrite each other silently,
		/// even though their column and JSON names differ.
		/// </summary>
		[Column("app_test_result_abi_full")]
		[JsonProperty("app_test_result_abi_full")]
		public string app_test_result_abi_full
		{
			get
			{
				// Every string getter falls back to string.Empty, so callers never see null on
				// read, even if null was stored. The setter still stores null as given, so a
				// stored null and an empty string read back the same.
				return GetPropertyValue<string>((PropertyNameHash)259287161883320331L) ?? string.Empty;
			}
			set
			{
				// The getter and the setter must use the same hash key. If one of them changes
				// alone, writes go to one slot and reads come from another.
				SetPropertyValue<string>((PropertyNameHash)259287161883320331L, value);
			}
		}
		
		/// <summary>
		/// The property name, the column name and the JSON name are the same string. A new field
		/// should follow the same pattern so that table rows, payload keys and code names stay
		/// matched.
		/// </summary>
		[Column("app_test_result_abi_short")]
		[JsonProperty("app_test_result_abi_short")]
		public string app_test_result_abi_short
		{
			get
			{
				// The cast is unchecked because the key is a negative constant. This lets it
				// convert to PropertyNameHash without a compile-time overflow error. The bit
				// pattern is kept as it is, so the key stays stable.
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-527843690354209743L))) ?? string.Empty;
			}
			set
			{
				// The setter repeats the getter's unchecked cast of the same negative constant.
				// Without unchecked the line would fail to compile, and with a different constant
				// writes would land in a slot that the getter never reads.
				SetPropertyValue<string>(unchecked((PropertyNameHash)(-527843690354209743L)), value);
			}
		}
		
		[Column("app_test_result_android_ndk_version")]
		[JsonProperty("app_test_result_android_ndk_version")]
		public string app_test_result_android_ndk_version
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-761991833717985084L))) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>(unchecked((PropertyNameHash)(-761991833717985084L)), value);
			}
		}
		
		/// <summary>
		/// A positive key converts to PropertyNameHash without unchecked. Whether a property needs
		/// the unchecked form depends only on the sign of its constant, not on its type or name.
		/// </summary>
		[Column("app_test_result_android_sdk_build_tools_version")]
		[JsonProperty("app_test_result_android_sdk_build_tools_version")]
		public string app_test_result_android_sdk_build_tools_version
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)1296619797002526779L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)1296619797002526779L, value);
			}
		}
		
		[Column("app_test_result_android_sdk_platform_tools_version")]
		[JsonProperty("app_test_result_android_sdk_platform_tools_version")]
		public string app_test_result_android_sdk_platform_tools_version
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-1957943172114753679L))) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>(unchecked((PropertyNameHash)(-1957943172114753679L)), value);
			}
		}
		
		[Column("app_test_result_android_sdk_tools_version")]
		[JsonProperty("app_test_result_android_sdk_tools_version")]
		public string app_test_result_android_sdk_tools_version
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)5795166076142858006L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)5795166076142858006L, value);
			}
		}
		
		/// <summary>
		/// Holds the whole value as a single string. The model does not split or check any list
		/// structure inside it, so callers format and parse it themselves.
		/// </summary>
		[Column("app_test_result_android_supported_abis")]
		[JsonProperty("app_test_result_android_supported_abis")]
		public string app_test_result_android_supported_abis
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-2362868736671531942L))) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>(unchecked((PropertyNameHash)(-2362868736671531942L)), value);
			}
		}
		
		[Column("app_test_result_aot_assemblies")]
		[JsonProperty("app_test_result_aot_assemblies")]
		public string app_test_result_aot_assemblies
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-3799348803787955138L))) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>(unchecked((PropertyNameHash)(-3799348803787955138L)), value);
			}
		}
		
		[Column("app_test_result_app_name")]
		[JsonProperty("app_test_result_app_name")]
		public string app_test_result_app_name
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)8763285039345413336L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)8763285039345413336L, value);
			}
		}
		
		/// <summary>
		/// The converter attribute changes only how this field is read from and written to JSON.
		/// The column binding and the hash-keyed storage are the same as for every other property.
		/// </summary>
		[Column("app_test_result_app_version_build")]
		[JsonProperty("app_test_result_app_version_build")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public UInt32 app_test_result_app_version_build
		{
			get
			{
				// Numeric getters have no fallback. An unset value reads as the default of zero.
				return GetPropertyValue<UInt32>(unchecked((PropertyNameHash)(-5180692093466603044L)));
			}
			set
			{
				// The type argument is left out here because the compiler infers it from the
				// UInt32 value.
				SetPropertyValue(unchecked((PropertyNameHash)(-5180692093466603044L)), value);
			}
		}
		
		[Column("app_test_result_build_timestamp")]
		[JsonProperty("app_test_result_build_timestamp")]
		public string app_test_result_build_timestamp
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)6347858903817386033L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)6347858903817386033L, value);
			}
		}
		
		[Column("app_test_result_compiler_host_name")]
		[JsonProperty("app_test_result_compiler_host_name")]
		public string app_test_result_compiler_host_name
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)2001516947006179865L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)2001516947006179865L, value);
			}
		}
		
		[Column("app_test_result_compiler_operating_system")]
		[JsonProperty("app_test_result_compiler_operating_system")]
		public string app_test_result_compiler_operating_system
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-8706055734371953392L))) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>(unchecked((PropertyNameHash)(-8706055734371953392L)), value);
			}
		}
		
		/// <summary>
		/// Stored as a string, not a number or a bool. An unset value therefore reads back as an
		/// empty string, whereas the UInt32 fields below read back as zero.
		/// </summary>
		[Column("app_test_result_enable_llvm")]
		[JsonProperty("app_test_result_enable_llvm")]
		public string app_test_result_enable_llvm
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)8473421403142439813L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)8473421403142439813L, value);
			}
		}
		
		[Column("app_test_result_executable_name")]
		[JsonProperty("app_test_result_executable_name")]
		public string app_test_result_executable_name
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)4031060515107700299L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)4031060515107700299L, value);
			}
		}
		
		[Column("app_test_result_git_branch")]
		[JsonProperty("app_test_result_git_branch")]
		public string app_test_result_git_branch
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-8227175494143138488L))) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>(unchecked((PropertyNameHash)(-8227175494143138488L)), value);
			}
		}
		
		/// <summary>
		/// Stored as UInt32 with the unsigned converter, not as a bool. The setter accepts any
		/// UInt32 value, so nothing here limits it to two states, and an unset record reads 0.
		/// </summary>
		[Column("app_test_result_is_done")]
		[JsonProperty("app_test_result_is_done")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public UInt32 app_test_result_is_done
		{
			get
			{
				return GetPropertyValue<UInt32>((PropertyNameHash)7766785350283896878L);
			}
			set
			{
				SetPropertyValue((PropertyNameHash)7766785350283896878L, value);
			}
		}
		
		/// <summary>
		/// Has its own key and setter, separate from app_test_result_is_done. Nothing in this class
		/// ties the two together, so either can be set without the other.
		/// </summary>
		[Column("app_test_result_is_success")]
		[JsonProperty("app_test_result_is_success")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
		public UInt32 app_test_result_is_success
		{
			get
			{
				return GetPropertyValue<UInt32>(unchecked((PropertyNameHash)(-1998939290721906377L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-1998939290721906377L)), value);
			}
		}
		
		[Column("app_test_result_language")]
		[JsonProperty("app_test_result_language")]
		public string app_test_result_language
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)6914338567204612537L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)6914338567204612537L, value);
			}
		}
		
		[Column("app_test_result_machine_name")]
		[JsonProperty("app_test_result_machine_name")]
		public string app_test_result_machine_name
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)7285041737373883810L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)7285041737373883810L, value);
			}
		}
		
		[Column("app_test_result_manufacturer")]
		[JsonProperty("app_test_result_manufacturer")]
		public string app_test_result_manufacturer
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)18823361739342759L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)18823361739342759L, value);
			}
		}
		
		[Column("app_test_result_model_code")]
		[JsonProperty("app_test_result_model_code")]
		public string app_test_result_model_code
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-5303528299423592690L))) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>(unchecked((PropertyNameHash)(-5303528299423592690L)), value);
			}
		}
		
		[Column("app_test_result_project_name")]
		[JsonProperty("app_test_result_project_name")]
		public string app_test_result_project_name
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)8397111464850716883L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)8397111464850716883L, value);
			}
		}
		
		/// <summary>
		/// Like app_test_result_enable_llvm, this is a string even though the name reads like a
		/// flag. It gets the empty-string fallback rather than the numeric default of the UInt32
		/// fields.
		/// </summary>
		[Column("app_test_result_runtimeframework_is_aot")]
		[JsonProperty("app_test_result_runtimeframework_is_aot")]
		public string app_test_result_runtimeframework_is_aot
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)4915179998682387701L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)4915179998682387701L, value);
			}
		}
		
		[Column("app_test_result_runtimeframework_name")]
		[JsonProperty("app_test_result_runtimeframework_name")]
		public string app_test_result_runtimeframework_name
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)3254253522016446942L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)3254253522016446942L, value);
			}
		}
		
		[Column("app_test_result_runtimeframework_type")]
		[JsonProperty("app_test_result_runtimeframework_type")]
		public string app_test_result_runtimeframework_type
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-2125963177130051860L))) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>(unchecked((PropertyNameHash)(-2125963177130051860L)), value);
			}
		}
		
		[Column("app_test_result_runtimeframework_version")]
		[JsonProperty("app_test_result_runtimeframework_version")]
		public string app_test_result_runtimeframework_version
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-461470993157057226L))) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>(unchecked((PropertyNameHash)(-461470993157057226L)), value);
			}
		}
		
		/// <summary>
		/// Any string is accepted, because the setter does no validation. A status read from an
		/// unset record comes back as an empty string, not null.
		/// </summary>
		[Column("app_test_result_status")]
		[JsonProperty("app_test_result_status")]
		public string app_test_result_status
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)1820398208904374638L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)1820398208904374638L, value);
			}
		}
		
		[Column("app_test_result_target_framework_version")]
		[JsonProperty("app_test_result_target_framework_version")]
		public string app_test_result_target_framework_version
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-1653637846496822785L))) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>(unchecked((PropertyNameHash)(-1653637846496822785L)), value);
			}
		}
		
		[Column("app_test_result_test_description")]
		[JsonProperty("app_test_result_test_description")]
		public string app_test_result_test_description
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)5248683953897988128L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)5248683953897988128L, value);
			}
		}
		
		/// <summary>
		/// The setter stores the value as given, with no length limit or trimming. A long log goes
		/// to the base storage in full.
		/// </summary>
		[Column("app_test_result_test_log")]
		[JsonProperty("app_test_result_test_log")]
		public string app_test_result_test_log
		{
			get
			{
				return GetPropertyValue<string>(unchecked((PropertyNameHash)(-2085939753276341363L))) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>(unchecked((PropertyNameHash)(-2085939753276341363L)), value);
			}
		}
		
		[Column("app_test_result_test_name")]
		[JsonProperty("app_test_result_test_name")]
		public string app_test_result_test_name
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)5527257405291873188L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)5527257405291873188L, value);
			}
		}
		
		/// <summary>
		/// Uses UnixTimestampWrittenOutConverter, not the unsigned converter, so the JSON form of
		/// this field is set by that converter while storage still goes through the same hash-keyed
		/// slot.
		/// </summary>
		[Column("app_test_result_time_start")]
		[JsonProperty("app_test_result_time_start")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp app_test_result_time_start
		{
			get
			{
				// An unset timestamp returns the default for UnixTimestamp, because this getter
				// has no empty-value fallback.
				return GetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-8566987950076362651L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-8566987950076362651L)), value);
			}
		}
		
		/// <summary>
		/// Nothing here enforces an order between start and stop. A stop earlier than start, or a
		/// stop set without a start, is stored as given, and an unset stop reads as the
		/// UnixTimestamp default.
		/// </summary>
		[Column("app_test_result_time_stop")]
		[JsonProperty("app_test_result_time_stop")]
		[JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnixTimestampWrittenOutConverter))]
		public UnixTimestamp app_test_result_time_stop
		{
			get
			{
				return GetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-666940974433929319L)));
			}
			set
			{
				SetPropertyValue(unchecked((PropertyNameHash)(-666940974433929319L)), value);
			}
		}
		
		[Column("app_test_result_user_company")]
		[JsonProperty("app_test_result_user_company")]
		public string app_test_result_user_company
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)5809671676765814680L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)5809671676765814680L, value);
			}
		}
		
		/// <summary>
		/// Typed as a plain string, not as Guid, so no format is checked on set. An unset value
		/// reads as an empty string.
		/// </summary>
		[Column("app_test_result_user_guid")]
		[JsonProperty("app_test_result_user_guid")]
		public string app_test_result_user_guid
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)7018102135212207070L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)7018102135212207070L, value);
			}
		}
		
		[Column("app_test_result_user_role")]
		[JsonProperty("app_test_result_user_role")]
		public string app_test_result_user_role
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)2174764426099724049L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)2174764426099724049L, value);
			}
		}
		
		[Column("app_test_result_userinterface_type")]
		[JsonProperty("app_test_result_userinterface_type")]
		public string app_test_result_userinterface_type
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)7218500184689309098L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)7218500184689309098L, value);
			}
		}
		
		/// <summary>
		/// Any new field added after this one needs four matching parts: a column name, a JSON
		/// name, a hash key no other property uses, and the same key in both its getter and its
		/// setter.
		/// </summary>
		[Column("app_test_result_xamarin_android_version")]
		[JsonProperty("app_test_result_xamarin_android_version")]
		public string app_test_result_xamarin_android_version
		{
			get
			{
				return GetPropertyValue<string>((PropertyNameHash)3888025565533617349L) ?? string.Empty;
			}
			set
			{
				SetPropertyValue<string>((PropertyNameHash)3888025565533617349L, value);
			}
		}
	}
}
