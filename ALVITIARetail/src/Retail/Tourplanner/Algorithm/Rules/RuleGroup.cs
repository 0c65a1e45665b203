/*
 * Lists the preset rule groups. Each Apply rewrites the shared rule weights and RuleSettings, and
 * ToString returns the Description, such as "Kilometer".
 */
using System.Collections.Immutable;

namespace ALVITIA.Retail.Tourplanner.Algorithm.Rules {
	public abstract class RuleGroup {
		public string Description { get; set; } = "Unknown";

		public static ImmutableArray<RuleGroup> RuleGroups = new RuleGroup[] {
			new RuleGroup_Prio(),
			new RuleGroup_Time(),
			new RuleGroup_PrioEffective(),
			new RuleGroup_Distance(),
		}.ToImmutableArray();

		protected RuleGroup() { }

		public abstract void Apply();

		public override string ToString() {
			return this.Description;
		}

		public virtual void IntermediateSave() {}
		public virtual void IntermediateReset() {}
	}
}
