/*
 * Computes an integer remainder when interpreted and writes the operator symbol between operands
 * when compiled to SQL. Interpretation reads only the first two parameters, while SQL compilation
 * joins all of them.
 */
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
	public sealed class ModuloExpression : BaseExpression
	{
		/// <summary>
		/// Creates a new instance of modulo expression.
		/// </summary>
		/// <param name="operator">Operator symbol used in SQL.</param>
		/// <param name="source">Source.</param>
		public ModuloExpression(string @operator, ExpressionSource source)
			: base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var a = ExpressionHelper.ToLong(await interpreter.evaluate_param_async(0));
			var b = ExpressionHelper.ToLong(await interpreter.evaluate_param_async(1));
			// Both operands are longs, so the sign follows the dividend: -7 and 3 give -1. A
			// divisor of 0 throws DivideByZeroException.
			return a % b;
		}

		protected override async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
		{
			var context = compiler.Context;
			var expression = compiler.Expression;
			var result = await compiler.link_all_params_async(0, (a, b) =>
				ExpressionHelper.ToString(a) + " " + expression.Operator + " " + ExpressionHelper.ToString(b));

			// The parentheses keep the result a single unit when it is nested inside a larger SQL
			// expression.
			return $"({result})";
		}
	}
}
