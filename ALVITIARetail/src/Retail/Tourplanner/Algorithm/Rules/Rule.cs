/*
 * Defines the weighted scoring rules of the tour algorithm. Evaluate turns a context and result
 * into a double, and Value is the rule's weight, 0.5 by default. The shared instances live in
 * Rules, and the typed accessors cast by index, so reordering Rules breaks them.
 */
using System.Collections.Immutable;

namespace ALVITIA.Retail.Tourplanner.Algorithm.Rules {
	public abstract class Rule {
		public string Description { get; set; } = "Unknown";
		public double Value { get; set; } = 0.5;

		public static System.Windows.Input.ICommand? RulesChangedCommand = null;
		public static Rule_MinimalDrive Rule_MinimalDrive => (Rule_MinimalDrive) Rule.Rules[0];
		public static Rule_MinimalTime Rule_MinimalTime => (Rule_MinimalTime) Rule.Rules[1];
		public static Rule_AllShopsAssigned Rule_AllShopsAssigned => (Rule_AllShopsAssigned) Rule.Rules[2];

		public static ImmutableArray<Rule> Rules = new Rule[] {
			new Rule_MinimalDrive(),
			new Rule_MinimalTime(),
			new Rule_AllShopsAssigned(),
		}.ToImmutableArray();

		protected Rule() { }

		public abstract double Evaluate(ALVITIA.Models.TourplannerContext context, AlgorithmResult algorithm_result);

		public virtual void IntermediateSave() { }
		public virtual void IntermediateReset() { }

		/// <summary>
		/// Runs the registered command with a null parameter, and does nothing while none is set.
		/// </summary>
		public static void SendRulesChanged() {
			RulesChangedCommand?.Execute(null);
		}
	}
}
