/*
 * Mutable working model that the tour planner builds from a TourplannerContext rollout and later
 * flattens into an AlgorithmResult. IntermediateOutput creates one IntermediateTeam per raw team,
 * one IntermediateTour per valid starting point and one IntermediateShop per shop, and all of them
 * share one IntermediateLogCollection. Tours create their IntermediateTourDay objects lazily
 * through GetDay. Protection radii added to a tour are also indexed under each day they cover in
 * the output's ProtectionRadiiByDay. Construction order matters: teams must exist before tours,
 * because each tour looks up its team by name.
 */
using ALVITIA.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;

namespace ALVITIA.Retail.Tourplanner.Algorithm
{
    /// <summary>
    /// Planning window as two day numbers, serialized as min and max.
    /// </summary>
    public struct DayRange
    {
        [JsonProperty( "min" )]
        public DayNumber Min { get; set; }

        [JsonProperty( "max" )]
        public DayNumber Max { get; set; }

        public DayRange( DayNumber min, DayNumber max )
        {
            // Before C# 11 a struct constructor must definitely assign every field before property
            // setters run on this; resetting to default covers the auto-property backing fields.
            this = default;

            Min = min;
            Max = max;
        }
    }

    [JsonObject( MemberSerialization.OptOut )]
    public class IntermediateLogCollection
    {
        [JsonProperty( "messages" )]
        public List<IntermediateLogMessage> Logs = new List<IntermediateLogMessage>();

        /// <summary>
        /// Last id handed out; Add pre-increments it, so the first message gets 1 and the second
        /// gets 2.
        /// </summary>
        public long max_id = 0;

        /// <summary>
        /// tour and day are optional; passing null leaves the matching titles empty in the message.
        /// </summary>
        public void Add( string message, IntermediateTour tour = null, IntermediateTourDay day = null )
        {
            Logs.Add( new IntermediateLogMessage( message, tour, day, ++max_id ) );
        }
    }

    [JsonObject( MemberSerialization.OptOut )]
    public struct IntermediateLogMessage
    {
        public readonly long id;

        [DisplayName( "ID" )]
        public string _ID => id.ToString();

        [DisplayName( "Tag" )]
        public string _Day => DayTitle ?? string.Empty;
        public readonly string DayTitle;

        [DisplayName( "Tour" )]
        public string _Tour => TourTitle ?? string.Empty;
        public readonly string TourTitle;

        [DisplayName( "Team" )]
        public string _Team => TeamTitle ?? string.Empty;
        public readonly string TeamTitle;

        [DisplayName( "Message" )]
        public string _Message => Message ?? string.Empty;
        public readonly string Message;

        public IntermediateLogMessage( string message, IntermediateTour tour, IntermediateTourDay day, long id )
        {
            this.id = id;
            Message = message;
            // A null day or tour, or a tour without a team name, yields empty strings here, so
            // only Message can end up null, which _Message covers.
            DayTitle = day?.DayNumber.Value.ToString() ?? string.Empty;
            TourTitle = tour?.TourTitle.Text ?? string.Empty;
            TeamTitle = tour?.TeamName ?? string.Empty;
        }
    }

    [JsonObject( MemberSerialization.OptOut )]
    public sealed class IntermediateOutput
    {
        public readonly TourplannerContext Context;
        public readonly IntermediateLogCollection Logs;
        public readonly DayRange DayRange;

        /// <summary>
        /// ToResult converts every entry in list order through
        /// IntermediatePrioTooLateRadius.ToResult.
        /// </summary>
        public readonly List<IntermediatePrioTooLateRadius> PrioTooLateRadii = new List<IntermediatePrioTooLateRadius>();
        public readonly System.Collections.Immutable.ImmutableArray<IntermediateTeam> IntermediateTeams;
        public readonly System.Collections.Immutable.ImmutableArray<IntermediateShop> IntermediateShops;
        public readonly System.Collections.Immutable.ImmutableArray<IntermediateTour> IntermediateTours;
        /// <summary>
        /// Maps a day number to every protection radius covering that day;
        /// IntermediateTour.AddProtectionRadius creates a day's list on first use and appends to it
        /// afterwards.
        /// </summary>
        public readonly Dictionary<DayNumber, List<IntermediateProtectionRadius>> ProtectionRadiiByDay = new Dictionary<DayNumber, List<IntermediateProtectionRadius>>();

