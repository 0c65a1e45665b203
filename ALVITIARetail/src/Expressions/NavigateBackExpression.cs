/*
 * Moves the current window's navigation back one page when the expression runs inside a window.
 */
namespace ALVITIA.Expressions
{
	using System.Threading.Tasks;
	using static ALVITIA.Expressions.ExpressionInterpreter;
	using Logging;

	public sealed class NavigateBackExpression : BaseExpression
	{
		public NavigateBackExpression([NotNull] string @operator, [NotNull] ExpressionSource source) : base(@operator,
		                                                                                                    source)
		{
		}

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;
			// Without a window context the call only writes a debug log entry. Either way the
			// expression returns true, so scripts cannot tell from the result whether navigation
			// happened.
			if (interpreter.Context.Caller.WindowContext is Forms.IWindowContext windowContext)
				windowContext.GetNavigation().NavigateBack();
			else
				context.AddLog(LogLevel.Debug,
				               0,
				               () =>
				               {
					               return "Cannot navigate back when running in an expression context with no window context.";
				               });
			return true;
		}
	}
}
