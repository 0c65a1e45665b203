/*
 * Records one user action as a row of the app_user_activity table. Create opens the record and End
 * closes it. When no server is given, Create picks one, then fills the identity, user, machine and
 * app fields and the start time. End stamps the stop time, which IsFinished reads. Free-form data
 * goes in numbered param columns, and param_data_1 holds a JsonShop object written by SetJsonShop
 * and read by GetJsonShop.
 */
using System;
using System.Linq;
using ALVITIA;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
	/// <summary>
	/// Holds information whenever a user does something, like logging in or creating a sales order.
	/// </summary>
	[Table("app_user_activity")]
	public sealed class AppUserActivityModel : Model<AppUserActivityTable>
	{
        /// <summary>
        /// A plain field, not a column: it has no Column attribute and is not backed by the base
        /// model's value store. JsonIgnore keeps it out of serialized JSON, so it does not survive
        /// a JSON round trip.
        /// </summary>
        [JsonIgnore]
        public Action _OnClick;

        public override void OnSaving()
        {
            // Any work added to this hook should keep the base call so the base model's own save
            // steps still run.
            base.OnSaving();
        }

		/// <summary>
		/// Marks the activity as finished by setting the stop time to the current time. A second
		/// call moves the stop time to the later moment.
		/// </summary>
		public void End()
		{
			app_user_activity_time_stop = UnixTimestamp.Now;
		}

		/// <summary>
		/// The new modifier hides a Create inherited from the base model, so calls through this
		/// type reach this version. The wrapper must have a current user, because its user_guid is
		/// read below without a null check.
		/// </summary>
		public static new AppUserActivityModel Create(Wrapper wrapper, string app_user_activity_type, ServerIdentifier server_id = ServerIdentifier.Any)
		{
			// If not set, get identifier from first authenticated server.
			if (server_id == ServerIdentifier.Any)
			{
				// Each step is tried only when the one before yields null. The order is: the first
				// non-Android server that is authenticated, then the first non-Android server at
				// all, then the default ping server, then Di3. For example, with servers Android,
				// A and B where only B is authenticated, B is chosen; if none is authenticated, A
				// is chosen. The server list is fetched again for the second step.
				server_id = wrapper.Get<ServerService>().GetAll().Where(
					s => 
					s.ServerId != ServerIdentifier.Android &&
					s.IsAuthenticated(wrapper)).FirstOrDefault()?.ServerId ??
				wrapper.Get<ServerService>().GetAll().Where(s =>
					s.ServerId != ServerIdentifier.Android).FirstOrDefault()?.ServerId ??
				wrapper.Get<ServerService>().GetDefaultServerForPing()?.ServerId ??
				ServerIdentifier.Di3;
			}

			// The row instance is bound to the chosen server_id, and each call gets its own newly
			// generated GUID in upper case. The build string goes into param_text_5, and time_stop
			// is left unset until End is called.
			return new AppUserActivityModel(TableInstance.Create(wrapper, server_id))
			{
				guid = Guid.NewGuid().ToStringUpper(),
				app_user_activity_source = "APP",
				app_user_activity_user_guid = wrapper.AuthenticationDetails.CurrentUser.user_guid,
				app_user_activity_machine_name = Platform.HardwareDetails.MachineName,
				app_user_activity_param_text_5 = Platform.MSBuild.AppVersionBuild,
				app_user_activity_comment = string.Empty,
				app_user_activity_app_name = Platform.ApplicationDetails.AppNameShort,
				app_user_activity_app_version_name = Platform.MSBuild.AppVersionName,
				app_user_activity_time_start = UnixTimestamp.Now,
				app_user_activity_type = app_user_activity_type
			};
		}

		public static AppUserActivityModel Create(Wrapper wrapper, AppUserActivityType app_user_activity_type, ServerIdentifier server_id = ServerIdentifier.Any)
		{
			// Stores the enum member's name as the type text, so a record made this way matches
			// one made by passing the same name as a string.
			return Create(wrapper, app_user_activity_type.ToString(), server_id);
		}

        /// <summary>
        /// Derived from the stop time rather than stored. JsonIgnore keeps it out of serialized
        /// output, so it is never written as a field.
        /// </summary>
        [JsonIgnore]
        public bool IsFinished => app_user_activity_time_stop.IsNotNull();

        public void SetJsonShop(JsonShop json)
        {
            // Replaces whatever param_data_1 held with the JSON of the given object, so earlier
            // JsonShop content is not merged.
            this.app_user_activity_param_data_1 = json.ToJson();
        }

        public JsonShop GetJsonShop()
        {
            // The column getter already turns null into an empty string, so for a never-set column
            // the result depends on how FromJson treats an empty string. When FromJson yields
            // null, a fresh empty JsonShop is returned. Each call deserializes anew, so edits to
            // the returned object persist only after it is passed back to SetJsonShop.
            return app_user_activity_param_data_1?.FromJson<JsonShop>() ?? new JsonShop();
        }

        /// <summary>
        /// Adds no members to the TimeRecordModel version. Declaring it here gives GetJsonShop and
        /// SetJsonShop a type of their own for this model.
        /// </summary>
        public class JsonShop : TimeRecordModel.JsonShop
        {

        }

		#region Model constructors and table accessor.

/// <summary>
/// Model constructor. This constructor cannot create new instance of Model, but only pull already created model from selected ModelCollection based on selector expression.
/// </summary>
public AppUserActivityModel(ModelParameters parameters) : base(parameters) { }

/// <summary>
/// Model constructor. This constructor cannot create new instance of Model, but only pull already created model from selected ModelCollection based on selector expression.
/// </summary>
AppUserActivityModel() : base(new ModelParameters { Mode = ModelCreationMode.Default }) { }

/// <summary>
/// JSON Deserialization constructor. Use static Create(...) method to create new instance, with appropriate default values.
/// </summary>
[JsonConstructor]
AppUserActivityModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id)
	: base(new ModelParameters { Mode = ModelCreationMode.Generated, server_id = server_id, id = id }) { }

		#endregion

		#region Model properties.

