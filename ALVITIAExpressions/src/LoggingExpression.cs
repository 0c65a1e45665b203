/*
 * Writes the text of its first parameter to the log at the level named by the operator, or hands
 * it to the context's output capture when one is set.
 */
using System;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
	public sealed class LoggingExpression : BaseExpression
	{
		/// <summary>
		/// Creates a new instance of logging expression.
		/// </summary>
		/// <param name="operator">Logging level.</param>
		/// <param name="source">Source.</param>
		public LoggingExpression(string @operator, ExpressionSource source)
			: base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var resultObj = await interpreter.evaluate_param_async(0);
			// A null or empty conversion becomes an empty string, so the message never carries
			// null.
			var result = ExpressionHelper.ToString(resultObj)?.NullIfEmpty() ?? string.Empty;
			if (context.IsOutputCaptured(out var op))
			{
				op((Operator, result));
			}
			else
			{
				// Operators other than these three log nothing.
				switch (Operator)
				{
					case "LOGDEBUG":
						Log.Debug(Operator + ": " + result);
						break;

					case "LOGWARNING":
						Log.Warning(Operator + ": " + result);
						break;

					case "LOGERROR":
						Log.Error(Operator + ": " + result);
						break;
				}
			}
			// The value is returned as evaluated, not as the string, so the expression can wrap
			// another one inline.
			return resultObj;
		}
	}
}
