/*
 * Sends the route given as the first parameter to the UI test worker as an HTTP-style GET request
 * against the current window, and returns the serialized response as a string.
 */
namespace ALVITIA.Expressions
{
	using System;
	using System.Threading.Tasks;
	using static ALVITIA.Expressions.ExpressionInterpreter;
	using global::Framework.UITest;
	using Logging;

	public sealed class UitestExpression : BaseExpression
	{
		public UitestExpression([NotNull] string @operator, [NotNull] ExpressionSource source) : base(@operator,
		                                                                                             source)
		{
		}

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var route = ExpressionHelper.ToString(await interpreter.evaluate_param_async(0));
			if (interpreter.Context.Caller.WindowContext is Forms.IWindowContext windowContext)
			{
				var message = new ProtocolMessage()
				                  {
					                  ID = ProtocolMessage.MessageCounter += 1, Message = $"GET {route} HTTP/1.0"
				                  };
				return (await Worker.HandleMessageAsync(windowContext, message)).Serialize().ToUnicodeLettersAndAscii();
			}

			// Outside a window the command only logs a debug entry and returns null.
			context.AddLog(LogLevel.Debug,
			               0,
			               () =>
			               {
				               return "Cannot run uitest command when running in an expression context with no window context.";
			               });
			return null;
		}
	}
}
