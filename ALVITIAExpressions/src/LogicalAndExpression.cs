using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
	public sealed class LogicalAndExpression : BaseExpression
	{
		/// <summary>
		/// Creates a new instance of logical and expression.
		/// </summary>
		/// <param name="operator">Not used. Must be null or empty.</param>
		/// <param name="source">Source.</param>
		public LogicalAndExpression(string @operator, ExpressionSource source)
			: base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var result = false; // if params are empty, this is false
			// Params are evaluated in order and evaluation stops at the first false one, so later
			// params never run. With no params the result stays false, not the usual empty-AND
			// true.
			foreach (var paramIndex in expression.GetParamIndices())
			{
				if (ExpressionHelper.ToBool(await interpreter.evaluate_param_async(paramIndex)))
				{
					result = true;
				}
				else
				{
					// no need to evaluate any more expressions; we've failed.
					return false;
				}
			}
			return result;
		}

		protected override async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
		{
			var context = compiler.Context;
			var expression = compiler.Expression;
			// Joins the compiled params as "a AND b AND c"; the outer parentheses keep the group
			// intact when nested in other SQL.
			var result = await compiler.link_all_params_async(0, (a, b) =>
				ExpressionHelper.ToString(a) + " AND " + ExpressionHelper.ToString(b));

			return $"({result})";
		}
	}
}
