/*
 * Compares two parameters numerically when interpreted, and when compiled to SQL joins the two
 * compiled parameters with the expression's own operator text. Both paths handle parameter 0
 * before parameter 1.
 */
namespace ALVITIA.Expressions
{
	using System.Threading.Tasks;
    using ALVITIA.Expressions.AutoCompletition;
    using static ALVITIA.Expressions.ExpressionCompiler;
    using static ALVITIA.Expressions.ExpressionInterpreter;

	/// <summary>
	/// Greater than or equal. &gt;= (AKA ≥)
	/// </summary>
#pragma warning disable 612, 618
	public sealed class GreaterEqualExpression : BaseExpression
#pragma warning restore 612, 618
    {
		public GreaterEqualExpression (string @operator, ExpressionSource source) : base (@operator, source)
		{
		}
		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			IExpressionContext context = interpreter.Context;
			IExpression expression = interpreter.Expression;
			double n = ExpressionHelper.ToDouble (await interpreter.evaluate_param_async (0));
			return n >= ExpressionHelper.ToDouble (await interpreter.evaluate_param_async (1));
		}

		protected override async Task<string> _compileSqlAsync(SqlCompiler compiler)
		{
			IExpressionContext context = compiler.Context;
			IExpression expression = compiler.Expression;

			// prepare parameters
			string a = ExpressionHelper.ToString (await compiler.evaluate_param_async (0));
			// The operator is read from the parsed expression rather than written as a fixed ">=",
			// so the SQL keeps its spelling.
			string op = expression.Operator;
			string b = ExpressionHelper.ToString (await compiler.evaluate_param_async (1));

			// Parentheses keep the grouping when nested, e.g. a = price, b = 10 gives "(price >=
			// 10)".
			return "(" + a + " " + op + " " + b + ")";
		}
	}
}
