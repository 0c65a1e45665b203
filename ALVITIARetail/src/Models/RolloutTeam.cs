/*
 * Wraps a persisted TourplannerTeamModel as one team of a Rollout and derives team totals from the
 * tours whose TeamName equals this team's name. Create builds and saves a new model through the
 * rollout's TourplannerTeamAdapter before wrapping it, while the constructor wraps an existing
 * one. Tours are not stored here: GetTours re-filters Rollout.Tours on each call, and the result
 * methods fold over that list, so they reflect the tours' current state every time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Retail.Tourplanner.Maps;
using ALVITIA.Retail.Tourplanner.Services;
using ALVITIA.Retail.Tourplanner.Services.Adapters;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Models
{
    public sealed class RolloutTeam : RolloutObject
    {
        private readonly TourplannerTeamModel _tourplanner_team;
        private readonly TeamName _name;

        /// <summary>
        /// The name is read from the model once and kept, so a later change to the model's title
        /// does not change Name, GetTours or the map color.
        /// </summary>
        public RolloutTeam(Rollout rollout, TourplannerTeamModel tourplanner_team) : base(rollout)
        {
            _tourplanner_team = tourplanner_team ?? throw new ArgumentNullException(nameof(tourplanner_team));
            _name = new TeamName(tourplanner_team.tourplanner_team_title);
        }

        public static RolloutTeam Create(Rollout rollout, TeamName name)
        {
            // The model is filled and saved before it is wrapped, and the plan id falls back to 0
            // when the rollout has no plan.
            TourplannerTeamModel model = rollout.Source.GetService<TourplannerTeamAdapter>().Create(rollout.OperationGroup.server_id);
            model.tourplanner_team_operation_group_id = rollout.Definition.OperationGroup.id;
            model.tourplanner_team_tourplanner_plan_id = rollout.Plan?.id ?? 0;
            model.tourplanner_team_title = name.Name;
            model.Save();
            return new RolloutTeam(rollout, model);
        }

        public TourplannerTeamModel GetInternal()
        {
            return _tourplanner_team;
        }

        public TeamName Name => _name;
        public string NameAsString => _name.Name;

        /// <summary>
        /// Uses the raw list, so incomplete tours are included as long as their team name matches.
        /// </summary>
        public IEnumerable<RolloutTour> GetTours()
        {
            return Rollout.Tours.EnumerateRaw().Where(t => t.TeamName == _name);
        }

        public int GetAlgoPass()
        {
            return (int)_tourplanner_team.tourplanner_team_algo_pass;
        }
        /// <summary>
        /// Stored unsigned: in the default unchecked context -1 is kept as uint.MaxValue, and
        /// GetAlgoPass casts it back to -1.
        /// </summary>
        public void SetAlgoPass(int value)
        {
            _tourplanner_team.tourplanner_team_algo_pass = (uint)value;
        }
        /// <summary>
        /// Takes the largest day count of the team's tours, not the sum: tours of 3.5 and 2 days
        /// give 3.5, and a team with no tours gives 0.
        /// </summary>
        public double GetResultDayCount()
        {
            double result = 0;
            foreach (RolloutTour v in GetTours())
            {
                double x = v.GetResultDayCount();
                if (x > result) result = x;
            }
            return result;
        }
        /// <summary>
        /// Kilometers are summed over the tours, e.g. 120 km and 80 km give 200; shop counts below
        /// are summed the same way.
        /// </summary>
        public double GetResultKilometer()
        {
            double result = 0;
            foreach (RolloutTour v in GetTours())
            {
                result += v.GetResultKilometer();
            }
            return result;
        }
        public int GetResultShopCount()
        {
            int result = 0;
            foreach (RolloutTour v in GetTours())
            {
                result += v.GetResultShopCount();
            }
            return result;
        }
        /// <summary>
        /// Picks a palette entry from the integer that ParseStringOrGetHashcode yields for the
        /// name, made non-negative with Math.Abs and folded into range by the modulo.
        /// </summary>
        public Color GetMapColor() => ColorPalette.Colors[Math.Abs(NameAsString.ParseStringOrGetHashcode()) % ColorPalette.Colors.Length];

        public override void ReceiveSpecialEvent(RolloutSpecialEvent e)
        {
        }

        public override string ToString()
        {
            return Name.Format();
        }
    }
}
