/*
 * Maps a time_list_type_vehicle row whose single name column is stored in a base-class slot keyed
 * by a fixed hash. That name serves as both the long and short display name.
 */
using Newtonsoft.Json;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models {
	[Table("time_list_type_vehicle")]
	public sealed class TimeListTypeVehicleModel : Model<TimeListTypeVehicleTable> {
		public TimeListTypeVehicleModel(ModelParameters parameters) : base(parameters) {}

		private TimeListTypeVehicleModel() : base(new ModelParameters { Mode = ModelCreationMode.LoadEmpty }) {}

		[JsonConstructor]
		private TimeListTypeVehicleModel(
			[JsonProperty] ServerIdentifier server_id,
			[JsonProperty] RowIdentifier id
		) : base(new ModelParameters { Mode = ModelCreationMode.LoadWithKnownValues, server_id = server_id, id = id }) { }//constructor with json and id - NEEDED TO CREATE MODELS FROM JSON

		[Column("time_type_vehicle_name")]
		[JsonProperty("time_type_vehicle_name")]
		public string time_type_vehicle_name {
			get {
				// Null-coalescing gives callers, including both display-name overrides, an empty
				// string instead of null when no name is stored.
				return GetPropertyValue<string>((PropertyNameHash)458568985951755000) ?? string.Empty;
			}
			set {
				SetPropertyValue<string>((PropertyNameHash)458568985951755000, value);
			}
		}

		protected override string _getDisplayNameLong() {
			return time_type_vehicle_name;
		}
		protected override string _getDisplayNameShort() {
			return time_type_vehicle_name;
		}
	}
}
