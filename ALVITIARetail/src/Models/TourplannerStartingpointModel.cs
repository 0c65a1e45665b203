/*
 * Maps one row of the tourplanner_startingpoint table: address text, a latitude and longitude
 * pair, day and radius integers, two unsigned integer columns, and the ids of an operation group,
 * a plan and a tour. Each column property reads and writes the inherited property store with its
 * own fixed key. String columns read null as string.Empty, and the three GetRelated accessors
 * resolve the id columns to one model or null. The home location property combines the latitude
 * and longitude columns into one GeographicCoordinates value and splits it back on write, so it
 * holds no state of its own.
 */
using Newtonsoft.Json;
using ALVITIA.Retail.Tourplanner.Models;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using System.Linq;
using ALVITIA.Standard.Attributes;
using ALVITIA.Models;

namespace ALVITIA.Models
{
    /// <summary>
    /// Bound to TourplannerStartingpointTable through the generic base, with the same three
    /// construction paths as the other tourplanner models: caller parameters, CREATION, and
    /// JSON_LOADING.
    /// </summary>
    [Table("tourplanner_startingpoint")]
    public class TourplannerStartingpointModel : Model<TourplannerStartingpointTable>
    {
        public TourplannerStartingpointModel(ModelParameters parameters) : base(parameters)
        {
        }

        private TourplannerStartingpointModel() : base(new ModelParameters { Mode = ModelCreationMode.CREATION })
        {
        }
        
        /// <summary>
        /// Newtonsoft.Json deserialization entry; only server_id and id reach the base here, and
        /// other values come in through the property setters.
        /// </summary>
        [JsonConstructor]
        private TourplannerStartingpointModel(
           [JsonProperty] ServerIdentifier server_id,
           [JsonProperty] RowIdentifier id
        ) : base(new ModelParameters { Mode = ModelCreationMode.JSON_LOADING, server_id = server_id, id = id })
        {
        }
        
        public OperationGroupModel GetOperationGroup()
        {
            // All three relation accessors return null when GetRelated does, otherwise the first
            // element or the default.
            var op_groups = GetRelated<OperationGroupModel>(tourplanner_startingpoint_operation_group_id);
            if (op_groups == null) return null;
            return op_groups.FirstOrDefault();
        }
        public TourplannerTourModel GetTourplannerTour()
        {
            var tourplanner_tours = GetRelated<TourplannerTourModel>(tourplanner_startingpoint_tourplanner_tour_id);
            if (tourplanner_tours == null) return null;
            return tourplanner_tours.FirstOrDefault();
        }
        public TourplannerPlanModel GetTourplannerPlan()
        {
            var tourplanner_plans = GetRelated<TourplannerPlanModel>(tourplanner_startingpoint_tourplanner_plan_id);
            if (tourplanner_plans == null) return null;
            return tourplanner_plans.FirstOrDefault();
        }        

        /* ----- Table Columns ----- */

        [Column("tourplanner_startingpoint_city")]
        [JsonProperty("tourplanner_startingpoint_city")]
        public string tourplanner_startingpoint_city
        {
            // As with every string column in this class, a null stored value reads as
            // string.Empty.
            get { return this.GetPropertyValue<string>(-117350745988991013) ?? string.Empty; }
            set { this.SetPropertyValue<string>(-117350745988991013, value); }
        }

        [Column("tourplanner_startingpoint_comment")]
        [JsonProperty("tourplanner_startingpoint_comment")]
        public string tourplanner_startingpoint_comment
        {
            get { return this.GetPropertyValue<string>(-189166523122802380) ?? string.Empty; }
            set { this.SetPropertyValue<string>(-189166523122802380, value); }
        }

        [Column("tourplanner_startingpoint_day_count")]
        [JsonProperty("tourplanner_startingpoint_day_count")]
        [JsonConverter(typeof(Standard.JsonConverters.IntConverter))]
        public int tourplanner_startingpoint_day_count
        {
            // day_count and day_start are plain ints; the getters and setters check no range, so
            // zero or negative values pass through unchanged.
            get { return this.GetPropertyValue<int>(7650697464892476528); }
            set { this.SetPropertyValue<int>(7650697464892476528, value); }
        }

        [Column("tourplanner_startingpoint_day_start")]
        [JsonProperty("tourplanner_startingpoint_day_start")]
        [JsonConverter(typeof(Standard.JsonConverters.IntConverter))]
        public int tourplanner_startingpoint_day_start
        {
            get { return this.GetPropertyValue<int>(-3624519409124171568); }
            set { this.SetPropertyValue<int>(-3624519409124171568, value); }
        }

