/*
 * Runs a randomized search for a tour plan. Each iteration draws random variables, greedily
 * assigns shops to tour days, scores the plan with Evaluation, and keeps the best-scoring result.
 * Start allows one run at a time. It starts worker tasks that share an iteration counter and the
 * best result under a single lock. Every result goes out through AfterIterationCommand and the
 * final best through DoneCommand. Outside code can steer a running search through the static
 * ForceStop and ForceSendBestResult flags and through the rules-changed callback.
 */
#region Using Directives

using ALVITIA;
using ALVITIA.Expressions;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Retail.Tourplanner.Algorithm.Rules;
using ALVITIA.Retail.Tourplanner.Algorithm.Variables;
using static ALVITIA.Retail.Tourplanner.Algorithm.Routes;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

#endregion

namespace ALVITIA.Retail.Tourplanner.Algorithm
{
    /// <summary>
    /// Instances come only from Create; callers hook AfterIterationCommand and DoneCommand before
    /// calling Start.
    /// </summary>
    public class Algo
    {
        /// <summary>
        /// Shared read source for every iteration; each iteration builds its own IntermediateOutput
        /// from it.
        /// </summary>
        private readonly TourplannerContext _context;
        private readonly Action _onStarted;
        private readonly Action _onStopped;
        /// <summary>
        /// Guarded by _start_lock; true while a run is in progress so a second Start call returns
        /// at once.
        /// </summary>
        private bool _is_started = false;

        /// <summary>
        /// Invoked from worker threads for every iteration, with EvaluationType BETTER or WORSE.
        /// </summary>
        public Xamarin.Forms.Command<EvaluationEventArgs> AfterIterationCommand;
        public Xamarin.Forms.Command<EvaluationEventArgs> DoneCommand;

        /// <summary>
        /// Set from Rule.RulesChangedCommand and consumed by the next worker that claims an
        /// iteration.
        /// </summary>
        private bool RulesHaveChanged = false;
        /// <summary>
        /// Static, so it stops every running instance; _start clears it again after all workers
        /// finish.
        /// </summary>
        public static bool ForceStop = false;
        /// <summary>
        /// One-shot request: the next worker to claim an iteration resends the current best and
        /// clears it.
        /// </summary>
        public static bool ForceSendBestResult = false;

        /// <summary>
        /// Returns null and logs an error when the rollout has no starting points or no shops, so
        /// callers must check for null.
        /// </summary>
        public static Algo Create(TourplannerContext context, Action onStarted, Action onStopped)
        {
            if (context.Rollout.Startingpoints.Count == 0)
            {
                Log.Error("cannot start algo: startingpoint count is 0.");
                return null;
            }
            if (context.Rollout.ShopCount == 0)
            {
                Log.Error("cannot start algo: shop count is 0.");
                return null;
            }

            return new Algo(context, onStarted, onStopped);
        }

        private readonly object _start_lock = new object();

        private Algo(TourplannerContext context, Action onStarted, Action onStopped)
        {
            _context = context;
            _onStarted = onStarted;
            _onStopped = onStopped;
        }

        /// <summary>
        /// Null-conditional, so results are dropped when nobody has hooked the command.
        /// </summary>
        private void SendAfterIteration(EvaluationResult result, EvaluationType type)
        {
            AfterIterationCommand?.Execute(new EvaluationEventArgs(result, type));
        }

        /// <summary>
        /// Clears both commands after the final send, so this instance reports nothing more unless
        /// callers hook them again.
        /// </summary>
        private void SendDone(EvaluationResult result)
        {
            DoneCommand?.Execute(new EvaluationEventArgs(result, EvaluationType.FINAL));
            AfterIterationCommand = null;
            DoneCommand = null;
        }

        private void OnRulesChanged()
        {
            RulesHaveChanged = true;
        }

