using System;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
	public sealed class MinExpression : BaseExpression
	{
		/// <summary>
		/// Creates a new instance of min operator.
		/// </summary>
		/// <param name="operator">Not used. Must be null or empty.</param>
		/// <param name="source">Source.</param>
		public MinExpression(string @operator, ExpressionSource source)
			: base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			// Folds all params pairwise as doubles, so the result is always double: MIN(3, 7, 5)
			// gives 3.0. A NaN param makes the result NaN.
			var result = await interpreter.link_all_params_async(0, (a, b) => Math.Min(ExpressionHelper.ToDouble(a), ExpressionHelper.ToDouble(b)));
			return result;
		}
	}
}
