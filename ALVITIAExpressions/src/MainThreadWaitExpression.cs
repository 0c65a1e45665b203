/*
 * Evaluates its first parameter and returns that value unchanged, while ForceOnMainThread being
 * true marks the expression to run on the main thread.
 */
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
	public sealed class MainThreadWaitExpression : BaseExpression
	{
		public MainThreadWaitExpression(string @operator, ExpressionSource source)
			: base(@operator, source)
		{
		}

		public override bool ForceOnMainThread => true;

		protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			return await interpreter.evaluate_param_async(0);
		}
	}
}
