/*
 * Serializable outcome of a planning run, built by IntermediateOutput.ToResult. It holds the day
 * range, slots for iteration counters and score, one SerializableShopAssignment per shop id, the
 * tour days and the prio-too-late radii. SerializableShopAssignment pairs a shop with the tour and
 * starting point it was placed in.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ALVITIA.Retail.Tourplanner.Algorithm
{
    [JsonObject( MemberSerialization.OptOut )]
    public struct SerializableShopAssignment
    {
        [JsonProperty( "shop_id" )]
        public ShopIdentifier ShopId { get; set; }

        [JsonProperty( "tour_id" )]
        public TourplannerTourIdentifier TourId { get; set; }

        [JsonProperty( "startingpoint_id" )]
        public TourplannerStartingpointIdentifier StartingpointId { get; set; }
    }

    [JsonObject( MemberSerialization.OptOut )]
    public sealed class AlgorithmResult
    {
        [JsonProperty( "day_range" )]
        public DayRange DayRange;

        [JsonProperty( "iteration" )]
        public int Iteration { get; set; }

        [JsonProperty( "iterations_max" )]
        public int IterationsMax { get; set; }

        [JsonProperty( "score" )]
        public double Score { get; set; }

        /// <summary>
        /// Referenced by key of ShopIdentifier
        /// </summary>
        [JsonProperty( "assignments" )]
        public readonly Dictionary<ShopIdentifier, SerializableShopAssignment> Assignments = new Dictionary<ShopIdentifier, SerializableShopAssignment>();

        /// <summary>
        /// Days appear in the order ToResult visits them: all days of the first tour, then all days
        /// of the next.
        /// </summary>
        [JsonProperty( "tour_days" )]
        public readonly List<AlgorithmTourDay> TourDays = new List<AlgorithmTourDay>();

        [JsonProperty( "prio_too_late_radii" )]
        public readonly List<AlgorithmPrioTooLateRadius> PrioTooLateRadii = new List<AlgorithmPrioTooLateRadius>();

        /// <summary>
        /// Excluded from JSON, so a deserialized result keeps the empty collection from the
        /// initializer, while ToResult puts the run's own log collection here.
        /// </summary>
        [JsonIgnore]
        public IntermediateLogCollection Logs { get; set; } = new IntermediateLogCollection();
    }
}
