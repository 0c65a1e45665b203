/*
 * Shows an action sheet built from a parameter dictionary. It then blocks the calling thread until
 * the user's choice has been passed to the dictionary's handle_result callback. That callback's
 * return value becomes the operator's result. The dialog callback runs the handler on the thread
 * pool and signals a ManualResetEventSlim when done, which releases the waiting thread.
 */
using System;
using System.Collections.Immutable;
using System.Threading;
using System.Linq;
using static ALVITIA.Expressions.ExpressionInterpreter;
using ALVITIA.Expressions.Reflection;
using System.Threading.Tasks;
using ALVITIA.Standard;

namespace ALVITIA.Expressions
{
	public sealed class OpenActionSheetExpression : BaseExpression
	{
		public OpenActionSheetExpression (String @operator, ExpressionSource source)
			: base (@operator, source)
		{
		}

		async protected override Task<Object> _executeAsync (Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var window = interpreter.Context.Caller.WindowContext;
			var dict = ExpressionHelper.ToDictionary(await interpreter.evaluate_param_async(0));
			// A missing key falls back to its own key name as text, e.g. no "title" gives the
			// title "title".
			var title = ExpressionHelper.ToString(dict.GetValueOrDefault("title", () => "title"));
			var options = ExpressionHelper.ToDictionary(dict.GetValueOrDefault("options", () => null));
			var button_cancel = ExpressionHelper.ToString(dict.GetValueOrDefault("button_cancel", () => "button_cancel"));
			var button_destruction = ExpressionHelper.ToString(dict.GetValueOrDefault("button_destruction", () => "button_destruction"));
			// Kept as text here and turned into a number only when the dialog is built, with
			// ToInteger(0) as the fallback.
			var scroll_to_index = ExpressionHelper.ToString(dict.GetValueOrDefault("scroll_to_index", () => "0"));
			// A non-async context only gets a logged error, and the method returns null without
			// opening the dialog.
			if (!context.IsAsync()) {
				context.AddLog(LogLevel.ERROR, 0, () =>
					"Asynchronous operators like " + this.Operator + " can only be used in an asynchronous context. " + System.Environment.StackTrace);
			} else {
				var waiter = new ManualResetEventSlim(false);
				Object ret = null;

				// Receives the chosen button text. The callback is looked up at result time, and
				// an async or a sync one-argument function is accepted.
				void handle_result(String res) {
					// Task.Run moves the callback to the thread pool, so it does not need the
					// thread that is blocked in waiter.Wait.
					Tasks.Forget(Task.Run(async () => {
						try {
							Object result = null;
							if (dict.TryGetValue("handle_result", out var callback)) {
								result = callback;
							}
							if (result is Func<Object, Task<Object>> func) {
								ret = await func(res);
							} else if (result is Func<Object, Object> func2) {
								ret = func2(res);
							} else {
								context.AddLog(LogLevel.ERROR, 0, () =>
									"No handle_result parameter was found for " + this.Operator + ". " + System.Environment.StackTrace);
							}
						} catch(Exception e) {
							context.AddLog(LogLevel.ERROR, 0, () => $"Error during dialog result handling: {e}");
						} finally {
							 // The event is set in finally, so the waiting thread is released even
							 // when no callback exists or the callback throws.
							 waiter.Set();
						 }
					}));
				}
				Dialogs.OpenActionSheet(new ActionSheetParameters(window) {
					Title = title,
					ButtonCancel = button_cancel,
					ButtonDestruction = button_destruction,
					ScrollToIndex = scroll_to_index.ToInteger(0),
					Buttons = options.Select(e => ExpressionHelper.ToString(e.Item2)).ToImmutableArray(),
					HandleResult = handle_result,
				});
				// Wait has no timeout. The method returns only after handle_result has run and set
				// the event, and ret then holds the callback's result or null.
				waiter.Wait();
				return ret;
			}
			return null;
		}
	}
}
