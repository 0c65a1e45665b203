/*
 * Wraps a persisted TourplannerTourModel as one tour of a Rollout, passing reads and writes of
 * title, alias, lock flag, team name and users through to the model. Setters call SetChanged only
 * when the model's setter returns true, so writing an unchanged value does not mark the tour
 * changed. Figures are computed on demand: day count and kilometers sum the algorithm results of
 * the complete startingpoints whose tour_id matches, and shop count asks every shop of the rollout
 * for an assignment to this tour.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ALVITIA.Exceptions;
using ALVITIA.Network.Http;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Retail.Tourplanner.Maps;
using ALVITIA.Retail.Tourplanner.Services;
using ALVITIA.Retail.Tourplanner.Services.Adapters;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Models
{
    public sealed class RolloutTour : RolloutObject
    {
        private readonly TourplannerTourModel _tourplanner_tour;
        /// <summary>
        /// Copied from the model at construction; startingpoints and shop assignments are matched
        /// against this value.
        /// </summary>
        public readonly TourplannerTourIdentifier tour_id;
        public RolloutTour(Rollout rollout, TourplannerTourModel tourplanner_tour) : base(rollout)
        {
            _tourplanner_tour = tourplanner_tour ?? throw new ArgumentNullException(nameof(tourplanner_tour));
            tour_id = tourplanner_tour.id;
        }
        /// <summary>
        /// Only the operation group is set before saving, so the title is whatever the adapter
        /// created, and IsComplete depends on it.
        /// </summary>
        public static RolloutTour Create(Rollout rollout)
        {
            TourplannerTourModel model = rollout.Source.GetService<TourplannerTourAdapter>().Create(rollout.OperationGroup.server_id);
            model.tourplanner_tour_operation_group_id = rollout.Definition.OperationGroup.id;
            model.Save();
            return new RolloutTour(rollout, model);
        }

        public TourplannerTourModel GetInternal()
        {
            return _tourplanner_tour;
        }

        protected override void _handleSetChanged()
        {
        }

        public void Save()
        {
            _tourplanner_tour.Save();
        }

        public long TourgroupGeneration { get; set; }
        public long TeamGeneration { get; set; }
        public TourTitle Title => new TourTitle(_tourplanner_tour.GetTitle());
        /// <summary>
        /// The clear-cache event is sent even when the title is unchanged; TourCollection answers
        /// it by emptying its id and title caches, which matters because GetTourByTitle is keyed on
        /// the title.
        /// </summary>
        public void SetTitle(TourTitle value)
        {
            if (_tourplanner_tour.SetTitle(value.Text))
                SetChanged();

            Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_CLEAR_CACHE_TOUR);
        }
        /// <summary>
        /// The property setter and SetTitleAlias do the same thing.
        /// </summary>
        public string TitleAlias
        {
            get => _tourplanner_tour.GetTitleAlias();
            set
            {
                if (_tourplanner_tour.SetTitleAlias(value))
                    SetChanged();
            }
        }
        public void SetTitleAlias(string value)
        {
            if (_tourplanner_tour.SetTitleAlias(value))
                SetChanged();
        }
        public bool IsLocked
        {
            get => _tourplanner_tour.GetIsLocked();
            set
            {
                if (_tourplanner_tour.SetIsLocked(value))
                    SetChanged();
            }
        }
        public TeamName TeamName => _tourplanner_tour.GetTeamName();
        public string TeamNameAsString
        {
            get => _tourplanner_tour.GetTeamNameAsString();
            set
            {
                if (_tourplanner_tour.SetTeamNameAsString(value))
                    SetChanged();
            }
        }
        public RolloutUser GetFrameworkUser(TourplannerTourUserKind kind) => _tourplanner_tour.GetFrameworkUser(Rollout, kind);
        public bool SetFrameworkUser(RolloutUser value, TourplannerTourUserKind kind)
        {
            if (_tourplanner_tour.SetFrameworkUser(value, kind))
            {
                SetChanged();
                return true;
            }
            return false;
        }
        public StaffUserModel GetStaffUser(TourplannerTourUserKind kind) => _tourplanner_tour.GetStaffUser(Rollout, kind);
        public string GetUserName(TourplannerTourUserKind kind) => _tourplanner_tour.GetUserName(Rollout, kind);
        public bool SetUserName(string value, TourplannerTourUserKind kind, bool @throw = false)
        {
            if (_tourplanner_tour.SetUserName(Rollout, value, @throw, kind))
            {
                SetChanged();
                return true;
            }
            return false;
        }
        /// <summary>
        /// A tour whose title equals the default TourTitle is incomplete, and TourCollection's
        /// Count, EnumerateValid and lookups skip it.
        /// </summary>
        public bool IsComplete => Title != default;
        public int StartingpointsCount => Startingpoints.Length;
        /// <summary>
        /// Re-queried on every access and limited to complete startingpoints, so
        /// StartingpointsCount and each result method run a fresh filter.
        /// </summary>
        public ImmutableArray<RolloutStartingpoint> Startingpoints => Rollout.Startingpoints.GetStartingpointsBy(sp => sp.tour_id == tour_id);

        /// <summary>
        /// Summed over startingpoints, whereas RolloutTeam takes the maximum over its tours.
        /// </summary>
        public double GetResultDayCount()
        {
            double result = 0;
            foreach (RolloutStartingpoint sp in Startingpoints)
            {
                result += sp.AlgorithmResult.ResultDayCountNeeded;
            }
            return result;
        }
        public double GetResultKilometer()
        {
            double result = 0;
            foreach (RolloutStartingpoint sp in Startingpoints)
            {
                result += sp.AlgorithmResult.ResultKilometer;
            }
            return result;
        }
        public int GetResultShopCount()
        {
            return Rollout.Shops.Count(s => s.HasShopAssignment(tour_id));
        }

        public Color GetMapColor() => ColorPalette.Colors[Math.Abs(Title.Text.ParseStringOrGetHashcode()) % ColorPalette.Colors.Length];
        /// <summary>
        /// Resolved on each access through the team cache; null when TeamName is default or no team
        /// carries that name.
        /// </summary>
        public RolloutTeam Team => Rollout.Teams.GetTeamByName(TeamName);

        public string ItemName => _tourplanner_tour.GetItemName(Rollout);
        /// <summary>
        /// Falls back to the tour id when the title text is null or, through NullIfEmpty, empty.
        /// </summary>
        public string SortOrderDisplayName => GetSortOrder(Title.Text?.NullIfEmpty() ?? tour_id.ToString());

        /// <summary>
        /// When ToNumericOnly leaves the string unchanged it is treated as a number and zero-padded
        /// to nine digits behind "##", e.g. "42" becomes "##000000042" and sorts before
        /// "##000000100" in ordinal order; any other string is returned as it is.
        /// </summary>
        [return: NotNullIfNotNull("s")]
        private string GetSortOrder(string s)
        {
            s ??= string.Empty;

            string t = s.ToNumericOnly();
            if (s == t) return $"##{s.ToInteger(0):000000000}";
            return s;
        }

        public override string ToString()
        {
            return $"Tourgroup {Title}";
        }

        public override void ReceiveSpecialEvent(RolloutSpecialEvent e)
        {
        }
    }
}