/// <summary>
/// Each property below maps one column through its Column and JsonProperty names and keeps its
/// value in the base model's store under a fixed PropertyNameHash key. The getter and setter of a
/// property must use the same key, or reads and writes would reach different slots. Create leaves
/// this device name unset.
/// </summary>
[Column("app_user_activity_app_device_name")]
[JsonProperty("app_user_activity_app_device_name")]
public string app_user_activity_app_device_name
{
	// A null stored value reads as an empty string, so callers never see null from the string
	// columns. Negative keys are cast inside unchecked so the constant conversion compiles
	// whatever range PropertyNameHash has.
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-5445119619139867548L))) ?? string.Empty; }
	// Stores the value as given, including null; the getter then reports it as an empty string.
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-5445119619139867548L)), value); }
}
		
[Column("app_user_activity_app_name")]
[JsonProperty("app_user_activity_app_name")]
public string app_user_activity_app_name
{
	// Filled by Create from the short application name.
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-751869179854602675L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-751869179854602675L)), value); }
}
		
[Column("app_user_activity_app_version_name")]
[JsonProperty("app_user_activity_app_version_name")]
public string app_user_activity_app_version_name
{
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-9156834164198170607L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-9156834164198170607L)), value); }
}
		
/// <summary>
/// Create sets this to an empty string, so a new activity starts with no comment text.
/// </summary>
[Column("app_user_activity_comment")]
[JsonProperty("app_user_activity_comment")]
public string app_user_activity_comment
{
	get { return GetPropertyValue<string>((PropertyNameHash)1920459148121941183L) ?? string.Empty; }
	set { SetPropertyValue<string>((PropertyNameHash)1920459148121941183L, value); }
}
		
[Column("app_user_activity_machine_name")]
[JsonProperty("app_user_activity_machine_name")]
public string app_user_activity_machine_name
{
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-8406263467846880620L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-8406263467846880620L)), value); }
}
		
/// <summary>
/// Storage for the JsonShop object. Anything written here directly is what GetJsonShop will try to
/// parse.
/// </summary>
[Column("app_user_activity_param_data_1")]
[JsonProperty("app_user_activity_param_data_1")]
public string app_user_activity_param_data_1
{
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-6873182039489085511L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-6873182039489085511L)), value); }
}
		
