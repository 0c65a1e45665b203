/*
 * Runs a single-row SQL lookup. The first parameter must evaluate to a table service, and the
 * second is turned into SQL text; the service's GetRow result is then returned. The service is
 * pushed on the context while the SQL text is built and popped before the query runs. The query
 * text "1" is used whenever the SQL text comes out null or empty, or when the second parameter has
 * an unsupported form. Failures are logged on the context and yield null.
 */
namespace ALVITIA.Expressions
{
	using System.Threading.Tasks;
	using ALVITIA.Expressions.AutoCompletition;
	using ALVITIA.DatabaseSchema;
	using ALVITIA.Expressions.Legacy;
	using static ALVITIA.Expressions.ExpressionCompiler;
	using static ALVITIA.Expressions.ExpressionInterpreter;
	using ALVITIA.Logging;

	/// <summary>
	/// Gets a single row from a database, given a SQL expression.
	/// </summary>
	public sealed class GetRowExpression : BaseExpression
	{
		public GetRowExpression (string @operator, ExpressionSource source) : base (@operator, source)
		{
		}
		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			IExpressionContext context = interpreter.Context;
			IExpression expression = interpreter.Expression;

			object maybe_service = await interpreter.evaluate_param_async(0);
			object service = maybe_service;

			if (service is INonGenericBaseTableService sql_service)
			{
				context.PushSqlService(sql_service);

				string evaluated_sql_query;
				// The second parameter is taken unevaluated, so its expression kind decides how it
				// becomes SQL text.
				object sql_query = interpreter.get_param_value(1, null);
				if (sql_query is GetVariableExpression get_variable_expression)
				{
					object evaluated_value = await ExpressionHelper.ProcessExpressionAsync(context, get_variable_expression);
					// A variable may hold a callable. It is invoked with a null argument and its
					// result becomes the SQL text; any other value is used as it is.
					if (evaluated_value is System.Func<object, Task<object>> func)
					{
						evaluated_value = await func(null);
					}
					else if(evaluated_value is System.Func<object, object> func2)
					{
						evaluated_value = func2(null);
					}

					evaluated_sql_query =  ExpressionHelper.ToString(evaluated_value)?.NullIfEmpty() ?? "1";
				}
				else if (sql_query is LambdaExpression lambdaExpression)
				{
					// A lambda must produce a delegate, which is called with null. For example, a
					// lambda returning "id = 5" gives that text as the query.
					object evaluated_value = await ExpressionHelper.ProcessExpressionAsync(context, lambdaExpression);
					if (evaluated_value is System.Func<object, Task<object>> func)
					{
						evaluated_value = await func(null);
						evaluated_sql_query = ExpressionHelper.ToString(evaluated_value)?.NullIfEmpty() ?? "1";
					}
					else if (evaluated_value is System.Func<object, object> func2)
					{
						evaluated_value = func2(null);
						evaluated_sql_query = ExpressionHelper.ToString(evaluated_value)?.NullIfEmpty() ?? "1";
					}
					else
					{
						// Any other lambda result is logged as an error, and the query falls back
						// to "1".
						evaluated_sql_query = "1";
						context.AddLog(LogLevel.ERROR, $"Lambda expression in second parameter of GETROW does not return a Func, but whatever this is: {ExpressionHelper.FormatForDebugOutput(evaluated_value)} ({evaluated_value?.GetType().Name})");
					}
				}
				else if (sql_query is IExpression sql_expression)
				{
					// Any other expression is compiled to SQL with the query variable named "q".
					// Target and name are restored afterwards in reverse order, also when the
					// compilation throws.
					context.PushTarget(ExpressionTargetLanguage.SQL);
					var previous_sql_variable_name = context.SwitchSqlQueryVariableName("q");
					try
					{
						evaluated_sql_query = ExpressionHelper.ToString(await ExpressionHelper.ProcessExpressionAsync(context, sql_expression))?.NullIfEmpty() ?? "1";
					}
					finally
					{
						context.SwitchSqlQueryVariableName(previous_sql_variable_name);
						context.PopTarget();
					}
				}
				else
				{
					evaluated_sql_query = "1";
					context.AddLog(LogLevel.ERROR, $"Second parameter of GETROW has to be an expression, not whatever this is: {ExpressionHelper.FormatForDebugOutput(sql_query)} ({sql_query?.GetType().Name})");
				}

				context.PopSqlService();

				context.AddLog (LogLevel.DEBUG, $"SQL in GETROW: {ExpressionHelper.FormatForDebugOutput(evaluated_sql_query)}");
				// An exception from GetRow is logged together with the SQL text and not rethrown,
				// so control falls through to the null return.
				try {
					return sql_service.GetRow (evaluated_sql_query);
				} catch(System.Exception e) {
					context.AddLog (LogLevel.ERROR, $"Error during GETROW evaluation: \nsql: {evaluated_sql_query}\nexception: \n{e}");
				}
			}
			else 
			{
				context.AddLog (LogLevel.ERROR, $"First parameter of GETROW ({service}) is not a service but a {service?.GetType().Name ?? "null"}.");
			}
			return null;
		}
	}
}
