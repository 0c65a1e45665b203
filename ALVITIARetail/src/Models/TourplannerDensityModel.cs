/*
 * Maps a tourplanner_density row to typed properties: an address, a coordinate pair, a radius in
 * meters, a title, an integer value, and a row id that points at an operation group.
 * GetOperationGroup follows that id through the base model's related lookup and returns the first
 * match. In JSON, the numeric columns go through DoubleConverter and IntConverter.
 */
using System.Collections.Generic;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;

namespace ALVITIA.Models {

	[Table("tourplanner_density")]
	public class TourplannerDensityModel : ALVITIA.DatabaseSchema.Model<TourplannerDensityTable> {

		public TourplannerDensityModel(DatabaseSchema.ModelParameters parameters) : base(parameters) { }

		private TourplannerDensityModel() : base(new DatabaseSchema.ModelParameters { Mode = DatabaseSchema.ModelCreationMode.New }) { }


		/// <summary>
		/// Newtonsoft.Json uses this constructor, so a deserialized density starts in Existing mode
		/// with its server_id and id already set.
		/// </summary>
		[JsonConstructor]
		private TourplannerDensityModel(
			[JsonProperty("server_id")] ServerIdentifier server_id,
			[JsonProperty("id")] RowIdentifier id
		) : base(new DatabaseSchema.ModelParameters {
			id = id,
			Mode = DatabaseSchema.ModelCreationMode.Existing,
			server_id = server_id
		}) { }

		/// <summary>
		/// Returns null when the lookup gives null or an empty list, and the first entry when it
		/// gives several. Callers must therefore check for null.
		/// </summary>
		public OperationGroupModel GetOperationGroup() {
			IReadOnlyList<OperationGroupModel> related = GetRelated<OperationGroupModel>(tourplanner_density_operation_group_id);
			return related?.FirstOrDefault();
		}

		[Column("tourplanner_density_addr_city")]
		[JsonProperty("tourplanner_density_addr_city")]
		public string tourplanner_density_addr_city {
			get { return GetPropertyValue<string>("tourplanner_density_addr_city") ?? string.Empty; }
			set { SetPropertyValue<string>("tourplanner_density_addr_city", value); }
		}

		[Column("tourplanner_density_addr_zip")]
		[JsonProperty("tourplanner_density_addr_zip")]
		public string tourplanner_density_addr_zip {
			get { return GetPropertyValue<string>("tourplanner_density_addr_zip") ?? string.Empty; }
			set { SetPropertyValue<string>("tourplanner_density_addr_zip", value); }
		}

		[Column("tourplanner_density_geo_lat")]
		[JsonProperty("tourplanner_density_geo_lat")]
		[JsonConverter(typeof(DoubleConverter))]
		public double tourplanner_density_geo_lat {
			get { return GetPropertyValue<double>("tourplanner_density_geo_lat"); }
			set { SetPropertyValue<double>("tourplanner_density_geo_lat", value); }
		}

		[Column("tourplanner_density_geo_lng")]
		[JsonProperty("tourplanner_density_geo_lng")]
		[JsonConverter(typeof(DoubleConverter))]
		public double tourplanner_density_geo_lng {
			get { return GetPropertyValue<double>("tourplanner_density_geo_lng"); }
			set { SetPropertyValue<double>("tourplanner_density_geo_lng", value); }
		}

		/// <summary>
		/// This id is the key GetOperationGroup passes to GetRelated. Changing it changes which
		/// operation group that method returns.
		/// </summary>
		[Column("tourplanner_density_operation_group_id")]
		[JsonProperty("tourplanner_density_operation_group_id")]
		public RowIdentifier tourplanner_density_operation_group_id {
			get { return GetPropertyValue<RowIdentifier>("tourplanner_density_operation_group_id"); }
			set { SetPropertyValue<RowIdentifier>("tourplanner_density_operation_group_id", value); }
		}

		/// <summary>
		/// The radius is a whole number of meters held in an int, so fractions of a meter are not
		/// kept. JSON values go through IntConverter.
		/// </summary>
		[Column("tourplanner_density_radius_meters")]
		[JsonProperty("tourplanner_density_radius_meters")]
		[JsonConverter(typeof(IntConverter))]
		public int tourplanner_density_radius_meters {
			get { return GetPropertyValue<int>("tourplanner_density_radius_meters"); }
			set { SetPropertyValue<int>("tourplanner_density_radius_meters", value); }
		}

		[Column("tourplanner_density_title")]
		[JsonProperty("tourplanner_density_title")]
		public string tourplanner_density_title {
			get { return GetPropertyValue<string>("tourplanner_density_title") ?? string.Empty; }
			set { SetPropertyValue<string>("tourplanner_density_title", value); }
		}

		/// <summary>
		/// The density value is an int read through IntConverter in JSON. Keep it an int to match
		/// TourplannerDensityTable.
		/// </summary>
		[Column("tourplanner_density_value")]
		[JsonProperty("tourplanner_density_value")]
		[JsonConverter(typeof(IntConverter))]
		public int tourplanner_density_value {
			get { return GetPropertyValue<int>("tourplanner_density_value"); }
			set { SetPropertyValue<int>("tourplanner_density_value", value); }
		}

	}

}