[Column("app_user_activity_param_data_2")]
[JsonProperty("app_user_activity_param_data_2")]
public string app_user_activity_param_data_2
{
	// None of the param_data_2 to param_data_5, param_guid or param_text_1 to param_text_4 columns
	// is written in this file; callers decide what they hold.
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-7653802985787600561L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-7653802985787600561L)), value); }
}
		
[Column("app_user_activity_param_data_3")]
[JsonProperty("app_user_activity_param_data_3")]
public string app_user_activity_param_data_3
{
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-3922727913230255350L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-3922727913230255350L)), value); }
}
		
[Column("app_user_activity_param_data_4")]
[JsonProperty("app_user_activity_param_data_4")]
public string app_user_activity_param_data_4
{
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-795234366551436998L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-795234366551436998L)), value); }
}
		
[Column("app_user_activity_param_data_5")]
[JsonProperty("app_user_activity_param_data_5")]
public string app_user_activity_param_data_5
{
	get { return GetPropertyValue<string>((PropertyNameHash)6009084562440817200L) ?? string.Empty; }
	set { SetPropertyValue<string>((PropertyNameHash)6009084562440817200L, value); }
}
		
[Column("app_user_activity_param_guid_1")]
[JsonProperty("app_user_activity_param_guid_1")]
public string app_user_activity_param_guid_1
{
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-3502264529051659755L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-3502264529051659755L)), value); }
}
		
[Column("app_user_activity_param_guid_2")]
[JsonProperty("app_user_activity_param_guid_2")]
public string app_user_activity_param_guid_2
{
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-2503588989947110750L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-2503588989947110750L)), value); }
}
		
[Column("app_user_activity_param_guid_3")]
[JsonProperty("app_user_activity_param_guid_3")]
public string app_user_activity_param_guid_3
{
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-7132762709349343662L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-7132762709349343662L)), value); }
}
		
[Column("app_user_activity_param_guid_4")]
[JsonProperty("app_user_activity_param_guid_4")]
public string app_user_activity_param_guid_4
{
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-5112738445774497804L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-5112738445774497804L)), value); }
}
		
[Column("app_user_activity_param_guid_5")]
[JsonProperty("app_user_activity_param_guid_5")]
public string app_user_activity_param_guid_5
{
	get { return GetPropertyValue<string>((PropertyNameHash)3429162458410752311L) ?? string.Empty; }
	set { SetPropertyValue<string>((PropertyNameHash)3429162458410752311L, value); }
}
		
[Column("app_user_activity_param_id_1")]
[JsonProperty("app_user_activity_param_id_1")]
[JsonConverter(typeof(NullableLongConverter))]
public long? app_user_activity_param_id_1
{
	// Unlike the string columns, the nullable id columns have no empty default, so an unset id
	// reads as null.
	get { return GetPropertyValue<long?>((PropertyNameHash)2968620652496441121L); }
	set { SetPropertyValue<long?>((PropertyNameHash)2968620652496441121L, value); }
}
		
[Column("app_user_activity_param_id_2")]
[JsonProperty("app_user_activity_param_id_2")]
[JsonConverter(typeof(NullableLongConverter))]
public long? app_user_activity_param_id_2
{
	get { return GetPropertyValue<long?>(unchecked((PropertyNameHash)(-5447093850473921696L))); }
	set { SetPropertyValue<long?>(unchecked((PropertyNameHash)(-5447093850473921696L)), value); }
}
		
[Column("app_user_activity_param_id_3")]
[JsonProperty("app_user_activity_param_id_3")]
[JsonConverter(typeof(NullableLongConverter))]
public long? app_user_activity_param_id_3
{
	get { return GetPropertyValue<long?>(unchecked((PropertyNameHash)(-775512387257418196L))); }
	set { SetPropertyValue<long?>(unchecked((PropertyNameHash)(-775512387257418196L)), value); }
}
		
[Column("app_user_activity_param_id_4")]
[JsonProperty("app_user_activity_param_id_4")]
[JsonConverter(typeof(NullableLongConverter))]
public long? app_user_activity_param_id_4
{
	get { return GetPropertyValue<long?>(unchecked((PropertyNameHash)(-4781141503849717504L))); }
	set { SetPropertyValue<long?>(unchecked((PropertyNameHash)(-4781141503849717504L)), value); }
}
		