        /// <summary>
        /// Blocks until the whole run ends; exceptions are logged as fatal and not rethrown.
        /// </summary>
        public void Start(IterationCount max_iterations, ThreadCount count_threads)
        {
            try
            {
                lock (_start_lock)
                {
                    // This return leaves Start entirely, so a concurrent caller neither runs the
                    // search nor resets _is_started or invokes _onStopped.
                    if (_is_started) { return; }
                    _is_started = true;
                    _onStarted?.Invoke();
                }

                _start(max_iterations, count_threads);
            }
            catch (Exception e)
            {
                Log.Fatal(e);
            }

            // Reached after a normal end or a caught exception, so _onStopped fires once for every
            // started run.
            lock (_start_lock)
            {
                _is_started = false;
                _onStopped?.Invoke();
            }
        }

        private void _start(IterationCount max_iterations, ThreadCount count_threads)
        {
            // None marks "no best yet"; the first evaluated iteration always replaces it.
            var result_best = EvaluationResult.None;

            Evaluation.IntermediateReset();
            // Routes rule changes to OnRulesChanged only for the duration of this run.
            Rule.RulesChangedCommand = new Xamarin.Forms.Command(OnRulesChanged);

            // Guards last_i, result_best, the force flags and the call to Evaluation shared by all
            // workers.
            object _lock = new object();
            int last_i = 0;

            // Worker loop: claim an iteration index under the lock, build and evaluate a plan
            // outside it, then compare with the best under the lock again.
            async Task RunIterations(ThreadIndex k)
            {
                int i;
                while (true)
                {
                    lock (_lock)
                    {
                        // last_i counts claimed iterations across all workers, so the total across
                        // threads is max_iterations.
                        if (last_i >= (int)max_iterations) { break; }
                        i = last_i++;

                        // After a rules change the best is discarded and this iteration is
                        // labelled 0; last_i keeps counting, so the overall iteration budget is
                        // not restarted.
                        if (RulesHaveChanged)
                        {
                            RulesHaveChanged = false;

                            i = 0;
                            result_best = EvaluationResult.None;
                        }

                        // Checked after last_i was incremented, so a stopped worker has still used
                        // up one index.
                        if (ForceStop) { break; }

                        if (ForceSendBestResult)
                        {
                            ForceSendBestResult = false;
                            SendAfterIteration(result_best, EvaluationType.BETTER);
                        }
                    }

                    // One progress entry per worker thread index.
                    using (var p = ProgressInfo.Create((int)k, false))
                    {
                        VariableCollection v;
                        {
                            v = new VariableCollection();
                            v.MakeRandom();
                        }

                        // Runs outside the lock so workers build plans in parallel; each uses its
                        // own random variables.
                        var result = _startWithParams(_context, p, v);

                        EvaluationType type;
                        EvaluationResult evaluation_result;

                        lock (_lock)
                        {
                            p.Text = $"Iteration {i}";

                            // A clone of the variables is passed, so the evaluation has its own
                            // copy apart from the one used to build the plan.
                            evaluation_result = Evaluation.Evaluate(_context, result, v.Clone(), k);
                            result.Iteration = i;
                            result.IterationsMax = (int)max_iterations;
                            // A missing score is recorded on the plan as 1.
                            result.Score = evaluation_result.Score ?? 1d;

                            // Higher scores win and ties count as worse: with a best of 0.8, a new
                            // 0.9 is BETTER and a new 0.8 is WORSE. A null score on either side
                            // makes the comparison false, so that result is also taken as BETTER.
                            if (result_best.IsNull || !(evaluation_result.Score <= result_best.Score))
                            {
                                result_best = evaluation_result;
                                type = EvaluationType.BETTER;

                                Evaluation.IntermediateSave();
                            }
                            else
                            {
                                type = EvaluationType.WORSE;
                            }
                        }

                        // Sent outside the lock so slow handlers don't block other workers.
                        SendAfterIteration(evaluation_result, type);

                        // Pause between iterations of this worker.
                        await Task.Delay(150);
                    }
                }
            }

            Task StartWorker(int k)
            {
                return Task.Run(async () => await RunIterations((ThreadIndex)k));
            }

            // Blocks the calling thread until every worker has broken out of its loop.
            Task.WaitAll(Enumerable.Range(0, (int)count_threads).Select(StartWorker).ToArray());
            // Reset so the next run is not stopped immediately.
            ForceStop = false;
            Rule.RulesChangedCommand = null;
            SendDone(result_best);
        }

