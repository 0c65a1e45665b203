/*
 * Multiplies all parameters as doubles when interpreted and joins them with the operator symbol
 * when compiled to SQL.
 */
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
	public sealed class MultiplyExpression : BaseExpression
	{
		/// <summary>
		/// Creates a new instance of multiply expression.
		/// </summary>
		/// <param name="operator">Operator symbol used in SQL.</param>
		/// <param name="source">Source.</param>
		public MultiplyExpression(string @operator, ExpressionSource source)
			: base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			// Each operand is converted to double, so the result is a double even for whole
			// numbers: 3 and 4 give 12.0.
			return await interpreter.link_all_params_async(0, (a, b) => ExpressionHelper.ToDouble(a) * ExpressionHelper.ToDouble(b));
		}

		protected override async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
		{
			var context = compiler.Context;
			var expression = compiler.Expression;
			// The SQL text uses the operator string passed to the constructor, not a fixed symbol.
			var result = await compiler.link_all_params_async(0, (a, b) =>
				ExpressionHelper.ToString(a) + " " + expression.Operator + " " + ExpressionHelper.ToString(b));

			return $"({result})";
		}
	}
}
