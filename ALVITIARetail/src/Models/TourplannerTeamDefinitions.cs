/*
 * Maps the tourplanner_team table to TourplannerTeamModel, whose properties read and write values
 * through GetPropertyValue and SetPropertyValue keyed by PropertyName rather than through fields.
 * A model is built in one of three ways: from caller-supplied ModelParameters, with no arguments
 * in INSERT mode, or by Json.NET from server_id and id in UPDATE mode. Two helpers follow the
 * operation group id and the plan id to related models. TourplannerTeamTable lists the same five
 * columns with matching types.
 */
using System;
using System.Linq;
using System.Security;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.DatabaseSchema;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    /// <summary>
    ///  Tourplanner Team User
    /// </summary>
    [TableAttribute("tourplanner_team")]
    public class TourplannerTeamModel : Model<TourplannerTeamTable>
    {
        public TourplannerTeamModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Parameterless path for a new row. Only Mode is set, so server_id and id keep whatever
        /// defaults ModelParameters gives them.
        /// </summary>
        private TourplannerTeamModel() : base(new ModelParameters()
        {
            Mode = ModelCreationMode.INSERT
        })
        {
        }

        /// <summary>
        /// Json.NET uses this constructor, so a deserialized team starts in UPDATE mode, identified
        /// by its server_id and id. Its other properties are then filled through their setters.
        /// </summary>
        [JsonConstructor]
        private TourplannerTeamModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id) : base(new ModelParameters()
        {
            Mode = ModelCreationMode.UPDATE,
            server_id = server_id,
            id = id
        })
        {
        }

        /// <summary>
        /// Returns the first model GetRelated yields for the operation group id. It returns null
        /// when GetRelated returns null or an empty sequence.
        /// </summary>
        public OperationGroupModel GetOperationGroup()
        {
            var relatedModels = this.GetRelated<OperationGroupModel>(tourplanner_team_operation_group_id);
            if (relatedModels == null)
            {
                return null;
            }

            return relatedModels.FirstOrDefault();
        }

        /// <summary>
        /// Same lookup as GetOperationGroup, following tourplanner_team_tourplanner_plan_id to a
        /// TourplannerPlanModel.
        /// </summary>
        public TourplannerPlanModel GetTourplannerPlan()
        {
            var relatedModels = this.GetRelated<TourplannerPlanModel>(tourplanner_team_tourplanner_plan_id);
            if (relatedModels == null)
            {
                return null;
            }

            return relatedModels.FirstOrDefault();
        }

        [Column("tourplanner_team_algo_pass")]
        [JsonProperty("tourplanner_team_algo_pass")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 tourplanner_team_algo_pass { get => GetPropertyValue<UInt32>(PropertyName.tourplanner_team_algo_pass); set => SetPropertyValue(PropertyName.tourplanner_team_algo_pass, value); }

        [Column("tourplanner_team_is_algo_enabled")]
        [JsonProperty("tourplanner_team_is_algo_enabled")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 tourplanner_team_is_algo_enabled { get => GetPropertyValue<UInt32>(PropertyName.tourplanner_team_is_algo_enabled); set => SetPropertyValue(PropertyName.tourplanner_team_is_algo_enabled, value); }

        [Column("tourplanner_team_operation_group_id")]
        [JsonProperty("tourplanner_team_operation_group_id")]
        public RowIdentifier tourplanner_team_operation_group_id { get => GetPropertyValue<RowIdentifier>(PropertyName.tourplanner_team_operation_group_id); set => SetPropertyValue(PropertyName.tourplanner_team_operation_group_id, value); }

        /// <summary>
        /// A stored null comes back as an empty string, so this getter never hands null to callers.
        /// </summary>
        [Column("tourplanner_team_title")]
        [JsonProperty("tourplanner_team_title")]
        public String tourplanner_team_title { get => GetPropertyValue<String>(PropertyName.tourplanner_team_title) ?? string.Empty; set => SetPropertyValue(PropertyName.tourplanner_team_title, value); }

        [Column("tourplanner_team_tourplanner_plan_id")]
        [JsonProperty("tourplanner_team_tourplanner_plan_id")]
        public RowIdentifier tourplanner_team_tourplanner_plan_id { get => GetPropertyValue<RowIdentifier>(PropertyName.tourplanner_team_tourplanner_plan_id); set => SetPropertyValue(PropertyName.tourplanner_team_tourplanner_plan_id, value); }


    }

    public sealed class TourplannerTeamTable : Table
    {
        /// <summary>
        /// Each name and type here matches a [Column] property on TourplannerTeamModel. A column
        /// added to one side needs the same entry on the other.
        /// </summary>
        public TourplannerTeamTable() : base("tourplanner_team", typeof(TourplannerTeamModel))
        {
            AddMapping("tourplanner_team_algo_pass", typeof(UInt32));
            AddMapping("tourplanner_team_is_algo_enabled", typeof(UInt32));
            AddMapping("tourplanner_team_operation_group_id", typeof(RowIdentifier));
            AddMapping("tourplanner_team_title", typeof(String));
            AddMapping("tourplanner_team_tourplanner_plan_id", typeof(RowIdentifier));
        }
    }
}
