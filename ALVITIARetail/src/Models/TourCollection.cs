/*
 * Holds the tours of a rollout and serves lookups by id, title or predicate, skipping null and
 * incomplete tours. Two static caches, one by id and one by title, are shared by all instances and
 * keyed per Rollout.Wrapper. Each add path clears both, as do the OUTPUT_UPDATED and
 * COMMAND_CLEAR_CACHE_TOUR events; RolloutTour.SetTitle sends the latter so a title lookup does
 * not return a tour under its old title. StartNew seeds one freshly created tour.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using ALVITIA.Exceptions;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Standard;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TourCollection : RolloutObject
    {
        private readonly int _id;
        public int Count => _data_raw.Count(t => t.IsComplete);
        public IReadOnlyList<RolloutTour> EnumerateRaw() => _data_raw;
        public IReadOnlyList<RolloutTour> EnumerateValid() => _data_raw.Where(t => t is { IsComplete: true }).ToImmutableArray();

        /// <summary>
        /// Static counter used like the one in the other collections, giving "Tourplan 1",
        /// "Tourplan 2" and so on.
        /// </summary>
        private static int previousTourplanId = 0;
        private readonly ObservableCollection<RolloutTour> _data_raw = new ObservableCollection<RolloutTour>();

        public TourCollection(Rollout rollout) : base(rollout)
        {
            _id = previousTourplanId += 1;
        }

        public TourCollection With(IEnumerable<RolloutTour> tours)
        {
            foreach (RolloutTour v in tours)
            {
                if (v == null) continue;
                _data_raw.Add(v);
            }
            _clearCaches();
            return this;
        }
        public void AddTour(RolloutTour tour)
        {
            // Caches are cleared even when the tour is null and nothing is added.
            if (tour != null) _data_raw.Add(tour);
            _clearCaches();
        }
        public void AddTours(IEnumerable<RolloutTour> tours)
        {
            foreach (RolloutTour v in tours)
            {
                if (v == null) continue;
                _data_raw.Add(v);
            }

            _clearCaches();
        }

        public RolloutTour GetTourBy(Predicate<RolloutTour> predicate)
        {
            return _data_raw.FirstOrDefault(t => t != null && t.IsComplete && predicate(t));
        }

        public static TourCollection StartNew(Rollout rollout)
        {
            TourCollection result = new TourCollection(rollout);
            result._data_raw.Add(RolloutTour.Create(rollout));
            return result;
        }

        private static readonly ConcurrentCache<TourplannerTourIdentifier, RolloutTour> _cacheTourById = ConcurrentCache.Create<TourplannerTourIdentifier, RolloutTour>();
        internal RolloutTour GetTourById(TourplannerTourIdentifier tour_id)
        {
            // A default id returns null without touching the cache.
            if (tour_id == default) return null;
            return _cacheTourById.Get(Rollout.Wrapper, tour_id, tg =>
            {
                return _data_raw.FirstOrDefault(t => t != null && t.IsComplete && t.tour_id == tg);
            });
        }

        private static readonly ConcurrentCache<TourTitle, RolloutTour> _cacheTourByTitle = ConcurrentCache.Create<TourTitle, RolloutTour>();
        internal RolloutTour GetTourByTitle(TourTitle tour_title)
        {
            // A default title returns null without touching the cache.
            if (tour_title == default) return null;
            return _cacheTourByTitle.Get(Rollout.Wrapper, tour_title, tg =>
            {
                return _data_raw.FirstOrDefault(t => t != null && t.IsComplete && t.Title == tour_title);
            });
        }

        /// <summary>
        /// Locks each cache object only around its own Clear call.
        /// </summary>
        private void _clearCaches()
        {
            lock (_cacheTourById) _cacheTourById.Clear();
            lock (_cacheTourByTitle) _cacheTourByTitle.Clear();
        }

        public override string ToString()
        {
            return $"Tourplan {_id}";
        }

        public override void ReceiveSpecialEvent(RolloutSpecialEvent e)
        {
            if (e.IsAny(RolloutSpecialEvent.OUTPUT_UPDATED))
            {
                _clearCaches();
            }
            if (e.IsAny(RolloutSpecialEvent.COMMAND_CLEAR_CACHE_TOUR))
            {
                _clearCaches();
            }
        }
    }
}
