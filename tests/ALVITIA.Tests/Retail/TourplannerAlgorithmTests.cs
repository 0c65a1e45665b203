using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;
using ALVITIA.Retail.Adapters;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Retail.Tourplanner.Algorithm.Rules;
using ALVITIA.Retail.Tourplanner.Models;
using ALVITIA.Retail.Tourplanner.Pages;
using ALVITIA.Retail.Tourplanner.Services.Adapters;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    /// <summary>
    /// The tour planner on a small rollout: one team "NORD" with one tour whose starting point is
    /// in Vienna (two days, shops up to 1000 km around home), shops of one operation with 60 minutes' work each,
    /// and two users.
    /// </summary>
    [Collection("DatabaseTests")]
    public class TourplannerAlgorithmTests
    {
        private static readonly GeographicCoordinates Home = new GeographicCoordinates(48.2082, 16.3738);

        /// <summary>
        /// Rows come from memory (none for a filtered read, whose filter is kept); a save changes
        /// nothing, a new row is not expected.
        /// </summary>
        private sealed class MemorySource : AdapterSource
        {
            public readonly List<IReadOnlyDictionary<string, string>> Filters = new List<IReadOnlyDictionary<string, string>>();

            public MemorySource(Wrapper wrapper) : base(wrapper)
            {
            }

            public override T Insert<T>(ServerIdentifier server_id, AdapterService<T> service) => throw new InvalidOperationException("no new rows in this test");
            public override T Update<T>(ServerIdentifier server_id, AdapterService<T> service, T row) => row;
            public override IReadOnlyList<T> GetBy<T>(ServerIdentifier server_id, AdapterService<T> service, IReadOnlyDictionary<string, string> filter, bool raw)
            {
                Filters.Add(filter);
                return Array.Empty<T>();
            }
            public override IReadOnlyList<T> GetById<T>(ServerIdentifier server_id, AdapterService<T> service, RowIdentifier id, bool raw) => Array.Empty<T>();
        }

        private sealed class TestRollout : Rollout
        {
            public TestRollout(RolloutDefinition definition, TourplannerPlanModel plan, RolloutInput input) : base(definition, plan, _noPreload(), input)
            {
            }

            /// <summary>
            /// The server's bulk lists (PreloadData loads them over the web): here without densities.
            /// </summary>
            internal static PreloadData _noPreload()
            {
                var data = (PreloadData)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(PreloadData));
                typeof(PreloadData).GetField(nameof(PreloadData.Densities)).SetValue(data, ImmutableArray<DensityPoint>.Empty);
                return data;
            }

            public override Rollout Refresh() => this;
        }

        private static async Task<Rollout> _rolloutAsync(params (double lat, double lng)[] shop_locations)
        {
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync("garnobex");
            var server = (ServerIdentifier)1;
            long next_id = 1;
            T row<T>(Func<ModelParameters, T> create) where T : Model
            {
                var model = create(TableInstance.Create(wrapper, server));
                model.id = (RowIdentifier)next_id++;
                return model;
            }

            var source = new MemorySource(wrapper);
            var group = row(p => new OperationGroupModel(p) { operation_group_name = "Test" });
            group.SetService(source.GetService<OperationGroupAdapter>());
            var plan = row(p => new TourplannerPlanModel(p));
            var operation = row(p => new OperationModel(p) { operation_group_id = group.id, operation_team = "NORD", operation_worktime_planned = 60 });
            var team = row(p => new TourplannerTeamModel(p) { tourplanner_team_title = "NORD", tourplanner_team_operation_group_id = group.id });
            var tour = row(p => new TourplannerTourModel(p) { tourplanner_tour_title = "Nord 1", tourplanner_tour_team_name = "NORD", tourplanner_tour_operation_group_id = group.id });
            var startingpoint = row(p => new TourplannerStartingpointModel(p)
            {
                tourplanner_startingpoint_tourplanner_tour_id = tour.id,
                tourplanner_startingpoint_home_location = Home,
                tourplanner_startingpoint_radius = 1_000_000,
                tourplanner_startingpoint_day_start = 0,
                tourplanner_startingpoint_day_count = 2,
                tourplanner_startingpoint_drives_home = 1u,
            });
            var shops = shop_locations.Select(l => row(p => new ShopModel(p) { shop_geo_lat = l.lat, shop_geo_lng = l.lng })).ToImmutableArray();
            var tourplanner_shops = shops.ToImmutableDictionary(s => (ShopIdentifier)s.id, s => row(p => new TourplannerShopModel(p) { tourplanner_shop_shop_id = s.id }));
            var operation_shops = shops.Select(s => row(p => new OperationShopModel(p) { operation_shop_operation_id = operation.id, operation_shop_shop_id = s.id })).ToImmutableArray();

            var input = new RolloutInput(shops, tourplanner_shops, operation_shops, ImmutableArray.Create(operation),
                ImmutableArray.Create(tour), ImmutableArray.Create(startingpoint), ImmutableArray.Create(team),
                ImmutableArray.Create(row(p => new UserModel(p) { user_name = "anna.berger", user_first = "Anna", user_last = "Berger" }), row(p => new UserModel(p) { user_name = "bernd.huber", user_first = "Bernd", user_last = "Huber" })),
                ImmutableArray<StaffUserModel>.Empty, ImmutableArray<DensityPoint>.Empty);
            var rollout = new TestRollout(new RolloutDefinition(group), plan, input);
            rollout.Context = new TourplannerContext(rollout);
            return rollout;
        }

        private static EvaluationResult _run(Rollout rollout)
        {
            // The planner's "Kilometer" preset: distance only, every shop in prio group 0.
            new RuleGroup_Distance().Apply();
            EvaluationResult result = EvaluationResult.None;
            var algo = Algo.Create(rollout.Context, null, null);
            algo.DoneCommand = new Xamarin.Forms.Command<EvaluationEventArgs>(e => result = e.Evaluation_result);
            algo.Start((IterationCount)1, (ThreadCount)1);
            return result;
        }

        [Fact]
        public async Task Algorithm_AssignsNearShopsWithinTheDayBudget_AndLeavesAFarShopOut()
        {
            // Three shops in and around Vienna; one in Innsbruck, 380 km away: driving there and
            // back alone takes more than a working day of 10 hours.
            var rollout = await _rolloutAsync((48.21, 16.37), (48.30, 16.40), (48.15, 16.20), (47.2692, 11.4041));

            var result = _run(rollout).AlgoResult;

            Assert.Equal(3, result.Assignments.Count);
            Assert.DoesNotContain(rollout.Shops.Last().shop_id, result.Assignments.Keys);
            Assert.All(result.TourDays, day => Assert.True(day.MinutesUsed <= day.MinutesMax));
        }

        [Fact]
        public async Task FindBestRoute_VisitsTheNearestShopNext()
        {
            var rollout = await _rolloutAsync();
            var startingpoint = rollout.Startingpoints.EnumerateValid().Single();
            var shop = (Func<double, double, ShopModel>)((lat, lng) => new ShopModel(TableInstance.Create(rollout.Wrapper, (ServerIdentifier)1)) { shop_geo_lat = lat, shop_geo_lng = lng });
            var far = shop(48.60, 16.80);
            var near = shop(48.21, 16.38);
            var middle = shop(48.35, 16.50);

            var route = Routes.FindBestRoute(startingpoint, ImmutableArray.Create(far, near, middle));

            Assert.Equal(Home, route.Steps[0].StartLocation);
            Assert.Equal(new[] { near.Location, middle.Location, far.Location }, route.Steps.Select(s => s.StopLocation));
        }

        /// <summary>
        /// A rollout read from the server for an operation group without operations: with no
        /// shop links there is no shop to read, and no read gets an empty id list.
        /// </summary>
        [Fact]
        public async Task RolloutFromWeb_OfAGroupWithoutOperationsReadsNoShopsByAnEmptyIdList()
        {
            var rollout = await _rolloutAsync();
            var source = (MemorySource)rollout.OperationGroup.GetService().Source;

            var from_web = new RolloutFromWeb(rollout.Definition, rollout.Plan, TestRollout._noPreload());

            Assert.Empty(from_web.Shops);
            Assert.DoesNotContain(source.Filters, f => f.Any(kv => kv.Key.EndsWith("IN (?)") && kv.Value == ""));
        }

        /// <summary>
        /// The shops grid's lock column on a shop the planning put on its tour: a "1" locks it, a
        /// "0" hands it back to the planning.
        /// </summary>
        [Fact]
        public async Task ShopsGridLockColumn_LocksAndUnlocksAShopOnATour()
        {
            var rollout = await _rolloutAsync((48.21, 16.37));
            var shop = rollout.Shops.Single();
            shop.SetShopAssignment(rollout.Tours.EnumerateValid().Single().tour_id, TourplannerStartingpointIdentifier.Invalid, AssignmentSource.ALGO, out _);
            FormsTestPlatform.Init();

            var locks = await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                var lock_cell = new RolloutShopsView(null, null, rollout.Context).Children.OfType<ALVITIA.Forms.DataGridControl>().Single().Rows.GetRows().Single().Cells[3].CellModel;
                return new[] { "1", "0" }.Select(v => { lock_cell.StoreTextByEditor(v); return shop.GetIsHardcodedNullable(); }).ToArray();
            });

            Assert.Equal(new bool?[] { true, false }, locks);
        }

        /// <summary>
        /// The sub-areas grid of a rollout whose operation's shops are visited on days 1 and 3
        /// shows 1 as its first day and 3 as its last.
        /// </summary>
        [Fact]
        public async Task OperationsGrid_ShowsTheFirstAndLastDayOfAnOperation()
        {
            var rollout = await _rolloutAsync((48.21, 16.37), (48.30, 16.40));
            rollout.Shops[0].AlgorithmResult = new AlgorithmResultOfShop(3, 1);
            rollout.Shops[1].AlgorithmResult = new AlgorithmResultOfShop(1, 1);
            FormsTestPlatform.Init();

            var cells = await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
            {
                var grid = new RolloutOperationsView(null, null, rollout.Context).Children.OfType<ALVITIA.Forms.DataGridControl>().Single();
                return grid.Rows.GetRows().Single().Cells.Skip(4).Select(c => c.CellModel.LoadTextForEdit()).ToArray();
            });

            Assert.Equal(new[] { "1", "3" }, cells);
        }

        [Fact]
        public async Task SetUserName_WithoutLettersFindsNoUser()
        {
            var rollout = await _rolloutAsync();
            var tour = rollout.Tours.EnumerateValid().Single();

            Assert.Throws<Exception>(() => tour.SetUserName("4711", TourplannerTourUserKind.Candidate, true));
            Assert.Equal("", tour.GetUserName(TourplannerTourUserKind.Candidate));
            Assert.True(tour.SetUserName("huber", TourplannerTourUserKind.Candidate, true));
            Assert.Equal("bernd.huber", tour.GetUserName(TourplannerTourUserKind.Candidate));
        }
    }
}