        public IntermediateOutput( TourplannerContext context, IntermediateLogCollection logs, DayRange day_range )
        {
            Context = context;
            Logs = logs;
            DayRange = day_range;
            // Teams are built first because each IntermediateTour constructor searches
            // output.IntermediateTeams, which is already assigned when this is passed in on the
            // next line; shops get no output reference at all.
            IntermediateTeams = context.Rollout.Teams.EnumerateRaw().Select( t => new IntermediateTeam( context, this, t, logs ) ).ToImmutableArray();
            IntermediateTours = context.Rollout.Startingpoints.EnumerateValid().Select( t => new IntermediateTour( context, this, t, logs ) ).ToImmutableArray();
            IntermediateShops = context.Rollout.Shops.Select( s => new IntermediateShop( context, s, logs ) ).ToImmutableArray();
        }

        public AlgorithmResult ToResult()
        {
            // The result shares this same log collection object.
            var results = new AlgorithmResult() { Logs = Logs, DayRange = this.DayRange };
            results.PrioTooLateRadii.AddRange( PrioTooLateRadii.Select( o => o.ToResult() ) );
            foreach( var tour in IntermediateTours )
            {
                foreach( var tour_day in tour.TourDays )
                {
                    foreach( var shop in tour_day.IntermediateShops )
                    {
                        // Keyed by shop id, so a shop listed in several tour days keeps the last
                        // one seen in tour-then-day order; for example, a shop on tour A day 3 and
                        // on tour B day 5 ends up assigned to tour B.
                        results.Assignments[shop.ShopId] = new SerializableShopAssignment()
                        {
                            ShopId = shop.ShopId,
                            TourId = tour.TourId,
                            StartingpointId = tour.StartingpointId
                        };
                    }
                    // Each day is converted after its shops have been written to Assignments, and
                    // it receives the result under construction.
                    results.TourDays.Add( tour_day.ToResult( results ) );
                }
            }
            return results;
        }
    }

    [JsonObject( MemberSerialization.OptOut )]
    public class IntermediatePrioTooLateRadius
    {
        /// <summary>
        /// Static counter shared by every instance in the process, so ids keep rising across
        /// planning runs.
        /// </summary>
        private static long max_id = 0;
        public readonly long id;
        public readonly GeographicCoordinates Center;
        public readonly Distance Radius;
        public readonly int PrioGroup;
        public readonly int CountShops;

        public IntermediatePrioTooLateRadius( GeographicCoordinates center, Distance radius, int prio_group, int count_shops )
        {
            id = ++max_id;
            Center = center;
            Radius = radius;
            PrioGroup = prio_group;
            CountShops = count_shops;
        }

        /// <summary>
        /// Copies every field except id into the serializable form.
        /// </summary>
        public AlgorithmPrioTooLateRadius ToResult()
        {
            return new AlgorithmPrioTooLateRadius()
            {
                Center = Center,
                Radius = Radius,
                PrioGroup = PrioGroup,
                CountShops = CountShops
            };
        }
    }

    [JsonObject( MemberSerialization.OptOut )]
    public sealed class IntermediateProtectionRadius
    {
        /// <summary>
        /// Kept separate from the counter in IntermediatePrioTooLateRadius, so a protection radius
        /// and a prio radius can carry the same id.
        /// </summary>
        private static long max_id = 0;
        public readonly long id;
        public readonly IntermediateTour IntermediateTour;
        public readonly GeographicCoordinates Center;
        public readonly Distance Radius;
        /// <summary>
        /// radius.Meters^2
        /// </summary>
        public readonly double RadiusMetersSquared;
        public readonly DayNumber DayNumberCreated;
        public readonly DayNumber DayNumberMax;

