using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
	public sealed class LogicalOrExpression : BaseExpression
	{
		/// <summary>
		/// Creates a new instance of logical or expression.
		/// </summary>
		/// <param name="operator">Not used. Must be null or empty.</param>
		/// <param name="source">Source.</param>
		public LogicalOrExpression(string @operator, ExpressionSource source)
			: base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var result = false; // if params are empty, this is false
			// Stops at the first truthy param, so later params are not evaluated. Reaching the end
			// means every param was false or there were none.
			foreach (var paramIndex in expression.GetParamIndices())
			{
				if (ExpressionHelper.ToBool(await interpreter.evaluate_param_async(paramIndex)))
				{
					return true;
				}
			}
			return result;
		}

		protected override async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
		{
			var context = compiler.Context;
			var expression = compiler.Expression;
			var result = await compiler.link_all_params_async(0, (a, b) =>
				ExpressionHelper.ToString(a) + " OR " + ExpressionHelper.ToString(b));

			// Parentheses keep "a OR b" from binding with neighbouring AND terms in larger SQL.
			return $"({result})";
		}
	}
}
