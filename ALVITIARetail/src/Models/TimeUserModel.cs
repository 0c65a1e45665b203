/*
 * Maps one time_user row to typed properties whose getters and setters go through the base model's
 * property store by column name, and adds derived values on top. Flags are stored as uint and read
 * as bool only when they equal 1. The geotracking text becomes an enum, and the work-time strings
 * are parsed as UTC times of day. Load copies user_guid into guid before the base load runs, so
 * the row is loaded by that value.
 */
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;


namespace ALVITIA.Models {

	[Table("time_user")]
	public sealed class TimeUserModel : Model<TimeUserTable> {

		/// <summary>
		/// There are three ways to build the model: from caller-given parameters, as a new model
		/// with Mode New, or from JSON with server_id and id, which marks it Existing.
		/// </summary>
		public TimeUserModel(ModelParameters parameters) : base(parameters) { }

		private TimeUserModel() : base(new ModelParameters { Mode = ModelCreationMode.New }) { }

		/// <summary>
		/// Newtonsoft.Json calls this constructor during deserialization and takes server_id and id
		/// from the JSON. The remaining properties are then filled through their setters.
		/// </summary>
		[JsonConstructor]
		private TimeUserModel(
			[JsonProperty("server_id")] ServerIdentifier server_id,
			[JsonProperty("id")] RowIdentifier id
		) : base(new ModelParameters {
			id = id,
			Mode = ModelCreationMode.Existing,
			server_id = server_id
		}) { }

		[Column("time_user_break_time_max")]
		[JsonProperty("time_user_break_time_max")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint time_user_break_time_max {
			get { return GetPropertyValue<uint>("time_user_break_time_max"); }
			set { SetPropertyValue<uint>("time_user_break_time_max", value); }
		}

		[Column("time_user_geotracking_mode")]
		[JsonProperty("time_user_geotracking_mode")]
		public string time_user_geotracking_mode {
			// String getters fall back to string.Empty, so callers get an empty string and never
			// null, even when the column is unset.
			get { return GetPropertyValue<string>("time_user_geotracking_mode") ?? string.Empty; }
			set { SetPropertyValue<string>("time_user_geotracking_mode", value); }
		}

		[Column("time_user_is_mileage_required")]
		[JsonProperty("time_user_is_mileage_required")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint time_user_is_mileage_required {
			get { return GetPropertyValue<uint>("time_user_is_mileage_required"); }
			set { SetPropertyValue<uint>("time_user_is_mileage_required", value); }
		}

		[Column("time_user_is_recording_enabled")]
		[JsonProperty("time_user_is_recording_enabled")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint time_user_is_recording_enabled {
			get { return GetPropertyValue<uint>("time_user_is_recording_enabled"); }
			set { SetPropertyValue<uint>("time_user_is_recording_enabled", value); }
		}

		[Column("time_user_is_time_enabled")]
		[JsonProperty("time_user_is_time_enabled")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint time_user_is_time_enabled {
			get { return GetPropertyValue<uint>("time_user_is_time_enabled"); }
			set { SetPropertyValue<uint>("time_user_is_time_enabled", value); }
		}

		[Column("time_user_is_timeicon_visible")]
		[JsonProperty("time_user_is_timeicon_visible")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint time_user_is_timeicon_visible {
			get { return GetPropertyValue<uint>("time_user_is_timeicon_visible"); }
			set { SetPropertyValue<uint>("time_user_is_timeicon_visible", value); }
		}

		[Column("time_user_work_time_start")]
		[JsonProperty("time_user_work_time_start")]
		public string time_user_work_time_start {
			get { return GetPropertyValue<string>("time_user_work_time_start") ?? string.Empty; }
			set { SetPropertyValue<string>("time_user_work_time_start", value); }
		}

		[Column("time_user_work_time_stop")]
		[JsonProperty("time_user_work_time_stop")]
		public string time_user_work_time_stop {
			get { return GetPropertyValue<string>("time_user_work_time_stop") ?? string.Empty; }
			set { SetPropertyValue<string>("time_user_work_time_stop", value); }
		}


		[Column("user_ext_id1")]
		[JsonProperty("user_ext_id1")]
		public string user_ext_id1 {
			get { return GetPropertyValue<string>("user_ext_id1") ?? string.Empty; }
			set { SetPropertyValue<string>("user_ext_id1", value); }
		}

		[Column("user_ext_id2")]
		[JsonProperty("user_ext_id2")]
		public string user_ext_id2 {
			get { return GetPropertyValue<string>("user_ext_id2") ?? string.Empty; }
			set { SetPropertyValue<string>("user_ext_id2", value); }
		}

		[Column("user_ext_id3")]
		[JsonProperty("user_ext_id3")]
		public string user_ext_id3 {
			get { return GetPropertyValue<string>("user_ext_id3") ?? string.Empty; }
			set { SetPropertyValue<string>("user_ext_id3", value); }
		}

		[Column("user_guid")]
		[JsonProperty("user_guid")]
		public string user_guid {
			get { return GetPropertyValue<string>("user_guid") ?? string.Empty; }
			set { SetPropertyValue<string>("user_guid", value); }
		}


		/// <summary>
		/// The assignment has to come before base.Load. If user_guid is unset, guid becomes an
		/// empty string, not null.
		/// </summary>
		public override void Load() {
			// Hacky trick to load user by user_guid
			this.guid = this.user_guid;
			base.Load();
		}

		/// <summary>
		/// Only the exact value 1 counts as enabled; 0, 2 or any other value reads as false.
		/// </summary>
		public bool IsTimeEnabled {
			get { return time_user_is_time_enabled == 1; }
		}

		public bool IsRecordingEnabled {
			get { return time_user_is_recording_enabled == 1; }
		}

		public bool IsTimeIconVisible {
			get { return time_user_is_timeicon_visible == 1; }
		}

		/// <summary>
		/// Matching is exact and case-sensitive. "Always", lowercase "always" or an empty mode all
		/// fall to the default and give Never, just as "NEVER" does.
		/// </summary>
		public TimeUserGeotrackingMode GeotrackingMode {
			get {
				switch (this.time_user_geotracking_mode) {
					case "ALWAYS":
						return TimeUserGeotrackingMode.Always;
					case "WORKING":
						return TimeUserGeotrackingMode.Working;
					case "WORKTIME":
						return TimeUserGeotrackingMode.Worktime;
					case "SINGLE":
						return TimeUserGeotrackingMode.Single;
					case "NEVER":
						return TimeUserGeotrackingMode.Never;
					default:
						return TimeUserGeotrackingMode.Never;
				}
			}
		}

		/// <summary>
		/// When no start time is stored, the getter passes an empty string to TimeOfDay.ParseUtc,
		/// so that method's handling of empty input decides the result.
		/// </summary>
		public TimeOfDay PredefinedWorkTimeStart {
			get {
				return TimeOfDay.ParseUtc(this.time_user_work_time_start);
			}
		}

		public TimeOfDay PredefinedWorkTimeStop {
			get {
				return TimeOfDay.ParseUtc(this.time_user_work_time_stop);
			}
		}

	}

}
