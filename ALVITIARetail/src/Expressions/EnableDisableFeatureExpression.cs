/*
 * Implements the ENABLEFEATURE and DISABLEFEATURE operators, which switch a named feature on or
 * off for the whole process. The service registers both operator names and creates one expression
 * per use. The expression evaluates its first parameter to a feature name and branches on the
 * operator.
 */
namespace ALVITIA.Expressions
{
	using System;
	using System.Threading.Tasks;
	using ALVITIA.Framework;
	using static ALVITIA.Expressions.ExpressionInterpreter;
	using Logging;

	public sealed class EnableDisableFeatureExpressionService : BaseExpressionService
	{
		public EnableDisableFeatureExpressionService() : base("ENABLEFEATURE",
		                                                      "DISABLEFEATURE")
		{
		}

		public override BaseExpression CreateExpression([NotNull] string @operator,
		                                                [NotNull] ExpressionSource source)
		{
			return new EnableDisableFeatureExpression(@operator,
			                                          source);
		}
	}

	public sealed class EnableDisableFeatureExpression : BaseExpression
	{
		public EnableDisableFeatureExpression([NotNull] string @operator,
		                                      [NotNull] ExpressionSource source) : base(@operator,
		                                                                                source)
		{
		}

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			// The name is compared with == below, so matching is exact and case-sensitive.
			var feature = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));

			switch (expression.Operator)
			{
					case "ENABLEFEATURE":
					{
						if (feature == "prepared-database")
						{
							// The flag is static, so the change reaches every later
							// prepared-database download step in the process, not just the current
							// script.
							SyncStep_DownloadPreparedDatabase.IS_DISABLED_FOR_TESTS = false;
							Log.Setup("Feature " + feature + " has been enabled.");
							return true;
						}

						// Any name other than prepared-database throws, so a misspelled feature
						// fails loudly instead of being ignored.
						throw new Framework.DebugSearchException("Cannot enable a feature: feature " + feature + " does not exist");
					}

				case "DISABLEFEATURE":
					{
						if (feature == "prepared-database")
						{
							SyncStep_DownloadPreparedDatabase.IS_DISABLED_FOR_TESTS = true;
							Log.Setup("Feature " + feature + " has been disabled.");
							// Disabling returns false and enabling returns true, so a script
							// receives the new on/off state as the result.
							return false;
						}

						throw new Framework.DebugSearchException("Cannot enable a feature: feature " + feature + " does not exist");
					}

				default:
					Log.Fatal($"Unknown operator: {expression.Operator} in {GetType().Name}: {Environment.StackTrace}");
					return null;
			}
		}

	}
}
