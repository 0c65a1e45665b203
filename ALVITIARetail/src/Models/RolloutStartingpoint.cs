/*
 * Represents a tour starting point in a rollout, built on its tourplanner row, which holds the
 * tour id, home location, radius, day range and drives-home flag. The tour is looked up by id in
 * the rollout's tours on each read, so a starting point without a tour yields null or default
 * values. Several setters forward to the row and bump the change counter only when the row reports
 * a change. DrivesHome and HomeRadiusAsString also signal that rules changed. Create makes and
 * saves a new row with default settings before wrapping it.
 */
using System;
using System.Linq;

using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Retail.Tourplanner.Algorithm.Rules;
using ALVITIA.Retail.Tourplanner.Models;
using ALVITIA.Retail.Tourplanner.Services;
using ALVITIA.Retail.Tourplanner.Services.Adapters;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Models
{
    public class RolloutStartingpoint : RolloutObject
    {
        private readonly TourplannerStartingpointModel _tourplanner_startingpoint;

        public readonly TourplannerStartingpointIdentifier startingpoint_id;

        public RolloutStartingpoint(Rollout rollout, TourplannerStartingpointModel tourplanner_startingpoint) : base(rollout)
        {
            _tourplanner_startingpoint = tourplanner_startingpoint ?? throw new ArgumentNullException(nameof(tourplanner_startingpoint));
            startingpoint_id = tourplanner_startingpoint.id;
        }

        public static RolloutStartingpoint Create(Rollout rollout)
        {
            // The new row is created on the operation group's server and tied to the definition's
            // operation group and to the rollout's plan, with 0 as the plan id when there is no
            // plan.
            var startingpointAdapter = rollout.Source.GetService<TourplannerStartingpointAdapter>();
            var tourplanner_startingpoint = startingpointAdapter.Create(rollout.OperationGroup.server_id);
            tourplanner_startingpoint.tourplanner_startingpoint_operation_group_id = rollout.Definition.OperationGroup.id;
            tourplanner_startingpoint.tourplanner_startingpoint_tourplanner_plan_id = rollout.Plan?.id ?? 0L;
            tourplanner_startingpoint.tourplanner_startingpoint_radius = 75000;
            tourplanner_startingpoint.tourplanner_startingpoint_day_start = 0;
            tourplanner_startingpoint.tourplanner_startingpoint_day_count = 20;
            tourplanner_startingpoint.tourplanner_startingpoint_drives_home = 1u;
            // Save runs before the wrapper is built, regardless of what the caller does with the
            // result.
            tourplanner_startingpoint.Save();
            return new RolloutStartingpoint(rollout, tourplanner_startingpoint);
        }

        public TourplannerStartingpointModel GetInternal() { return _tourplanner_startingpoint; }

        public TourplannerTourIdentifier tour_id => _tourplanner_startingpoint.tourplanner_startingpoint_tourplanner_tour_id;

        /// <summary>
        /// Null when no tour in the rollout has this id; IfTourExists, TourTitle, IsComplete and
        /// GetMapColor all build on this lookup.
        /// </summary>
        public RolloutTour GetTour() { return Rollout.Tours.GetTourById(tour_id); }

        public void SetTourId(TourplannerTourIdentifier value)
        {
            // The change counter is bumped unconditionally here, and the row is not saved.
            _tourplanner_startingpoint.tourplanner_startingpoint_tourplanner_tour_id = value;
            SetChanged();
        }

        public bool IfTourExists(out RolloutTour tour)
        {
            tour = GetTour();
            return tour != null;
        }

        // "_handleSetChanged" handles the case there is a change in a field of the Startingpoint Class.
        protected override void _handleSetChanged()
        {
            // no implementation in base or Shop Class
        }

        public void Save() => _tourplanner_startingpoint.Save();

        public bool IsLocked {
            get { return _tourplanner_startingpoint.GetIsLocked(); }
            set {
                // SetIsLocked reports whether the value changed, and only then is the counter
                // bumped; the setters for zip, city, home location and radius follow the same
                // pattern.
                if (_tourplanner_startingpoint.SetIsLocked(value)) {
                    SetChanged();
                }
            }
        }

        public TourTitle TourTitle => GetTour()?.Title ?? default;

        public string Zip {
            get { return _tourplanner_startingpoint.GetZip(); }
        }

        public void SetZipFromUserInterface(string value, PreloadData global_data)
        {
            if (_tourplanner_startingpoint.SetZipFromUserInterface(value, global_data)) {
                SetChanged();
            }
        }

        public string City {
            get { return _tourplanner_startingpoint.GetCity(); }
        }

        public void SetCityFromUserInterface(string value, PreloadData global_data)
        {
            if (_tourplanner_startingpoint.SetCityFromUserInterface(value, global_data)) {
                SetChanged();
            }
        }

        public GeographicCoordinates HomeLocation {
            get { return _tourplanner_startingpoint.GetHomeLocation(); }
        }

        public void SetHomeLocationFromUserInterface(GeographicCoordinates value, bool verbose, PreloadData global_data)
        {
            if (_tourplanner_startingpoint.SetHomeLocationFromUserInterface(value, verbose, global_data)) {
                SetChanged();
            }
        }

        public Distance HomeRadius {
            get { return _tourplanner_startingpoint.GetHomeRadius(); }
            set {
                if (_tourplanner_startingpoint.SetHomeRadius(value)) {
                    SetChanged();
                }
            }
        }

        public string HomeRadiusAsString {
            get { return $"{HomeRadius.ToKilometers()} km"; }
            set {
                // The text is reduced with ToNumericOnly, parsed with 0 as the fallback and taken
                // as kilometers, so an input that reduces to 12 becomes 12000 meters. Rules are
                // signalled as changed even when the radius stays the same.
                HomeRadius = Distance.FromMeters(value.ToNumericOnly().ToInteger(0) * 1000);
                Rule.SendRulesChanged();
            }
        }

        public DayNumber DayStart {
            get {
                return new DayNumber() { Value = _tourplanner_startingpoint.tourplanner_startingpoint_day_start };
            }
            set {
                // Neither day setter bumps the change counter or saves the row.
                _tourplanner_startingpoint.tourplanner_startingpoint_day_start = value.Value;
            }
        }

        public int DayCount {
            get {
                return _tourplanner_startingpoint.tourplanner_startingpoint_day_count;
            }
            set {
                _tourplanner_startingpoint.tourplanner_startingpoint_day_count = value;
            }
        }

        /// <summary>
        /// The last day is inclusive: with Create's defaults, start 0 and count 20, it is day 19.
        /// </summary>
        public DayNumber DayStop => DayStart + DayCount - 1;

        public int DayStopAsInteger => DayStop.ToFormattedNumber();

        public bool DrivesHome {
            get {
                return _tourplanner_startingpoint.tourplanner_startingpoint_drives_home != 0u;
            }
            set {
                // Unlike the day setters, this saves the row at once and signals that rules
                // changed.
                _tourplanner_startingpoint.tourplanner_startingpoint_drives_home = (uint)(value ? 1 : 0);
                _tourplanner_startingpoint.Save();
                Rule.SendRulesChanged();
            }
        }

        // count shops assigned to this startingpoint
        public int GetResultShopCount()
        {
            // Shops are assigned to the tour of this starting point.
            return Rollout.Shops.Count(s => s.HasShopAssignment(tour_id));
        }

        public AlgorithmResultOfStartingpoint AlgorithmResult { get; set; }

        /// <summary>
        /// Complete only with both a tour and a home location.
        /// </summary>
        public bool IsComplete => (GetTour() != null) && (HomeLocation.IsNotNull());

        /// <summary>
        /// Falls back to gray when the starting point has no tour.
        /// </summary>
        public Color GetMapColor() => GetTour()?.GetMapColor() ?? Color.Gray;

        public int MapRadius => 1;


        public string ItemName => _tourplanner_startingpoint.GetItemName();

        private string GetSortOrder(string s)
        {
            // A string that ToNumericOnly leaves unchanged is zero-padded to nine digits behind a
            // "##" prefix so that it sorts by value, e.g. "42" becomes "##000000042". Any other
            // string is returned unchanged, and null is treated as empty.
            if (s == null) { s = string.Empty; }
            string numeric = s.ToNumericOnly();
            if (s == numeric) {
                return string.Format("##{0:000000000}", s.ToInteger(0));
            } else {
                return s;
            }
        }

        public override void ReceiveSpecialEvent(RolloutSpecialEvent e)
        {
        }

        public override string ToString()
        {
            return "Startpunkt " + ItemName;
        }
    }
}
