/*
 * Weights only minimal drive distance, at 1, and turns off prio grouping: every shop is in group 0
 * with range 0 to 0. Listeners are then notified.
 */
namespace ALVITIA.Retail.Tourplanner.Algorithm.Rules {
	public class RuleGroup_Distance : RuleGroup {

		public RuleGroup_Distance() { Description = "Kilometer"; }

		public override void Apply() {
			Rule.Rule_MinimalDrive.Value = 1;
			Rule.Rule_MinimalTime.Value = 0;
			Rule.Rule_AllShopsAssigned.Value = 0;

			RuleSettings.GetPrioGroup = (s) => 0;
			RuleSettings.GetPrioGroupString = (p) => "keine Prio-Gruppe";
			RuleSettings.PrioGroupMin = 0;
			RuleSettings.PrioGroupMax = 0;

			Rule.SendRulesChanged();
		}
	}
}
