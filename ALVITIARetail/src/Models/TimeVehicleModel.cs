/*
 * Maps a time_vehicle row to typed properties backed by the base model's store. String columns
 * read as empty rather than null, and the is_current flag is stored as uint. Both display names
 * are the license plate, so anywhere a vehicle is shown by display name it is identified by its
 * plate.
 */
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;

namespace ALVITIA.Models {

	[Table("time_vehicle")]
	public sealed class TimeVehicleModel : Model<TimeVehicleTable> {

		public TimeVehicleModel(ModelParameters parameters) : base(parameters) { }

		private TimeVehicleModel() : base(new ModelParameters { Mode = ModelCreationMode.New }) { }

		/// <summary>
		/// Newtonsoft.Json uses this constructor, so a model built from JSON carries its server_id
		/// and id and is marked Existing. The private parameterless constructor marks its model New
		/// instead.
		/// </summary>
		[JsonConstructor]
		private TimeVehicleModel(
			[JsonProperty("server_id")] ServerIdentifier server_id,
			[JsonProperty("id")] RowIdentifier id
		) : base(new ModelParameters {
			id = id,
			Mode = ModelCreationMode.Existing,
			server_id = server_id
		}) { }

		[Column("time_type_vehicle_guid")]
		[JsonProperty("time_type_vehicle_guid")]
		public string time_type_vehicle_guid {
			get { return GetPropertyValue<string>("time_type_vehicle_guid") ?? string.Empty; }
			set { SetPropertyValue<string>("time_type_vehicle_guid", value); }
		}

		/// <summary>
		/// JSON values pass through UnsignedIntConverter. The type here must stay uint to match the
		/// mapping in TimeVehicleTable.
		/// </summary>
		[Column("time_vehicle_is_current")]
		[JsonProperty("time_vehicle_is_current")]
		[JsonConverter(typeof(UnsignedIntConverter))]
		public uint time_vehicle_is_current {
			get { return GetPropertyValue<uint>("time_vehicle_is_current"); }
			set { SetPropertyValue<uint>("time_vehicle_is_current", value); }
		}

		[Column("time_vehicle_license_plate")]
		[JsonProperty("time_vehicle_license_plate")]
		public string time_vehicle_license_plate {
			get { return GetPropertyValue<string>("time_vehicle_license_plate") ?? string.Empty; }
			set { SetPropertyValue<string>("time_vehicle_license_plate", value); }
		}

		[Column("time_vehicle_license_plate_aliases")]
		[JsonProperty("time_vehicle_license_plate_aliases")]
		public string time_vehicle_license_plate_aliases {
			get { return GetPropertyValue<string>("time_vehicle_license_plate_aliases") ?? string.Empty; }
			set { SetPropertyValue<string>("time_vehicle_license_plate_aliases", value); }
		}

		[Column("time_vehicle_owner")]
		[JsonProperty("time_vehicle_owner")]
		public string time_vehicle_owner {
			get { return GetPropertyValue<string>("time_vehicle_owner") ?? string.Empty; }
			set { SetPropertyValue<string>("time_vehicle_owner", value); }
		}

		#region DisplayName

		/// <summary>
		/// An empty plate yields an empty display name, since the plate getter returns string.Empty
		/// when the column is unset.
		/// </summary>
		protected override string _getDisplayNameLong() {
			return this.time_vehicle_license_plate;
		}

		protected override string _getDisplayNameShort() {
			return this.time_vehicle_license_plate;
		}

		#endregion

	}

}
