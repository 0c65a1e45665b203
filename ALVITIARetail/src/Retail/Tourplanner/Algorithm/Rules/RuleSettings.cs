/*
 * Holds shared grouping settings that each preset's Apply overwrites. The drive and time rules put
 * PrioGroupMax into their settings keys.
 */
namespace ALVITIA.Retail.Tourplanner.Algorithm.Rules {
	public class RuleSettings {
		public static System.Func<ALVITIA.Models.RolloutShop, int> GetPrioGroup = (s) => 0;
		public static System.Func<int, string> GetPrioGroupString = (i) => "";
		public static int PrioGroupMin = 1;
		public static int PrioGroupMax = 1;
	}
}
