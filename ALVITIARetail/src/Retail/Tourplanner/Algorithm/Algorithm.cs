/*
 * Models one working day of a tour during planning: IntermediateTourDay checks whether a shop may
 * and can be visited, assigns it, and advances the day's clock and position. At the end it drives
 * home, or stays overnight at the last shop, and freezes the route. Travel legs are timed with
 * MinutesInterval.FromTravelDistance and added to each shop's planned work time, measured against
 * a ten-hour budget. Protection radii created during assignment are stored on the owning tour and
 * read back through the output's per-day radius lists, so that same-team tours stay apart. The
 * calls are meant to come in order: CanDoShop and AssignShop for each shop, then a single
 * DriveHome, which builds Route and sets IsFull, then ToResult. Routes holds the step and result
 * types, a route builder and a greedy nearest-neighbour ordering, while ProgressInfo broadcasts
 * progress through a static delegate and Zip bundles a postal code with its place data.
 */
using ALVITIA.Barcode;
using ALVITIA.Compression;
using ALVITIA.Crypto;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.MoreLinq;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ALVITIA.Retail.Tourplanner.Algorithm
{
    [JsonObject(MemberSerialization.OptIn)]
    public class IntermediateTourDay
    {
        private readonly TourplannerContext Context;
        private readonly IntermediateOutput Output;
        private readonly IntermediateLogCollection Logs;
        private readonly Routes.RouteBuilder RouteBuilder;
        private readonly bool IsLoggingAllowed;
        public readonly IntermediateTour IntermediateTour;
        public readonly DayNumber DayNumber;
        /// <summary>
        /// Daily time budget of ten hours. CanDoShop rejects any shop whose visit, plus the drive
        /// home when the tour drives home, would push the total past it.
        /// </summary>
        public readonly MinutesInterval MaxMinutes = MinutesInterval.ONE_HOUR * 10;
        public readonly GeographicCoordinates HomeLocation;
        public readonly List<IntermediateShop> IntermediateShops = new List<IntermediateShop>();
        /// <summary>
        /// Start point of the next leg. It begins at home_location, moves to each assigned shop and
        /// returns home in DriveHome only when the tour drives home.
        /// </summary>
        public GeographicCoordinates CurrentLocation;
        /// <summary>
        /// Minutes already spent on travel and shop work this day. The return drive is booked only
        /// in DriveHome.
        /// </summary>
        public MinutesInterval UsedMinutes = MinutesInterval.ZERO;
        /// <summary>
        /// Set only by DriveHome. Once it is true, CanDoShop refuses every shop.
        /// </summary>
        public bool IsFull;
        /// <summary>
        /// Stays empty until DriveHome replaces it with the builder's steps.
        /// </summary>
        public Routes.Result Route = Routes.Result.EMPTY;

        public IntermediateTourDay(TourplannerContext context, IntermediateOutput output, DayNumber day_number, IntermediateTour tour, GeographicCoordinates home_location, IntermediateLogCollection logs)
        {
            this.Context = context ?? throw new ArgumentNullException(nameof(context));
            this.Output = output ?? throw new ArgumentNullException(nameof(output));
            this.IntermediateTour = tour ?? throw new ArgumentNullException(nameof(tour));
            this.DayNumber = day_number;
            this.CurrentLocation = home_location;
            this.HomeLocation = home_location;
            this.Logs = logs ?? throw new ArgumentNullException(nameof(logs));
            this.IsLoggingAllowed = context.IsLoggingAllowed;
            // The builder starts at the home location, so the first step runs from home to the
            // first shop.
            this.RouteBuilder = new Routes.RouteBuilder(home_location);
        }

        /// <summary>
        /// Decides whether another same-team tour's protection radius for this day claims the shop.
        /// It returns false when the day has no radius list or when no other same-team tour's
        /// radius contains the shop. On a conflict, the lowest radius ids are compared: an own
        /// oldest id 4 against the other tour's id 7 lets this tour through (false), while 9
        /// against 7 blocks it (true).
        /// </summary>
        public bool IsProtectedByOthers(IntermediateShop shop, IEnumerable<IntermediateTourDay> otherTourDays)
        {
            if (shop == null)
                return false;
            if (!Output.ProtectionRadiiByDay.TryGetValue(DayNumber, out var radii_in_this_day))
                return false;
            // Only the first matching radius decides which tour conflicts. Further conflicting
            // tours on the same day are not examined.
            var conflicting_tour = radii_in_this_day.FirstOrDefault(radius => radius.IntermediateTour != IntermediateTour && radius.IntermediateTour.TeamName == IntermediateTour.TeamName && radius.ContainsPoint(shop.Location, DayNumber))?.IntermediateTour;
            if (conflicting_tour != null)
            {
                // Searches all radii of the conflicting tour, not only this day's list, for
                // same-team radii containing the shop, and takes the one with the lowest id.
                var conflicting_radius_id = conflicting_tour.ProtectionRadii.Where(radius => radius.IntermediateTour.TeamName == IntermediateTour.TeamName && radius.ContainsPoint(shop.Location, DayNumber)).ToImmutableArray().MinBy(r => r.id);
                var own_tours_conflicting_radii = IntermediateTour.ProtectionRadii.Where(radius => radius.ContainsPoint(shop.Location, DayNumber)).ToImmutableArray();
                if (own_tours_conflicting_radii.Length > 0)
                {
                    var own_tour_radius_id = own_tours_conflicting_radii.MinBy(r => r.id);
                    if (own_tour_radius_id.id < conflicting_radius_id.id)
                    {
                        if (IsLoggingAllowed)
                            Logs.Add($"{IntermediateTour} kann den {shop} anfahren, obwohl sie an den Schutzradius {conflicting_radius_id.id} von {conflicting_tour} anstößt, da der älteste Radius von {IntermediateTour} ({own_tour_radius_id.id}) älter ist der von {conflicting_tour}.", IntermediateTour, this);
                        return false;
                    }
                    if (IsLoggingAllowed)
                        Logs.Add($"{IntermediateTour} kann den {shop} nicht anfahren, da sie an den Schutzradius {conflicting_radius_id.id} von {conflicting_tour} anstößt. {IntermediateTour} hat selbst auch einen oder mehrere Radien, diese sind aber neuer (als {own_tour_radius_id.id}).", IntermediateTour, this);
                    return true;
                }
                // No radius of this tour covers the shop, so the other tour's claim wins without a
                // log entry.
                return true;
            }
            return false;
        }

        /// <summary>
        /// A HardcodedTourId of 0 means no manual assignment. Any other value blocks every tour
        /// except the one with that id.
        /// </summary>
        public bool IsBlockedByHardcoded(IntermediateShop shop)
        {
            return shop.HardcodedTourId != 0 && shop.HardcodedTourId != IntermediateTour.TourId;
        }

        /// <summary>
        /// Applies the same manual-assignment and team checks as CanDoShop, but ignores the time
        /// budget and fullness and writes no log.
        /// </summary>
        public bool IsAllowedToDoShop(IntermediateShop shop, bool loggingEnabled = true)
        {
            if (shop == null)
                return false;

            // Shop einer anderen Tour zugeordnet?
            if (shop.HardcodedTourId != 0 && shop.HardcodedTourId != IntermediateTour.TourId)
                return false;

            // Shop Team Anforderung nicht erfüllt?
            if (!shop.MatchesRolloutTeam(IntermediateTour.IntermediateTeam))
                return false;

            return true;
        }

        /// <summary>
        /// Checks in this order: null shop, full day, manual assignment to another tour, team
        /// mismatch, then the time budget. Each rejection is logged when both logging flags allow
        /// it.
        /// </summary>
        public bool CanDoShop(IntermediateShop shop, bool loggingEnabled = true)
        {
            if (shop == null)
                return false;
            if (IsFull)
                return false;

            // Shop einer anderen Tour zugeordnet?
            if (shop.HardcodedTourId != 0 && shop.HardcodedTourId != IntermediateTour.TourId)
            {
                if (loggingEnabled && IsLoggingAllowed)
                    Logs.Add($"{IntermediateTour} kann den {shop} ({ALVITIA.Retail.Tourplanner.Algorithm.Rules.RuleSettings.GetPrioGroupString(shop.shop_prio_group)}) nicht anfahren, da der Shop einer anderen Tour manuell zugeordnet wurde.", IntermediateTour, this);
                return false;
            }

            // Shop Team Anforderung nicht erfüllt?
            if (!shop.MatchesRolloutTeam(IntermediateTour.IntermediateTeam))
            {
                if (loggingEnabled && IsLoggingAllowed)
					Logs.Add($"{IntermediateTour} kann den {shop} ({ALVITIA.Retail.Tourplanner.Algorithm.Rules.RuleSettings.GetPrioGroupString(shop.shop_prio_group)}) nicht anfahren, da der Shop zu einem anderen Team gehört (shop teams: {shop.OperationTeams.Join(", ")}).", IntermediateTour, this);
                return false;
            }

            var time_distance = MinutesInterval.FromTravelDistance(CurrentLocation.Distance(shop.Location));
            var time_shopping = shop.WorktimePlanned;
            // A tour that stays overnight at its last shop needs no return time.
            var time_home = IntermediateTour.DrivesHome ? MinutesInterval.FromTravelDistance(shop.Location.Distance(IntermediateTour.HomeLocation)) : MinutesInterval.ZERO;
            // Example: 300 used minutes plus 40 travel, 60 work and 50 home gives 450, which fits
            // a 600-minute budget, so the shop is accepted.
            var time_new = UsedMinutes + time_distance + time_shopping + time_home;

            if (time_new <= MaxMinutes)
            {
                // The logged new work time leaves out the return drive, which the check above
                // includes.
                if (loggingEnabled && IsLoggingAllowed)
                    Logs.Add($"{IntermediateTour} fährt zu {shop} ({ALVITIA.Retail.Tourplanner.Algorithm.Rules.RuleSettings.GetPrioGroupString(shop.shop_prio_group)}). Fahrtzeit = {time_distance}, Shopzeit = {time_shopping}, Heimfahrt = {time_home}, bisherige Arbeitszeit = {UsedMinutes}, neue Arbeitszeit = {UsedMinutes + time_distance + time_shopping}", IntermediateTour, this);
                return true;
            }

            if (loggingEnabled && IsLoggingAllowed)
                Logs.Add($"{IntermediateTour} kann den {shop} ({ALVITIA.Retail.Tourplanner.Algorithm.Rules.RuleSettings.GetPrioGroupString(shop.shop_prio_group)}) nicht anfahren (würde {time_new - MaxMinutes} Minuten ({time_new / MaxMinutes}%) zu spät zu Hause ankommen). Fahrtzeit = {time_distance}, Shopzeit = {time_shopping}, Heimfahrt = {time_home}, bisherige Arbeitszeit = {UsedMinutes}", IntermediateTour, this);
            return false;
        }

        /// <summary>
        /// Commits a shop to this day without rechecking CanDoShop, so callers check first. It
        /// books travel and work time, stamps the shop with its tour, day and visit window, and
        /// appends the shop to both the day's and the tour's shop lists.
        /// </summary>
        public void AssignShop(IntermediateShop intermediate_shop, Variables.VariableCollection v)
        {
            var time_distance = MinutesInterval.FromTravelDistance(CurrentLocation.Distance(intermediate_shop.Location));
            var time_shopping = intermediate_shop.WorktimePlanned;

            // A radius is created only when variables are given and the shop's density is at or
            // below the threshold variable.
            if ((v != null) && (intermediate_shop.Density <= v.ProtectionRadiusBelowDensity.Value))
            {
                // The radius scales with the shop's distance from home. A factor of 0.3 and a
                // distance of 20 km give 6 km, while 2 km gives 0.6 km, which is raised to the 1
                // km minimum.
                var radius_meters = ((IFactor)v.ProtectionRadiusSize * HomeLocation.Distance(intermediate_shop.Location)).Clamp(Distance.ONE_KILOMETER, Distance.HUNDRED_KILOMETERS); // 1km - 100km
                // The radius starts on this day and ends at the earlier of the tour's DayStop and
                // two days later.
                IntermediateTour.AddProtectionRadius(new IntermediateProtectionRadius(IntermediateTour, intermediate_shop.Location, radius_meters, DayNumber, (IntermediateTour.DayStop, DayNumber + 2).Min()));
            }

            // The step runs from the current clock to arrival, so the shop's work time falls
            // between this step and the next.
            RouteBuilder.Add(intermediate_shop.Location, UsedMinutes, UsedMinutes + time_distance);
            intermediate_shop.VisitIntermediateTour = IntermediateTour;
            intermediate_shop.VisitDayNumber = DayNumber;
            // The visit window opens on arrival and lasts the planned work time.
            intermediate_shop.VisitTimeFrom = UsedMinutes + time_distance;
            intermediate_shop.VisitTimeTo = UsedMinutes + time_distance + time_shopping;
            IntermediateShops.Add(intermediate_shop);
            IntermediateTour.IntermediateShops.Add(intermediate_shop);
            UsedMinutes += time_distance + time_shopping;
            CurrentLocation = intermediate_shop.Location;
        }

        /// <summary>
        /// Ends the day. A tour that drives home gets a final leg back with its time booked.
        /// Otherwise the last location becomes the tour's start point for the next morning. In both
        /// cases the route is built and the day is marked full, so this method is meant to be
        /// called once.
        /// </summary>
        public void DriveHome()
        {
            if (IntermediateTour.DrivesHome)
            {
                var time_distance = MinutesInterval.FromTravelDistance(CurrentLocation.Distance(HomeLocation));
                // The day ends where it started, so no return step or time is added.
                if (CurrentLocation == HomeLocation)
                {
                    if (IsLoggingAllowed)
                        Logs.Add($"{IntermediateTour} bleibt zu Hause. Gesamt-Arbeitszeit = {UsedMinutes} ({UsedMinutes / MaxMinutes})", IntermediateTour, this);
                }
                else
                {
                    RouteBuilder.Add(HomeLocation, UsedMinutes, UsedMinutes + time_distance);
                    UsedMinutes += time_distance;
                    CurrentLocation = HomeLocation;
                    if (IsLoggingAllowed)
                        Logs.Add($"{IntermediateTour} fährt nach Hause. Fahrtzeit nach Hause = {time_distance}, danach Gesamt-Arbeitszeit = {UsedMinutes} ({UsedMinutes / MaxMinutes})", IntermediateTour, this);
                }
            }
            else
            {
                if (CurrentLocation == HomeLocation)
                {
                    if (IsLoggingAllowed)
                        Logs.Add($"{IntermediateTour} bleibt zu Hause. Gesamt-Arbeitszeit = {UsedMinutes} ({UsedMinutes / MaxMinutes})", IntermediateTour, this);
                }
                else
                {
                    var distance = HomeLocation.Distance(CurrentLocation);
                    if (IsLoggingAllowed)
                        Logs.Add($"{IntermediateTour} übernachtet im Shop, {distance} vom letzten Übernachtungspunkt entfernt. Gesamt-Arbeitszeit = {UsedMinutes} ({UsedMinutes / MaxMinutes})", IntermediateTour, this);
                }
                // The next morning's start is set even when the day ended at home, in which case
                // it is the home location.
                IntermediateTour.SetHomeLocationAtMorning(DayNumber + 1, CurrentLocation);
            }

            // BuildRoute returns a new immutable array, so later builder changes would not alter
            // the stored Route.
            this.Route = RouteBuilder.BuildRoute();
            this.IsFull = true;
        }

        public Distance ComputeDistance(IntermediateShop shop)
        {
            return CurrentLocation.Distance(shop.Location);
        }

        /// <summary>
        /// Converts the day into its result form: the budget and used minutes, the route, one visit
        /// per assigned shop and the tour's protection radii that are active on this day.
        /// </summary>
        internal AlgorithmTourDay ToResult(AlgorithmResult parent)
        {
            var result = new AlgorithmTourDay
            {
                Parent = parent,
                TourId = IntermediateTour.TourId,
                StartingpointId = IntermediateTour.StartingpointId,
                DayNumber = DayNumber,
                MinutesMax = MaxMinutes,
                MinutesUsed = UsedMinutes,
                Route = this.Route,
            };
            result.ShopVisits.AddRange(this.IntermediateShops.Select(s => new AlgorithmShopVisit
            {
                Parent = parent,
                ShopId = s.ShopId,
                TourId = (TourplannerTourIdentifier)(s.VisitIntermediateTour?.TourId ?? 0),
                StartingpointId = (TourplannerStartingpointIdentifier)(s.VisitIntermediateTour?.StartingpointId ?? 0),
                DayNumber = s.VisitDayNumber,
                TimeFrom = s.VisitTimeFrom,
                TimeTo = s.VisitTimeTo,
            }));
            // Radii come from the whole tour and are filtered to those active on this day.
            result.ProtectionRadii.AddRange(this.IntermediateTour.ProtectionRadii.Where(o => o.IsActive(this.DayNumber)).Select(o => o.ToResult()));
            return result;
        }

        public override string ToString() => $"{DayNumber} von {IntermediateTour}";
    }


    /// <summary>
    /// Reports progress through the static ProgressChanged delegate. An instance created with
    /// blockOthers silences every other instance until it is disposed.
    /// </summary>
    public class ProgressInfo : IDisposable
    {
        #region Types
        public struct ProgressArgs
        {
            public bool   busy;
            public double max;
            public double min;
            public double value;
            public string text;
            public int    thread;
        }
        #endregion
        #region Events
        /// <summary>
        /// Shared by all instances. Each notification carries the sender's thread number, so
        /// listeners can tell the senders apart.
        /// </summary>
        public static Action<ProgressArgs> ProgressChanged;
        #endregion
        public static ProgressInfo Create(int thread = 0, bool blockOthers = false) => new ProgressInfo(thread, blockOthers);
        #region ctor
        /// <summary>
        /// Announces itself immediately with busy set, so listeners see a start before any value
        /// changes.
        /// </summary>
        public ProgressInfo(int thread, bool blockOthers)
        {
            _thread = thread;
            if (blockOthers)
            {
                // A later blocking instance replaces an earlier one as the only reporter.
                othersAreBlocked = this;
            }
            update();
        }
        #endregion
        #region IDisposable Support
        /// <summary>
        /// Releases the block only if this instance holds it, then sends a final notification with
        /// busy cleared.
        /// </summary>
        public void Dispose()
        {
            if (othersAreBlocked == this)
            {
                othersAreBlocked = null;
            }
            _busy = false;
            update();
        }
        #endregion
        #region Values
        private readonly int _thread;
        private double _min              = 0;
        private  double _val               = 0;
        private  string _text              = null;
        private  bool   _busy              = true;
        private  double _max               = 1;

        private static ProgressInfo othersAreBlocked;
        #endregion
        #region Props
        /// <summary>
        /// Max and Min change silently. The next Value or Text change carries them to listeners.
        /// </summary>
        public  double Max
        {
            get => _max;
            set => _max = value;
        }
        public  double Min
        {
            get => _min;
            set => _min = value;
        }
        public  double Value
        {
            get => _val;
            set
            {
                // Setting an equal value sends nothing.
                if (_val != value)
                {
                    _val = value;
                    update();
                }
            }
        }
        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    _text = value;
                    update();
                }
            }
        }
        #endregion
        #region internals
        /// <summary>
        /// Sends a fresh snapshot of all fields with each notification. Notifications are dropped
        /// while another instance holds the block.
        /// </summary>
        private void update()
        {
            if ((othersAreBlocked != null) && (othersAreBlocked != this))
            {
                return;
            }

            ProgressChanged?.Invoke(new ProgressArgs
            {
                busy = _busy, max = _max, min = _min, value = _val, text = _text, thread = this._thread
            });
        }
        #endregion
    }

    public static class Routes
    {
        /// <summary>
        /// Orders the shops greedily: starting from home, it repeatedly moves to the remaining shop
        /// with the smallest SquareDistance to the current point. Steps carry zero times, and the
        /// path does not return home. With no shops, the result has no steps.
        /// </summary>
        public static Result FindBestRoute(RolloutStartingpoint tour, ImmutableArray<ShopModel> shops)
        {
            var result_route = new List<RouteStep>();
            var result_locations = new List<GeographicCoordinates>();
            var loc_home = tour.HomeLocation;
            result_locations.Add(loc_home);
            // Removing each chosen shop from the set means every entry is visited once, and
            // entries that compare equal collapse into one.
            var loc_shops = new HashSet<ShopModel>(shops);
            var loc_current = loc_home;

            while (loc_shops.Count > 0)
            {
                var new_loc = loc_shops.MinBy(s => s.Location.SquareDistance(loc_current));
                loc_shops.Remove(new_loc);
                var new_point = new_loc.Location;
                result_locations.Add(new_point);
                result_route.Add(new RouteStep(loc_current, MinutesInterval.ZERO, new_point, MinutesInterval.ZERO));
                loc_current = new_point;
            }

            return new Result
            {
                Steps = result_route.ToImmutableArray(),
            };
        }

        [JsonObject(MemberSerialization.OptIn)]
        public sealed class Result
        {
            [JsonProperty("route_steps")]
            public ImmutableArray<RouteStep> Steps;
            public Distance DistanceTotal => (Steps.Length > 0) ? Steps.Sum(s => s.Distance) : Distance.ZERO;
            /// <summary>
            /// Returns a new instance on each access, so callers never share one.
            /// </summary>
            public static Result EMPTY => new Result
            {
                Steps = ImmutableArray<RouteStep>.Empty,
            };
        }

        public struct RouteStep
        {
            [JsonProperty("step_start_location")]
            public GeographicCoordinates StartLocation;
            [JsonProperty("step_start_time")]
            public MinutesInterval StartTime;
            [JsonProperty("step_stop_location")]
            public GeographicCoordinates StopLocation;
            [JsonProperty("step_stop_time")]
            public MinutesInterval StopTime;
            [JsonProperty("step_distance")]
            public Distance Distance;

            /// <summary>
            /// The distance is computed once, from the two locations, at construction.
            /// </summary>
            public RouteStep(GeographicCoordinates startLocation, MinutesInterval startTime, GeographicCoordinates stopLocation, MinutesInterval stopTime)
            {
                this.StartLocation = startLocation;
                this.StartTime = startTime;
                this.StopLocation = stopLocation;
                this.StopTime = stopTime;
                this.Distance = startLocation.Distance(stopLocation);
            }
        }

        /// <summary>
        /// Collects consecutive route steps, starting from the location given at construction.
        /// </summary>
        public sealed class RouteBuilder
        {
            private readonly List<GeographicCoordinates> Locations = new List<GeographicCoordinates>();
            private readonly List<RouteStep> Steps = new List<RouteStep>();

            public RouteBuilder(GeographicCoordinates startLocation)
            {
                this.Locations.Add(startLocation);
            }

            /// <summary>
            /// Adds a step from the last recorded location to c, with previousTime as departure and
            /// time as arrival. When c equals the last location nothing is recorded, so zero-length
            /// steps never appear.
            /// </summary>
            public void Add(GeographicCoordinates c, MinutesInterval previousTime, MinutesInterval time)
            {
                var current = Locations.Last();
                if (c != current)
                {
                    this.Locations.Add(c);
                    this.Steps.Add(new RouteStep(current, previousTime, c, time));
                }
            }

            public Result BuildRoute()
            {
                // Return copy!
                return new Result
                {
                    Steps = Steps.ToImmutableArray(),
                };
            }
        }
    }

    public class Settings
    {
    }

    /// <summary>
    /// Holds one postal code with its integer form, the place name, a cleaned form of that name and
    /// the coordinates.
    /// </summary>
    public sealed class Zip
    {
        public readonly string ZipAsString;
        public readonly int ZipAsInteger;
        public readonly string CityName;
        public readonly string CityNameClean;
        public readonly GeographicCoordinates Coordinates;

        public Zip(string zip, string city_name, GeographicCoordinates coordinates)
        {
            this.ZipAsString = zip;
            this.ZipAsInteger = zip.ToInteger();
            this.CityName = city_name;
            // The ?? keeps CityNameClean non-null even when cleaning yields null.
            this.CityNameClean = Framework.UserNameExtensions.GetCleanUserName(city_name) ?? string.Empty;
            this.Coordinates = coordinates;
        }
    }
}
