/*
 * Weights only minimal total time, at 1, and turns off prio grouping with group 0 and range 0 to
 * 0. Listeners are then notified.
 */
namespace ALVITIA.Retail.Tourplanner.Algorithm.Rules {
	public class RuleGroup_Time : RuleGroup {

		public RuleGroup_Time() { Description = "Zeit"; }

		public override void Apply() {
			Rule.Rule_MinimalDrive.Value = 0;
			Rule.Rule_MinimalTime.Value = 1;
			Rule.Rule_AllShopsAssigned.Value = 0;

			RuleSettings.GetPrioGroup = (s) => 0;
			RuleSettings.GetPrioGroupString = (p) => "keine Prio-Gruppe";
			RuleSettings.PrioGroupMin = 0;
			RuleSettings.PrioGroupMax = 0;
			
			Rule.SendRulesChanged();
		}
	}
}
