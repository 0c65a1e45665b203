/*
 * Scores a result's total used minutes against a stored baseline for the same operation group,
 * starting-point count, shop count and PrioGroupMax. Lower is better, and 1 equals the baseline.
 */
using ALVITIA.Standard;

namespace ALVITIA.Retail.Tourplanner.Algorithm.Rules {
	public class Rule_MinimalTime : Rule {
		public string? FirstTotalTimeKey = null;
		public MinutesInterval FirstTotalTime = MinutesInterval.ZERO;


		public Rule_MinimalTime() { Description = "Minimale Zeit"; }

		public override void IntermediateSave() {}
		/// <summary>
		/// Clearing the cached baseline makes the next Evaluate load it again from settings.
		/// </summary>
		public override void IntermediateReset() { this.FirstTotalTime = MinutesInterval.ZERO; }

		public override double Evaluate(ALVITIA.Models.TourplannerContext context, AlgorithmResult algorithm_result) {
			if (algorithm_result == null) {
				return 0;
			}
			if (context == null) {
				return 0;
			}
			MinutesInterval time_total = MinutesInterval.ZERO;
			foreach (AlgorithmTourDay day_plan in algorithm_result.TourDays) {
				time_total += day_plan.MinutesUsed;
			}
			if (time_total.Minutes == 0) {
				return 0;
			}
			string key = $"dk.tourplanner.rules.minimaltime.maxtotaltime[operation_group_name=\"{context.Rollout.OperationGroup.operation_group_name}\"][startingpoint_count={context.Rollout.Startingpoints.Count}][shop_count={context.Rollout.ShopCount}][prio_group_max={RuleSettings.PrioGroupMax}]";
			// The baseline is fetched once. If the key has no stored value, the current total is
			// stored, so that first call returns 1. With a 600 minute baseline, 450 minutes scores
			// 0.75.
			if (this.FirstTotalTime.IsNull()) {
				this.FirstTotalTimeKey = key;
				this.FirstTotalTime = MinutesInterval.FromMinutes(context.Rollout.Wrapper.Settings().GetOrEnsureExists(key, () => (SettingsValue)time_total.Minutes, new SettingsStorageParameters { Priority = SettingsPriority.DEFAULT, Storage = SettingsStorage.DATABASE }));
			}
			Fraction<MinutesInterval, MinutesInterval> fraction = time_total / this.FirstTotalTime;
			return fraction.Value;
		}
	}
}
