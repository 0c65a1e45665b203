/*
 * Weights minimal time at 1 and sorts shops into groups 1 to 6 by shop_prio. It installs matching
 * labels and the range 1 to 6, then notifies listeners.
 */
namespace ALVITIA.Retail.Tourplanner.Algorithm.Rules {
	public class RuleGroup_Prio : RuleGroup {

		public RuleGroup_Prio() { Description = "Prio"; }

		public override void Apply() {
			Rule.Rule_MinimalDrive.Value = 0;
			Rule.Rule_MinimalTime.Value = 1;
			Rule.Rule_AllShopsAssigned.Value = 0;

			// Ranges are checked in order: prio 8 gives group 3 and prio 16 gives group 5. Zero,
			// negative values and anything above 16 give group 6.
			RuleSettings.GetPrioGroup = (s) => {
				if (s.shop_prio >= 1 && s.shop_prio <= 3) {
					return 1;
				} else if (s.shop_prio > 3 && s.shop_prio <= 6) {
					return 2;
				} else if (s.shop_prio > 6 && s.shop_prio <= 9) {
					return 3;
				} else if (s.shop_prio > 9 && s.shop_prio <= 11) {
					return 4;
				} else if (s.shop_prio > 11 && s.shop_prio <= 16) {
					return 5;
				} else {
					return 6;
				}
			};

			RuleSettings.GetPrioGroupString = (p) => {
				switch (p) {
					case 1:
						return "Prio 1 bis 3";
					case 2:
						return "Prio 3 bis 6";
					case 3:
						return "Prio 7 bis 9";
					case 4:
						return "Prio 10 bis 11";
					case 5:
						return "Prio 12 bis 16";
					case 6:
						return "Prio sonstige";
					default:
						return "keine Prio-Gruppe";
				}
			};
			RuleSettings.PrioGroupMin = 1;
			RuleSettings.PrioGroupMax = 6;

			Rule.SendRulesChanged();
		}
	}
}
