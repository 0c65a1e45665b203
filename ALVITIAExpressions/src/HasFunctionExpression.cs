/*
 * Evaluates a function name and reports whether the context can resolve a function by that name.
 */
namespace ALVITIA.Expressions
{
	using System.Threading.Tasks;
    using ALVITIA.Expressions.AutoCompletition;
    using static ALVITIA.Expressions.ExpressionCompiler;
    using static ALVITIA.Expressions.ExpressionInterpreter;

	/// <summary>
	/// Evaluates to true if the code has access to the given function (by name).
	/// </summary>
#pragma warning disable 612, 618
	public sealed class HasFunctionExpression : BaseExpression
#pragma warning restore 612, 618
    {
		public HasFunctionExpression (string @operator, ExpressionSource source) : base (@operator, source)
		{
		}
		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var func_name = ExpressionHelper.ToString (await interpreter.evaluate_param_async (0));

			// The name string is cast to an Identifier for the lookup. Any non-null result counts
			// as present; the function is looked up but not called.
			if (context.GetFunction ((Identifier) func_name) != null) {
				return true;
			}

			return false;
		}
	}
}
