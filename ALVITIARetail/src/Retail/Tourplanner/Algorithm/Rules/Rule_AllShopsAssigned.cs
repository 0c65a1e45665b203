/*
 * Scores unassigned shops as 1 minus the assignment count over the rollout's shop count, so 80 of
 * 100 assigned gives 0.2. A null input gives 0.
 */
namespace ALVITIA.Retail.Tourplanner.Algorithm.Rules {
	public class Rule_AllShopsAssigned : Rule {

		public Rule_AllShopsAssigned() { Description = "Alle Shops haben zugewiesene Touren"; }

		public override double Evaluate(ALVITIA.Models.TourplannerContext context, AlgorithmResult algorithm_result) {
			if (algorithm_result == null) {
				return 0;
			}
			if (context == null) {
				return 0;
			}
			int tot_assigned_shops = algorithm_result.Assignments.Count;
			int total_shop_count = context.Rollout.Shops.Length;
			return 1-((double)tot_assigned_shops / total_shop_count);
		}
	}
}
