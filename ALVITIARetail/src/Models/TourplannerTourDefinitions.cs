/*
 * Maps the tourplanner_tour table to TourplannerTourModel and defines TourplannerTourUserKind,
 * which picks one of the tour's two user id columns. Values are stored and read through
 * GetPropertyValue and SetPropertyValue keyed by PropertyName, and the string getters turn null
 * into an empty string. SetUserId and GetUserId convert between UserIdentifier and the
 * RowIdentifier stored in the candidate or final column. Both of those columns are indexed, in the
 * model attributes and in TourplannerTourTable alike. The constructors follow the same INSERT,
 * UPDATE and parameter-based pattern as the other models.
 */
using System;
using System.Linq;
using System.Security;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.DatabaseSchema;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    /// <summary>
    /// Selects which column SetUserId and GetUserId touch: Candidate maps to
    /// tourplanner_tour_user_id_candidate, and Final maps to tourplanner_tour_user_id_final.
    /// </summary>
    public enum TourplannerTourUserKind
	{
        Candidate,
        Final
	}

    /// <summary>
    ///  Tourplanner tour
    /// </summary>
    [TableAttribute("tourplanner_tour")]
    public class TourplannerTourModel : Model<TourplannerTourTable>
    {

        public TourplannerTourModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Parameterless constructor for new rows, created in INSERT mode with only Mode set.
        /// </summary>
        private TourplannerTourModel() : base(new ModelParameters()
        {
            Mode = ModelCreationMode.INSERT
        })
        {
        }

        /// <summary>
        /// Deserialized tours start in UPDATE mode, identified by the server_id and id read from
        /// JSON.
        /// </summary>
        [JsonConstructor]
        private TourplannerTourModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id) : base(new ModelParameters()
        {
            Mode = ModelCreationMode.UPDATE,
            server_id = server_id,
            id = id
        })
        {
        }

        /// <summary>
        /// Returns null when GetRelated returns null. Otherwise it returns the first related
        /// operation group, or null if there is none.
        /// </summary>
        public OperationGroupModel GetOperationGroup()
        {
            var relatedModels = this.GetRelated<OperationGroupModel>(tourplanner_tour_operation_group_id);
            if (relatedModels == null)
            {
                return null;
            }

            return relatedModels.FirstOrDefault();
        }

        [Column("tourplanner_tour_comment")]
        [JsonProperty("tourplanner_tour_comment")]
        public String tourplanner_tour_comment { get => GetPropertyValue<String>(PropertyName.tourplanner_tour_comment) ?? string.Empty; set => SetPropertyValue(PropertyName.tourplanner_tour_comment, value); }

        /// <summary>
        /// is_locked is a UInt32 that JSON reads and writes through UnsignedIntConverter, as the
        /// team model does for its UInt32 columns.
        /// </summary>
        [Column("tourplanner_tour_is_locked")]
        [JsonProperty("tourplanner_tour_is_locked")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 tourplanner_tour_is_locked { get => GetPropertyValue<UInt32>(PropertyName.tourplanner_tour_is_locked); set => SetPropertyValue(PropertyName.tourplanner_tour_is_locked, value); }

        [Column("tourplanner_tour_operation_group_id")]
        [JsonProperty("tourplanner_tour_operation_group_id")]
        public RowIdentifier tourplanner_tour_operation_group_id { get => GetPropertyValue<RowIdentifier>(PropertyName.tourplanner_tour_operation_group_id); set => SetPropertyValue(PropertyName.tourplanner_tour_operation_group_id, value); }

        [Column("tourplanner_tour_pass_hash")]
        [JsonProperty("tourplanner_tour_pass_hash")]
        public String tourplanner_tour_pass_hash { get => GetPropertyValue<String>(PropertyName.tourplanner_tour_pass_hash) ?? string.Empty; set => SetPropertyValue(PropertyName.tourplanner_tour_pass_hash, value); }

        [Column("tourplanner_tour_team_name")]
        [JsonProperty("tourplanner_tour_team_name")]
        public String tourplanner_tour_team_name { get => GetPropertyValue<String>(PropertyName.tourplanner_tour_team_name) ?? string.Empty; set => SetPropertyValue(PropertyName.tourplanner_tour_team_name, value); }

        [Column("tourplanner_tour_title")]
        [JsonProperty("tourplanner_tour_title")]
        public String tourplanner_tour_title { get => GetPropertyValue<String>(PropertyName.tourplanner_tour_title) ?? string.Empty; set => SetPropertyValue(PropertyName.tourplanner_tour_title, value); }

        [Column("tourplanner_tour_title_alias")]
        [JsonProperty("tourplanner_tour_title_alias")]
        public String tourplanner_tour_title_alias { get => GetPropertyValue<String>(PropertyName.tourplanner_tour_title_alias) ?? string.Empty; set => SetPropertyValue(PropertyName.tourplanner_tour_title_alias, value); }

        [Column("tourplanner_tour_user_name_internal_initial")]
        [JsonProperty("tourplanner_tour_user_name_internal_initial")]
        public String tourplanner_tour_user_name_internal_initial { get => GetPropertyValue<String>(PropertyName.tourplanner_tour_user_name_internal_initial) ?? string.Empty; set => SetPropertyValue(PropertyName.tourplanner_tour_user_name_internal_initial, value); }

        /// <summary>
        /// The two user id columns are the only ones in this model marked [Indexed]. This matches
        /// the true flag passed to AddMapping for them in TourplannerTourTable.
        /// </summary>
        [Indexed]
        [Column("tourplanner_tour_user_id_candidate")]
        [JsonProperty("tourplanner_tour_user_id_candidate")]
        public RowIdentifier tourplanner_tour_user_id_candidate { get => GetPropertyValue<RowIdentifier>(PropertyName.tourplanner_tour_user_id_candidate); set => SetPropertyValue(PropertyName.tourplanner_tour_user_id_candidate, value); }

        [Indexed]
        [Column("tourplanner_tour_user_id_final")]
        [JsonProperty("tourplanner_tour_user_id_final")]
        public RowIdentifier tourplanner_tour_user_id_final { get => GetPropertyValue<RowIdentifier>(PropertyName.tourplanner_tour_user_id_final); set => SetPropertyValue(PropertyName.tourplanner_tour_user_id_final, value); }

        /// <summary>
        /// Casts user_id to RowIdentifier and writes it into the column chosen by kind. The checks
        /// are separate ifs, so a kind outside the two named members, such as
        /// (TourplannerTourUserKind)5, leaves both columns unchanged.
        /// </summary>
        public void SetUserId(TourplannerTourUserKind kind, UserIdentifier user_id)
		{
            if (kind == TourplannerTourUserKind.Candidate)
            {
                tourplanner_tour_user_id_candidate = (RowIdentifier)user_id;
            }
            if (kind == TourplannerTourUserKind.Final)
            {
                tourplanner_tour_user_id_final = (RowIdentifier)user_id;
            }
        }

        /// <summary>
        /// Reads the column chosen by kind and casts the stored RowIdentifier back to
        /// UserIdentifier. A kind outside Candidate and Final returns UserIdentifier.Null instead
        /// of throwing.
        /// </summary>
        public UserIdentifier GetUserId(TourplannerTourUserKind kind)
		{
            if (kind == TourplannerTourUserKind.Candidate)
            {
                return (UserIdentifier)tourplanner_tour_user_id_candidate;
            }
            if (kind == TourplannerTourUserKind.Final)
            {
                return (UserIdentifier)tourplanner_tour_user_id_final;
            }
            return UserIdentifier.Null;
        }
    }

    public sealed class TourplannerTourTable : Table
    {
        /// <summary>
        /// The column list mirrors the model's [Column] properties. The third argument, true, on
        /// the two user id mappings goes with their [Indexed] attributes on the model.
        /// </summary>
        public TourplannerTourTable() : base("tourplanner_tour", typeof(TourplannerTourModel))
        {
            AddMapping("tourplanner_tour_comment", typeof(String));
            AddMapping("tourplanner_tour_is_locked", typeof(UInt32));
            AddMapping("tourplanner_tour_operation_group_id", typeof(RowIdentifier));
            AddMapping("tourplanner_tour_pass_hash", typeof(String));
            AddMapping("tourplanner_tour_team_name", typeof(String));
            AddMapping("tourplanner_tour_title", typeof(String));
            AddMapping("tourplanner_tour_title_alias", typeof(String));
            AddMapping("tourplanner_tour_user_name_internal_initial", typeof(String));
            AddMapping("tourplanner_tour_user_id_candidate", typeof(RowIdentifier), true);
            AddMapping("tourplanner_tour_user_id_final", typeof(RowIdentifier), true);
        }
    }
}
