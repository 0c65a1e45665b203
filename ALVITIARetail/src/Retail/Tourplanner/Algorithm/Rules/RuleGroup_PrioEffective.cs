/*
 * Weights minimal time at 1 and sorts shops by shop_prio_effective into three groups: 1 to 5,
 * above 5 to 10, and everything else.
 */
namespace ALVITIA.Retail.Tourplanner.Algorithm.Rules {
	public class RuleGroup_PrioEffective : RuleGroup {

		public RuleGroup_PrioEffective() { Description = "Prio (effektiv)"; }

		public override void Apply() {
			Rule.Rule_MinimalDrive.Value = 0;
			Rule.Rule_MinimalTime.Value = 1;
			Rule.Rule_AllShopsAssigned.Value = 0;

			// For example, effective prio 7 gives group 2, and 0 or 12 gives group 3.
			RuleSettings.GetPrioGroup = (s) => {
				if (s.shop_prio_effective >= 1 && s.shop_prio_effective <= 5) {
					return 1;
				} else if (s.shop_prio_effective > 5 && s.shop_prio_effective <= 10) {
					return 2;
				} else {
					return 3;
				}
			};

			RuleSettings.GetPrioGroupString = (p) => {
				switch (p) {
					case 1:
						return "Prio 1 bis 5";
					case 2:
						return "Prio 6 bis 10";
					case 3:
						return "Prio sonstige";
					default:
						return "keine Prio-Gruppe";
				}
			};
			RuleSettings.PrioGroupMin = 1;
			RuleSettings.PrioGroupMax = 3;

			Rule.SendRulesChanged();
		}
	}
}
