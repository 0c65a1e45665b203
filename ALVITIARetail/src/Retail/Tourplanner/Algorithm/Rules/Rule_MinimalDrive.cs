/*
 * Scores a result's total route distance against a stored baseline for the same operation group,
 * starting-point count, shop count and PrioGroupMax. Lower is better, and 1 equals the baseline.
 */
using ALVITIA.Standard;

namespace ALVITIA.Retail.Tourplanner.Algorithm.Rules {
	public class Rule_MinimalDrive : Rule {
		public string? FirstTotalDriveKey = null;
		public Distance FirstTotalDrive = Distance.ZERO;

		public Rule_MinimalDrive() { Description = "Minimale Fahrtstrecke"; }

		public override void IntermediateSave() {}
		/// <summary>
		/// Clearing the cached baseline makes the next Evaluate load it again from settings.
		/// </summary>
		public override void IntermediateReset() { this.FirstTotalDrive = Distance.ZERO; }

		public override double Evaluate(ALVITIA.Models.TourplannerContext context, AlgorithmResult algorithm_result) {
			if (algorithm_result == null) {
				return 0;
			}
			if (context == null) {
				return 0;
			}
			Distance distance_total = Distance.ZERO;
			foreach (AlgorithmTourDay day_plan in algorithm_result.TourDays) {
				distance_total += day_plan.Route.DistanceTotal;
			}
			if (distance_total.IsNull()) {
				return 0;
			}
			string key = $"dk.tourplanner.rules.minimaldrive.maxtotaldrive[operation_group_name=\"{context.Rollout.OperationGroup.operation_group_name}\"][startingpoint_count={context.Rollout.Startingpoints.Count}][shop_count={context.Rollout.ShopCount}][prio_group_max={RuleSettings.PrioGroupMax}]";
			// The baseline is fetched once. If the key has no stored value, the current total is
			// stored, so that first call returns 1. With a 200 km baseline, 150 km scores 0.75.
			if (this.FirstTotalDrive.IsNull()) {
				this.FirstTotalDriveKey = key;
				this.FirstTotalDrive = Distance.FromMeters(context.Rollout.Wrapper.Settings().GetOrEnsureExists(key, () => (SettingsValue)distance_total.Meters, new SettingsStorageParameters { Priority = SettingsPriority.DEFAULT, Storage = SettingsStorage.DATABASE }));
			}
			Fraction<Distance, Distance> fraction = distance_total / this.FirstTotalDrive;
			return fraction.Value;
		}
	}
}