        [Column("tourplanner_startingpoint_drives_home")]
        [JsonProperty("tourplanner_startingpoint_drives_home")]
        [JsonConverter(typeof(Standard.JsonConverters.UnsignedIntConverter))]
        public uint tourplanner_startingpoint_drives_home
        {
            // Stored as uint rather than bool and read through UnsignedIntConverter for JSON; the
            // class puts no limit on the value.
            get { return this.GetPropertyValue<uint>(2712797330710171839); }
            set { this.SetPropertyValue<uint>(2712797330710171839, value); }
        }

        [Column("tourplanner_startingpoint_geo_lat")]
        [JsonProperty("tourplanner_startingpoint_geo_lat")]
        [JsonConverter(typeof(Standard.JsonConverters.DoubleConverter))]
        public double tourplanner_startingpoint_geo_lat
        {
            // Read together with geo_lng by the home location property, and writing that property
            // replaces this value.
            get { return this.GetPropertyValue<double>(-7444211111071094516); }
            set { this.SetPropertyValue<double>(-7444211111071094516, value); }
        }

        [Column("tourplanner_startingpoint_geo_lng")]
        [JsonProperty("tourplanner_startingpoint_geo_lng")]
        [JsonConverter(typeof(Standard.JsonConverters.DoubleConverter))]
        public double tourplanner_startingpoint_geo_lng
        {
            get { return this.GetPropertyValue<double>(5688760102437220918); }
            set { this.SetPropertyValue<double>(5688760102437220918, value); }
        }

        [Column("tourplanner_startingpoint_is_locked")]
        [JsonProperty("tourplanner_startingpoint_is_locked")]
        [JsonConverter(typeof(Standard.JsonConverters.UnsignedIntConverter))]
        public uint tourplanner_startingpoint_is_locked
        {
            // Another uint column with no bool view, so callers compare the number themselves.
            get { return this.GetPropertyValue<uint>(-3772019712657407295); }
            set { this.SetPropertyValue<uint>(-3772019712657407295, value); }
        }

        [Column("tourplanner_startingpoint_operation_group_id")]
        [JsonProperty("tourplanner_startingpoint_operation_group_id")]
        public RowIdentifier tourplanner_startingpoint_operation_group_id
        {
            get { return this.GetPropertyValue<RowIdentifier>(4689734547579748919); }
            set { this.SetPropertyValue<RowIdentifier>(4689734547579748919, value); }
        }

        [Column("tourplanner_startingpoint_radius")]
        [JsonProperty("tourplanner_startingpoint_radius")]
        [JsonConverter(typeof(Standard.JsonConverters.IntConverter))]
        public int tourplanner_startingpoint_radius
        {
            // Neither the getter nor the setter enforces a range for the radius.
            get { return this.GetPropertyValue<int>(1583898164977592097); }
            set { this.SetPropertyValue<int>(1583898164977592097, value); }
        }

        [Column("tourplanner_startingpoint_tourplanner_plan_id")]
        [JsonProperty("tourplanner_startingpoint_tourplanner_plan_id")]
        public RowIdentifier tourplanner_startingpoint_tourplanner_plan_id
        {
            get { return this.GetPropertyValue<RowIdentifier>(5322612816693726030); }
            set { this.SetPropertyValue<RowIdentifier>(5322612816693726030, value); }
        }

        [Column("tourplanner_startingpoint_tourplanner_tour_id")]
        [JsonProperty("tourplanner_startingpoint_tourplanner_tour_id")]
        public RowIdentifier tourplanner_startingpoint_tourplanner_tour_id
        {
            // Resolved by GetTourplannerTour, while the plan id above is resolved by
            // GetTourplannerPlan.
            get { return this.GetPropertyValue<RowIdentifier>(5524248723229403757); }
            set { this.SetPropertyValue<RowIdentifier>(5524248723229403757, value); }
        }

        [Column("tourplanner_startingpoint_zip")]
        [JsonProperty("tourplanner_startingpoint_zip")]
        public string tourplanner_startingpoint_zip
        {
            get { return this.GetPropertyValue<string>(-3121902536293289770) ?? string.Empty; }
            set { this.SetPropertyValue<string>(-3121902536293289770, value); }
        }

        /* ---------------------------------- */
        
        public GeographicCoordinates tourplanner_startingpoint_home_location
        {
            // Carries no [Column] attribute, unlike the column properties; each read takes both
            // coordinate columns with latitude first, so 52.5 and 13.4 become FromDoubles((52.5,
            // 13.4)).
            get => GeographicCoordinates.FromDoubles((tourplanner_startingpoint_geo_lat, tourplanner_startingpoint_geo_lng));
            set {
                (tourplanner_startingpoint_geo_lat, tourplanner_startingpoint_geo_lng) = value.ToDoubles();
            }
        }
    }
}
