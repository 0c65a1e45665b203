using System;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
	public sealed class MainThreadInvokeExpression : BaseExpression
	{
		/// <summary>
		/// Creates a new instance of invokeOnMainThread query.
		/// </summary>
		/// <param name="operator">Not used. Must be null or empty.</param>
		/// <param name="source">Source.</param>
		public MainThreadInvokeExpression(string @operator, ExpressionSource source)
			: base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			// The work is queued on the main thread and this returns null at once, without waiting
			// for the param's result.
			MainThread.Of(context.Wrapper).BeginInvokeOnMainThread(async () =>
			{
				try
				{
					var _ = await interpreter.evaluate_param_async(0);
				}
				catch (Exception e)
				{
					context.AddLog(Logging.LogLevel.ERROR, 0u,
						() => string.Format("on main thread: {0}", e));
				}
			});
			return null;
		}
	}
}