[Column("app_user_activity_param_id_5")]
[JsonProperty("app_user_activity_param_id_5")]
[JsonConverter(typeof(NullableLongConverter))]
public long? app_user_activity_param_id_5
{
	get { return GetPropertyValue<long?>((PropertyNameHash)5099750492196487621L); }
	set { SetPropertyValue<long?>((PropertyNameHash)5099750492196487621L, value); }
}
		
[Column("app_user_activity_param_text_1")]
[JsonProperty("app_user_activity_param_text_1")]
public string app_user_activity_param_text_1
{
	get { return GetPropertyValue<string>((PropertyNameHash)8029014544722016490L) ?? string.Empty; }
	set { SetPropertyValue<string>((PropertyNameHash)8029014544722016490L, value); }
}
		
[Column("app_user_activity_param_text_2")]
[JsonProperty("app_user_activity_param_text_2")]
public string app_user_activity_param_text_2
{
	get { return GetPropertyValue<string>((PropertyNameHash)6632996205433798904L) ?? string.Empty; }
	set { SetPropertyValue<string>((PropertyNameHash)6632996205433798904L, value); }
}
		
[Column("app_user_activity_param_text_3")]
[JsonProperty("app_user_activity_param_text_3")]
public string app_user_activity_param_text_3
{
	get { return GetPropertyValue<string>((PropertyNameHash)3452034331655794593L) ?? string.Empty; }
	set { SetPropertyValue<string>((PropertyNameHash)3452034331655794593L, value); }
}
		
[Column("app_user_activity_param_text_4")]
[JsonProperty("app_user_activity_param_text_4")]
public string app_user_activity_param_text_4
{
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-5533257024701225379L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-5533257024701225379L)), value); }
}
		
/// <summary>
/// Create writes the build string here. A caller that uses this column for other data overwrites
/// that build string.
/// </summary>
[Column("app_user_activity_param_text_5")]
[JsonProperty("app_user_activity_param_text_5")]
public string app_user_activity_param_text_5
{
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-4708996060112122660L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-4708996060112122660L)), value); }
}
		
[Column("app_user_activity_source")]
[JsonProperty("app_user_activity_source")]
public string app_user_activity_source
{
	// Create sets this to "APP" for every activity it makes.
	get { return GetPropertyValue<string>((PropertyNameHash)1763431829259576966L) ?? string.Empty; }
	set { SetPropertyValue<string>((PropertyNameHash)1763431829259576966L, value); }
}
		
[Column("app_user_activity_time_start")]
[JsonProperty("app_user_activity_time_start")]
[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
public UnixTimestamp app_user_activity_time_start
{
	// Set once by Create to the moment the activity was opened.
	get { return GetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-8401033522171273127L))); }
	set { SetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-8401033522171273127L)), value); }
}
		
[Column("app_user_activity_time_stop")]
[JsonProperty("app_user_activity_time_stop")]
[JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
public UnixTimestamp app_user_activity_time_stop
{
	// Unset until End runs. IsFinished tests this value with IsNotNull.
	get { return GetPropertyValue<UnixTimestamp>((PropertyNameHash)892036304600925695L); }
	set { SetPropertyValue<UnixTimestamp>((PropertyNameHash)892036304600925695L, value); }
}
		
[Column("app_user_activity_type")]
[JsonProperty("app_user_activity_type")]
public string app_user_activity_type
{
	// Holds the text passed to Create, or the enum member name from the typed overload.
	get { return GetPropertyValue<string>((PropertyNameHash)268811436947244448L) ?? string.Empty; }
	set { SetPropertyValue<string>((PropertyNameHash)268811436947244448L, value); }
}
		
[Column("app_user_activity_user_guid")]
[JsonProperty("app_user_activity_user_guid")]
[Indexed]
public string app_user_activity_user_guid
{
	// Indexed column, filled by Create from the current user's user_guid.
	get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-759134930115381301L))) ?? string.Empty; }
	set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-759134930115381301L)), value); }
}


		#endregion
	}
}
