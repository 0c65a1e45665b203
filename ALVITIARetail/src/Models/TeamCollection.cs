/*
 * Holds the teams of a rollout and keeps one team for each team name used by the rollout's tours.
 * Teams have no completeness check, so queries skip only null entries. GetTeamByName goes through
 * a static cache keyed per Rollout.Wrapper and cleared on OUTPUT_UPDATED. StartNew returns an
 * empty collection, and AddMissing fills it by creating and saving a team for every tour team name
 * not yet present.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using ALVITIA.Exceptions;
using ALVITIA.Standard;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ALVITIA.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TeamCollection : RolloutObject
    {
        private readonly int _id;
        /// <summary>
        /// Counts all entries, without the null filter that EnumerateValid applies.
        /// </summary>
        public int Count => _data_raw.Count;
        public IReadOnlyList<RolloutTeam> EnumerateRaw() => _data_raw;
        public IReadOnlyList<RolloutTeam> EnumerateValid() => _data_raw.Where(t => t != null).ToImmutableArray();

        private static int previousTourplanId = 0;
        private readonly ObservableCollection<RolloutTeam> _data_raw = new ObservableCollection<RolloutTeam>();

        public TeamCollection(Rollout rollout) : base(rollout)
        {
            _id = previousTourplanId += 1;
        }

        public TeamCollection With(IEnumerable<RolloutTeam> teams)
        {
            foreach (RolloutTeam v in teams)
            {
                if (v == null) continue;
                _data_raw.Add(v);
            }
            return this;
        }

        public RolloutTeam GetTeamBy(Predicate<RolloutTeam> predicate)
        {
            return _data_raw.FirstOrDefault(t => t != null && predicate(t));
        }
        public ImmutableArray<RolloutTeam> GetTeamsBy(Predicate<RolloutTeam> predicate)
        {
            return _data_raw.Where(t => t != null && predicate(t)).ToImmutableArray();
        }

        public static TeamCollection StartNew(Rollout rollout)
        {
            TeamCollection result = new TeamCollection(rollout);
            return result;
        }

        private static readonly ConcurrentCache<TeamName, RolloutTeam> _cacheTourById = ConcurrentCache.Create<TeamName, RolloutTeam>();
        internal RolloutTeam GetTeamByName(TeamName name)
        {
            // A default name returns null without touching the cache.
            if (name == default) return null;
            return _cacheTourById.Get(Rollout.Wrapper, name, n =>
            {
                return _data_raw.FirstOrDefault(t => t != null && t.Name == n);
            });
        }

        public override string ToString()
        {
            return $"Teamplan {_id}";
        }

        public override void ReceiveSpecialEvent(RolloutSpecialEvent e)
        {
            if (e.IsAny(RolloutSpecialEvent.OUTPUT_UPDATED))
            {
                lock (_cacheTourById) _cacheTourById.Clear();
            }
        }

        /// <summary>
        /// Seeds the set with the existing names, then walks all tours, incomplete ones included;
        /// the set also blocks duplicates among the tours, so with an existing team A and tours
        /// named A, A and B only B is created.
        /// </summary>
        internal void AddMissing()
        {
            HashSet<TeamName> set = new HashSet<TeamName>();
            foreach (RolloutTeam t in _data_raw)
            {
                set.Add(t.Name);
            }
            foreach (RolloutTour t in Rollout.Tours.EnumerateRaw())
            {
                TeamName tourname = t.TeamName;
                if (!set.Contains(tourname))
                {
                    // RolloutTeam.Create saves the new team model before it is added here.
                    RolloutTeam team = RolloutTeam.Create(Rollout, tourname);
                    _data_raw.Add(team);

                    set.Add(tourname);
                }
            }
        }
    }
}
