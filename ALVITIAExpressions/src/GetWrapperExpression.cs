/*
 * Evaluates the first parameter through the interpreter and returns its string form from
 * ExpressionHelper.ToString; no other parameter is read.
 */
namespace ALVITIA.Expressions
{
	using System.Threading.Tasks;
	using ALVITIA.Expressions.AutoCompletition;
	using static ALVITIA.Expressions.ExpressionCompiler;
	using static ALVITIA.Expressions.ExpressionInterpreter;
#pragma warning disable 612, 618
	using ALVITIA.Expressions.Legacy;
#pragma warning restore 612, 618

	/// <summary>
	/// Evaluates to its first parameter, converted to a string.
	/// </summary>
	public sealed class GetWrapperExpression : BaseExpression
	{
		public GetWrapperExpression (string @operator, ExpressionSource source) : base (@operator, source)
		{
		}
		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			IExpressionContext context = interpreter.Context;
			IExpression expression = interpreter.Expression;
			// The parameter is evaluated before conversion, so a nested expression yields the
			// string of its result, not of the expression.
			return ExpressionHelper.ToString (await interpreter.evaluate_param_async (0));
		}
	}
}
