/*
 * Keeps the startingpoints of a rollout in an observable list and answers queries over them. Query
 * methods skip null and incomplete entries, while EnumerateRaw exposes the list unfiltered.
 * Lookups by id go through a static ConcurrentCache shared by every instance and keyed per
 * Rollout.Wrapper; it is emptied only when an OUTPUT_UPDATED event arrives, not when entries are
 * added. StartNew seeds a new collection with one freshly created startingpoint.
 */
using ALVITIA.Exceptions;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class StartingpointCollection : RolloutObject
    {
        private readonly int _id;
        /// <summary>
        /// Counts only complete entries, so it can be lower than the length of EnumerateRaw.
        /// </summary>
        public int Count => _data_raw.Count(t => t.IsComplete);
        public IReadOnlyList<RolloutStartingpoint> EnumerateRaw() => _data_raw;
        public IReadOnlyList<RolloutStartingpoint> EnumerateValid() => _data_raw.Where(t => t is { IsComplete: true }).ToImmutableArray();

        /// <summary>
        /// Static counter shared by all instances of this class: each constructor increments it and
        /// keeps the new value as _id, so the first collection prints as "Startingpointplan 1".
        /// </summary>
        private static int previousTourplanId = 0;
        private readonly ObservableCollection<RolloutStartingpoint> _data_raw = new ObservableCollection<RolloutStartingpoint>();

        public StartingpointCollection(Rollout rollout) : base(rollout)
        {
            _id = previousTourplanId += 1;
        }

        /// <summary>
        /// Null entries are skipped; returns the same instance so it can be chained after the
        /// constructor.
        /// </summary>
        public StartingpointCollection With(IEnumerable<RolloutStartingpoint> startingpoints)
        {
            foreach (RolloutStartingpoint v in startingpoints)
            {
                if (v == null) continue;
                _data_raw.Add(v);
            }
            return this;
        }
        public void AddStartingpoint(RolloutStartingpoint startingpoint)
        {
            if (startingpoint == null) return;
            _data_raw.Add(startingpoint);
        }
        public void AddStartingpoints(IEnumerable<RolloutStartingpoint> startingpoints)
        {
            foreach (RolloutStartingpoint v in startingpoints)
            {
                if (v == null) continue;
                _data_raw.Add(v);
            }
        }

        public RolloutStartingpoint GetStartingpointBy(Predicate<RolloutStartingpoint> predicate)
        {
            return _data_raw.FirstOrDefault(t => t != null && t.IsComplete && predicate(t));
        }
        public ImmutableArray<RolloutStartingpoint> GetStartingpointsBy(Predicate<RolloutStartingpoint> predicate)
        {
            return _data_raw.Where(t => t != null && t.IsComplete && predicate(t)).ToImmutableArray();
        }

        public static StartingpointCollection StartNew(Rollout rollout)
        {
            StartingpointCollection result = new StartingpointCollection(rollout);
            result._data_raw.Add(RolloutStartingpoint.Create(rollout));
            return result;
        }

        private static readonly ConcurrentCache<TourplannerStartingpointIdentifier, RolloutStartingpoint> _cacheTourById = ConcurrentCache.Create<TourplannerStartingpointIdentifier, RolloutStartingpoint>();
        internal RolloutStartingpoint GetStartingpointById(TourplannerStartingpointIdentifier startingpoint_id)
        {
            // A default id returns null without touching the cache.
            if (startingpoint_id == default) return null;
            return _cacheTourById.Get(Rollout.Wrapper, startingpoint_id, tg =>
            {
                return _data_raw.FirstOrDefault(t => t != null && t.IsComplete && t.startingpoint_id == tg);
            });
        }

        public override string ToString()
        {
            return $"Startingpointplan {_id}";
        }

        public override void ReceiveSpecialEvent(RolloutSpecialEvent e)
        {
            // Because the cache is static, clearing it drops entries for every instance, not only
            // this one.
            if (e.IsAny(RolloutSpecialEvent.OUTPUT_UPDATED))
            {
                lock (_cacheTourById) _cacheTourById.Clear();
            }
        }
    }
}