        public IntermediateProtectionRadius( IntermediateTour tour, GeographicCoordinates center, Distance radius, DayNumber dayNumberCreated, DayNumber dayNumberMax )
        {
            id = ++max_id;
            IntermediateTour = tour;
            Center = center;
            Radius = radius;
            // Squared once here so ContainsPoint can compare against SquareDistance without a
            // square root; a 500 m radius stores 250000.
            RadiusMetersSquared = radius.Meters * radius.Meters;
            DayNumberCreated = dayNumberCreated;
            DayNumberMax = dayNumberMax;
        }

        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining )]
        public bool ContainsPoint( GeographicCoordinates loc, DayNumber dayNumberCurrent )
        {
            // The day window is tested first, so the distance is only computed for radii active on
            // dayNumberCurrent; both day bounds are inclusive.
            return dayNumberCurrent <= DayNumberMax
                && dayNumberCurrent >= DayNumberCreated
                && loc.SquareDistance( Center ) <= RadiusMetersSquared;
        }

        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining )]
        public bool IsActive( DayNumber dayNumberCurrent )
        {
            return dayNumberCurrent <= DayNumberMax
                && dayNumberCurrent >= DayNumberCreated;
        }

        public AlgorithmProtectionRadius ToResult()
        {
            return new AlgorithmProtectionRadius()
            {
                TourId = (TourplannerTourIdentifier)( IntermediateTour?.TourId ?? 0 ),
                StartingpointId = (TourplannerStartingpointIdentifier)( IntermediateTour?.StartingpointId ?? 0 ),
                Center = Center,
                Radius = Radius,
                DayNumberCreated = DayNumberCreated,
                DayNumberMax = DayNumberMax,
            };
        }
    }

    [JsonObject( MemberSerialization.OptOut )]
    public class IntermediateShop
    {
        #region attributes

        private readonly TourplannerContext Context;
        private readonly IntermediateLogCollection Logs;

        public readonly MinutesInterval WorktimePlanned;

        /// <summary>
        /// Set only when the shop's assignment has a tour in Locked mode; otherwise it keeps its
        /// default value.
        /// </summary>
        public readonly TourplannerTourIdentifier HardcodedTourId;

        /// <summary>
        /// ShopIdentifier
        /// </summary>
        public readonly ShopIdentifier ShopId;

        public readonly int shop_prio_group;
        public readonly string shop_ext_id1;
        public readonly GeographicCoordinates Location;
        public readonly double Density;
        public System.Collections.Immutable.ImmutableArray<TeamName> OperationTeams;

        /// <summary>
        /// Starts null; MapColor falls back to Color.Default while no tour is set.
        /// </summary>
        public IntermediateTour VisitIntermediateTour;

        public DayNumber VisitDayNumber;

        public MinutesInterval VisitTimeFrom { get; set; }

        public MinutesInterval VisitTimeTo { get; set; }

        public Xamarin.Forms.Color MapColor => VisitIntermediateTour?.MapColor ?? Xamarin.Forms.Color.Default;

        #endregion

        #region methods

        public IntermediateShop( TourplannerContext context, RolloutShop shop, IntermediateLogCollection logs )
        {
            if( shop == null )
            {
                throw new ArgumentNullException( nameof( shop ) );
            }

            Context = context ?? throw new ArgumentNullException( nameof( context ) );
            Logs = logs ?? throw new ArgumentNullException( nameof( logs ) );
            WorktimePlanned = new MinutesInterval( (long)shop.WorktimePlanned );
            ShopId = shop.shop_id;
            // The prio group comes from Rules.RuleSettings applied to the whole shop, not from a
            // single shop field.
            shop_prio_group = Rules.RuleSettings.GetPrioGroup( shop );
            shop_ext_id1 = shop.shop_ext_id1;
            Location = shop.Location;
            Density = shop.Density;
            OperationTeams = shop.OperationTeams;

            ShopAssignment assignment = shop.GetShopAssignment();
            // Preferred and None store nothing, and neither does an assignment without a tour.
            if( assignment.HasTour )
            {
                switch( assignment.Mode )
                {
                    case ShopAssignmentMode.Locked:
                        HardcodedTourId = assignment.TourId;
                        break;
                    case ShopAssignmentMode.Preferred:
                        break;
                    case ShopAssignmentMode.None:
                        break;
                }
            }
        }
        public bool MatchesRolloutTeam( IntermediateTeam team )
        {
            // A null team, or a team with a null or empty name, matches every shop.
            if( team == null )
            {
                return true;
            }

            if( String.IsNullOrEmpty( team.Name ) )
            {
                return true;
            }

            // Otherwise a shop matches when any operation team has an empty name or is a prefix of
            // the team name: operation team "North" matches team "North-2" but not team "Nor". An
            // empty OperationTeams matches nothing.
            return OperationTeams.Any( ot => string.IsNullOrEmpty( ot.Name ) || team.Name.StartsWith( ot.Name ) );
        }

        public override string ToString()
        {
            // Falls back to the literal text when shop_ext_id1 is null or when NullIfEmpty returns
            // null for it.
            return "Shop " + ( shop_ext_id1?.NullIfEmpty() ?? "unbekannt" );
        }

        #endregion
    }

    [JsonObject( MemberSerialization.OptOut )]
    public class IntermediateTeam
    {
        #region attributes

        private readonly TourplannerContext Context;
        private readonly IntermediateOutput Output;
        private readonly IntermediateLogCollection Logs;

        public readonly string Name;
        public readonly int AlgoPass;

        #endregion

        #region methods

        public IntermediateTeam( TourplannerContext context, IntermediateOutput output, RolloutTeam team, IntermediateLogCollection logs )
        {
            Context = context ?? throw new ArgumentNullException( nameof( context ) );
            Output = output ?? throw new ArgumentNullException( nameof( output ) );
            Logs = logs ?? throw new ArgumentNullException( nameof( logs ) );
            Name = team.NameAsString;
            AlgoPass = team.GetAlgoPass();
        }

        #endregion
    }

    [JsonObject( MemberSerialization.OptOut )]
    public class IntermediateTour
    {
        #region attributes

        private readonly TourplannerContext Context;
        private readonly IntermediateOutput Output;
        private readonly IntermediateLogCollection Logs;

        public readonly TourplannerStartingpointIdentifier StartingpointId;

        public readonly TourplannerTourIdentifier TourId;
        public readonly TourTitle TourTitle;
        public readonly bool IsLocked;
        public readonly GeographicCoordinates HomeLocation;
        public readonly bool DrivesHome;
        public readonly Distance HomeRadius;
        public readonly DayNumber DayStart;
        public readonly DayNumber DayStop;
        public readonly IntermediateTeam IntermediateTeam;
        public readonly string TeamName;

        public readonly List<IntermediateShop> IntermediateShops = new List<IntermediateShop>();

        public readonly List<IntermediateTourDay> TourDays = new List<IntermediateTourDay>();

        public readonly List<IntermediateProtectionRadius> ProtectionRadii = new List<IntermediateProtectionRadius>();

        public readonly Xamarin.Forms.Color MapColor;

        /// <summary>
        /// Morning start positions per day, recorded by SetHomeLocationAtMorning and read only when
        /// DrivesHome is false.
        /// </summary>
        private readonly Dictionary<DayNumber, GeographicCoordinates?> _homeLocationByDay = new Dictionary<DayNumber, GeographicCoordinates?>();

        #endregion

        #region methods

        public IntermediateTour( TourplannerContext context, IntermediateOutput output, RolloutStartingpoint startingpoint, IntermediateLogCollection logs )
        {
            if( startingpoint == null )
            {
                throw new ArgumentNullException( nameof( startingpoint ) );
            }

            Context = context ?? throw new ArgumentNullException( nameof( context ) );
            Output = output ?? throw new ArgumentNullException( nameof( output ) );
            Logs = logs ?? throw new ArgumentNullException( nameof( logs ) );
            // A starting point whose GetTour returns null is rejected, with the exception naming
            // tour.
            RolloutTour tour = startingpoint.GetTour() ?? throw new ArgumentNullException( nameof( tour ) );
            StartingpointId = startingpoint.startingpoint_id;
            TourId = startingpoint.tour_id;
            TourTitle = tour.Title;
            IsLocked = startingpoint.IsLocked;
            HomeLocation = startingpoint.HomeLocation;
            DrivesHome = startingpoint.DrivesHome;
            HomeRadius = startingpoint.HomeRadius;
            DayStart = startingpoint.DayStart;
            DayStop = startingpoint.DayStop;
            MapColor = tour.GetMapColor();

            // The first team whose Name equals the tour's team name is used; if none is found,
            // ArgumentNullException is thrown carrying the message text.
            IntermediateTeam = output.IntermediateTeams.FirstOrDefault( team => team.Name == tour.TeamNameAsString )
                ?? throw new ArgumentNullException( $"Team {tour.Team?.NameAsString} of Tour {tour} could not be found." );
            TeamName = IntermediateTeam.Name;
        }

        public GeographicCoordinates GetHomeLocationAtMorning( DayNumber day )
        {
            // With DrivesHome set, every day starts at HomeLocation and any stored per-day value
            // is ignored.
            if( DrivesHome )
            {
                return HomeLocation;
            }

            // Otherwise a stored value for that day wins, and a missing or null entry falls back
            // to HomeLocation: with day 4 stored and day 5 not, day 5 starts at HomeLocation.
            return _homeLocationByDay.TryGetValue( day, out var val ) && val.HasValue ? val.Value : HomeLocation;
        }

        public void SetHomeLocationAtMorning( DayNumber day, GeographicCoordinates value )
        {
            // Overwrites any earlier value for the day. GetDay reads this only when it first
            // creates that day, so it must be set beforehand to change that day's start.
            _homeLocationByDay[day] = value;
        }

        public bool HasDay( DayNumber dayNumber )
        {
            // Inclusive on both ends: DayStart 1 and DayStop 5 cover days 1 to 5.
            return DayStart <= dayNumber && dayNumber <= DayStop;
        }

        public IntermediateTourDay GetDay( DayNumber dayNumber )
        {
            // Linear search for the first day with that number. A missing day is created for any
            // number, whether or not HasDay covers it, then appended to TourDays and logged.
            var day = TourDays.FirstOrDefault( d => d.DayNumber == dayNumber );
            if( day == null )
            {
                var start = GetHomeLocationAtMorning( dayNumber );
                day = new IntermediateTourDay( Context, Output, dayNumber, this, start, Logs );
                TourDays.Add( day );
                Logs.Add( $"Erstelle {dayNumber} von {this}" );
            }

            return day;
        }

        public override string ToString()
        {
            // Also used for the GetDay log line, which interpolates this.
            return $"{TourTitle} ({TeamName})";
        }

        internal void AddProtectionRadius( IntermediateProtectionRadius protectionRadius )
        {
            ProtectionRadii.Add( protectionRadius );
            // Registers the radius on every day from created to max inclusive: created 3 and max 5
            // adds it to the lists for days 3, 4 and 5. If created is after max, nothing is
            // indexed, but the radius stays in ProtectionRadii.
            for( DayNumber d = protectionRadius.DayNumberCreated; d <= protectionRadius.DayNumberMax; d += 1 )
            {
                if( Output.ProtectionRadiiByDay.TryGetValue( d, out var val ) )
                {
                    val.Add( protectionRadius );
                }
                else
                {
                    // The first radius for a day creates that day's list in the shared output
                    // index.
                    val = new List<IntermediateProtectionRadius>() { protectionRadius };
                    Output.ProtectionRadiiByDay[d] = val;
                }
            }
        }

        #endregion
    }
}