        /// <summary>
        /// Builds one plan. Team algo-pass groups are filled in ascending order and days in
        /// ascending order. Within a day, each open tour day takes one shop per round-robin pass. A
        /// final step marks clusters of priority shops that landed too late in the schedule.
        /// </summary>
        private static AlgorithmResult _startWithParams(TourplannerContext context, ProgressInfo p, VariableCollection v)
        {
            // The planning horizon spans from the earliest valid start day to the latest valid
            // stop day.
            var minDayStart = context.Rollout.Startingpoints.EnumerateValid().Min(t => t.DayStart);
            var maxDayStop = context.Rollout.Startingpoints.EnumerateValid().Max(t => t.DayStop);

            IntermediateLogCollection logSettings = new IntermediateLogCollection();

            IntermediateOutput output = new IntermediateOutput(context, logSettings, new DayRange(minDayStart, maxDayStop));

            var intermediate_tours = output.IntermediateTours;
            var intermediate_shops = output.IntermediateShops;
            var intermediate_teams = output.IntermediateTeams;

            // Each shop is in exactly one of these two sets; Assign moves it from unassigned to
            // assigned.
            HashSet<IntermediateShop> shops_unassigned = new HashSet<IntermediateShop>(intermediate_shops);
            HashSet<IntermediateShop> shops_assigned = new HashSet<IntermediateShop>();

            void Assign(IntermediateShop _shop, IntermediateTour _tour, IntermediateTourDay _day)
            {
                _day.AssignShop(_shop, v);
                shops_assigned.Add(_shop);
                shops_unassigned.Remove(_shop);
            }
            // END Assign

            var multiplier = (intermediate_shops.Length.Clamp(500, 5000) / 500d);
            // The multiplier grows with shop count: 1200 shops give 1200/500 = 2.4, so a
            // UseNearestNShops of 5 becomes round(12) = 12. Below 500 shops it stays 1 and above
            // 5000 it is capped at 10.
            int useNearestN = (int)Math.Round(v.UseNearestNShops.Value * multiplier);
            // The variable is in kilometres; 2.5 becomes 2500 m.
            var useWithinNKM = Distance.FromMeters((long)(1000d * v.UseNearestShopsWithinNKilometers.Value));

            p.Max = intermediate_shops.Length;

            var dayMin = output.DayRange.Min;
            var dayMax = output.DayRange.Max;
            // Locked tours are never given new shops.
            var nonLockedTours = intermediate_tours.Where(t => !t.IsLocked).ToImmutableArray();

            // With no teams both bounds are 0, so pass 0 still runs once.
            var min_algo_pass_tour = intermediate_teams.Length == 0 ? 0 : intermediate_teams.Min(t => t.AlgoPass);
            var max_algo_pass_tour = intermediate_teams.Length == 0 ? 0 : intermediate_teams.Max(t => t.AlgoPass);

            for (int team_algo_pass = min_algo_pass_tour; team_algo_pass <= max_algo_pass_tour; team_algo_pass++)
            {
                var nonLockedTours_group = nonLockedTours.Where(t => t.IntermediateTeam.AlgoPass == team_algo_pass).ToImmutableArray();

                for (DayNumber dayNumber = dayMin; dayNumber <= dayMax; dayNumber++)
                {
                    // Tour days of this pass that exist on the current day number.
                    var tourDays =
                        nonLockedTours_group
                            .Where(t => t.HasDay(dayNumber))
                            .Select(t => (tour: t, day: t.GetDay(dayNumber)))
                            .ToImmutableArray();

                    // Loops until every tour day is full or no shop remains; each pass adds at
                    // most one shop per tour day.
                    while (!tourDays.All(e => e.day.IsFull) && shops_unassigned.Count > 0)
                    {
                        foreach (var (tour, day) in tourDays)
                        {
                            if (day.IsFull || shops_unassigned.Count == 0) { continue; }

                            // Refreshes the progress bar each time the assigned count is a
                            // multiple of 250.
                            if (shops_assigned.Count % 250 == 0)
                            {
                                p.Value = shops_assigned.Count;
                            }

                            bool shop_assigned = false;
                            // Tries priority groups from lowest to highest and stops at the first
                            // group that yields an assignment.
                            for (var prio_group = RuleSettings.PrioGroupMin; !shop_assigned && prio_group <= RuleSettings.PrioGroupMax; prio_group++)
                            {
                                IntermediateShop shop_nearest;
                                var tour_drives_home = tour.DrivesHome;

                                // Tours that drive home take only shops of the current priority
                                // group; other tours take any group. Candidates must not be
                                // blocked, must be allowed on the day, and must lie within the
                                // tour's home radius. They are sorted by distance from the day's
                                // current position.
                                var shops_nearby_sorted = shops_unassigned
                                    .Where(s => s.shop_prio_group == prio_group || !tour_drives_home)
                                    .Where(s => !day.IsBlockedByHardcoded(s) && day.IsAllowedToDoShop(s, true) && tour.HomeLocation.Distance(s.Location) < tour.HomeRadius)
                                    .OrderBy(s => day.ComputeDistance(s))
                                    .ToImmutableArray();

                                if (shops_nearby_sorted.Length == 0) { continue; }

                                shop_nearest = shops_nearby_sorted.FirstOrDefault();
                                if (shop_nearest != null)
                                {
                                    // For home-driving tours the pick is randomized among close
                                    // shops instead of always taking the nearest.
                                    if (tour.DrivesHome)
                                    {
                                        // Distance cap: the nearest shop's distance plus the
                                        // random extra range from the variables.
                                        Distance _max_distance = day.ComputeDistance(shop_nearest) + useWithinNKM;

                                        // Window step: with useNearestN 12 the step is 12/5 = 2,
                                        // clamped to 2..10, so windows of 2, 4, …, 14 nearest
                                        // shops are tried.
                                        var num = NumericExtensions.Clamp(useNearestN / 5, 2, 10);

                                        for (int n = num; n <= useNearestN + num; n += num)
                                        {
                                            var shops_within_n_nearest =
                                                RandomExtensions.Shuffle(
                                                    shops_nearby_sorted
                                                        .Where(s => day.ComputeDistance(s) < _max_distance)
                                                        .Take(n)
                                                        .ToImmutableArray());

                                            // Within each shuffled window, takes the first shop
                                            // the day can fit; a larger window is tried only when
                                            // none fits.
                                            shop_nearest = shops_within_n_nearest.FirstOrDefault(s => day.CanDoShop(s, false));
                                            if (shop_nearest != null) { break; }
                                        }
                                    }
                                    else
                                    {
                                        // Other tours keep the nearest shop unless the draw
                                        // exceeds 95; then a random one of the three nearest that
                                        // fits is used.
                                        if (RandomGenerator.Next(0, 100) > 95)
                                        {
                                            var shops_thirds = RandomExtensions.Shuffle(shops_nearby_sorted.Take(3)).ToImmutableArray();
                                            shop_nearest = shops_thirds.FirstOrDefault(s => day.CanDoShop(s, false)) ?? shop_nearest;
                                        }
                                    }

                                    var tourDays_others = tourDays.Where(e => e.tour != tour).Select(e => e.day);

                                    // If another tour day of the same day number protects the
                                    // chosen shop, the first shop in distance order that is
                                    // unprotected and fits is used, or none.
                                    if (day.IsProtectedByOthers(shop_nearest, tourDays_others))
                                    {
                                        shop_nearest = null;
                                        foreach (var shop in shops_nearby_sorted.Where(s => s != shop_nearest))
                                        {
                                            if (!day.IsProtectedByOthers(shop, tourDays_others) && day.CanDoShop(shop, false))
                                            {
                                                shop_nearest = shop;
                                                break;
                                            }
                                        }
                                    }

                                    // Final check with the stricter flag before the shop is
                                    // committed.
                                    if (day.CanDoShop(shop_nearest, true))
                                    {
                                        Assign(shop_nearest, tour, day);
                                        shop_assigned = true;
                                        break;
                                    }
                                }
                            }

                            // When no priority group gave this day a shop, DriveHome is called on
                            // it.
                            if (shop_assigned == false)
                            {
                                day.DriveHome();
                            }
                        }
                    }

                    // Days left unfilled when shops ran out also get DriveHome.
                    foreach (var (_, day) in tourDays)
                    {
                        if (day.IsFull == false)
                        {
                            day.DriveHome();
                        }
                    }
                }
            }

            // The lateness check runs only when more than one priority group exists.
            if (RuleSettings.PrioGroupMin != RuleSettings.PrioGroupMax)
            {
                for (int prio_group = RuleSettings.PrioGroupMin; prio_group <= RuleSettings.PrioGroupMax; prio_group++)
                {

                    var shops_in_group = output.IntermediateShops.Where(s => s.shop_prio_group == prio_group).ToImmutableArray();
                    var shops_in_group_locations = shops_in_group.Select(s => s.Location).ToImmutableHashSet();

                    // Tour days whose routes stop at any location of a shop in this group; shops
                    // are matched by location, not identity.
                    var tuple = output.IntermediateTours.SelectMany(t => t.TourDays)
                        .Where(d => d.Route.Steps
                            .Any(step => shops_in_group_locations.Contains(step.StopLocation)));

                    if (tuple.Any())
                    {
                        var day_latest_for_shops_in_group = tuple.Max(d => d.DayNumber);
                        // Integer division: with a last day number of 30 the threshold is day 10.
                        var day_latest_possible = new DayNumber(output.DayRange.Max.Value / 3);

                        if (day_latest_for_shops_in_group > day_latest_possible)
                        {
                            // Stop locations of this group on days at or after the threshold.
                            var route_steps_too_late =
                                output.IntermediateTours.SelectMany(t => t.TourDays)
                                    .Where(d => d.DayNumber >= day_latest_possible)
                                    .SelectMany(d => d.Route.Steps.Where(step => shops_in_group_locations.Contains(step.StopLocation)))
                                    .Select(step => step.StopLocation)
                                    .ToImmutableHashSet();

                            var shops_too_late = new HashSet<IntermediateShop>(shops_in_group.Where(s => route_steps_too_late.Contains(s.Location)));
                            var max_group_distance = Distance.FromMeters(150_000);

                            // Greedy clustering: take any remaining shop, then gather every other
                            // remaining shop within 150 km of that first shop, not of the cluster
                            // centre.
                            while (shops_too_late.Count > 0)
                            {
                                var group_of_too_late_shops = new List<IntermediateShop>();
                                var first_shop = shops_too_late.FirstOrDefault();

                                group_of_too_late_shops.Add(first_shop);
                                shops_too_late.Remove(first_shop);



                                // Iterates over a snapshot, so removing from shops_too_late inside
                                // the loop is allowed.
                                foreach (var shop_close in shops_too_late.ToImmutableArray())
                                {
                                    if (shop_close.Location.Distance(first_shop.Location) < max_group_distance)
                                    {
                                        group_of_too_late_shops.Add(shop_close);
                                        shops_too_late.Remove(shop_close);
                                    }
                                }


                                GeographicCoordinates center = group_of_too_late_shops.Average(s => s.Location);

                                // The radius is the distance from the centre to the farthest shop
                                // in the cluster, but never less than 10 km.
                                IntermediatePrioTooLateRadius prio_too_late_radius = new IntermediatePrioTooLateRadius(center
                                    , radius: DistanceExtensions.Max((Distance.FromMeters(10_000), group_of_too_late_shops.Max(s => s.Location.Distance(center))))
                                    , prio_group: prio_group
                                    , count_shops: group_of_too_late_shops.Count);

                                output.PrioTooLateRadii.Add(prio_too_late_radius);
                            }
                        }
                    }
                }
            }

            // Converts the filled intermediate structure, including the too-late radii, into the
            // result that the caller evaluates.
            return output.ToResult();
        }
    }
}
