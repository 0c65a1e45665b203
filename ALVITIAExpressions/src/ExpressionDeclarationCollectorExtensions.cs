/*
 * Sorts a parsed expression into a declaration collector as a function definition, a test or a
 * hook; an expression matching several kinds is added under each.
 */
using System;
using System.Linq;
using ALVITIA;

namespace ALVITIA.Expressions
{
	public static class ExpressionDeclarationCollectorExtensions
	{
		public static void TryAdd(this IExpressionDeclarationCollector collector, IExpression expression)
		{
			if(expression is ISetFunctionExpression function_expression)
			{
				collector.AddFunction(function_expression);
			}
			if(expression is ITestExpression test_expression)
			{
				collector.AddTest(test_expression);
			}
			if(expression is SetHookExpression set_hook_expression)
			{
				try
				{
					var parameters = set_hook_expression.Parameters;
					// Only a two-parameter hook whose config and body are both expressions is
					// registered; any other shape is skipped silently.
					if(parameters.Count == 2)
					{
						var hook_config_value = parameters[0];
						if(hook_config_value is IExpression expr_config)
						{
							var hook_body_value = parameters[1];
							if(hook_body_value is IExpression expr_body)
							{
								// Registration stores a deferred delegate. The config is evaluated
								// only when the collector runs it, in a fresh context under
								// EVALUATION, and the resulting dictionary is paired with the
								// unevaluated body.
								collector.AddHook(async () =>
								{
									var context_hook_eval = collector.Context.CreateNewContext(collector.Context.Caller);
									context_hook_eval.PushTarget(ExpressionTargetLanguage.EVALUATION);
									var hook_config_evaluated = await ExpressionInterpreter.EvaluateExpressionAsync(context_hook_eval, expr_config);
									var hook_config_dict = ExpressionHelper.ToDictionary(hook_config_evaluated);
									context_hook_eval.PopTarget();
									var hook_config = new ExpressionHook(hook_config_dict, expr_body);
									return hook_config;
								});
							}
						}
					}
				}
				catch(Exception eee)
				{
					Log.Fatal($"Failed to register hook: {eee}");
				}
			}
		}
	}
}
