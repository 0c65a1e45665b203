/*
 * Fetches rows from a table service using a SQL where clause built from the second argument, which
 * is read as an unevaluated expression rather than a value. A variable or lambda is evaluated,
 * called if it yields a function, and its result becomes the clause text; any other expression is
 * compiled to SQL. A null or empty clause, or an unusable second argument, falls back to "1".
 */
using System;
using System.Threading.Tasks;

using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
	/// <summary>
	/// Implements the GETBYRAW expression operator.
	/// </summary>
	public sealed class GetByRawExpression : BaseExpression
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="operator">Operator.</param>
		/// <param name="source">Source.</param>
		public GetByRawExpression(string @operator, ExpressionSource source) : base(@operator, source) { }

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			var svc = await interpreter.evaluate_param_async(0);
			var service = svc as INonGenericBaseTableService;
			if (service != null)
			{
				// Pushed before the clause is built so that GETFIELD's SQL compilation can find
				// this service through PeekSqlService and transform column names; it is popped
				// once the clause is known.
				context.PushSqlService(service);
				string whereClause;
				// The raw parameter is read, not evaluated, so the switch below can dispatch on
				// the expression's own type.
				var whereObj = interpreter.get_param_value(1);
				switch (whereObj)
				{
					case GetVariableExpression gve:
						var variableResult = await ExpressionHelper.ProcessExpressionAsync(context, gve);
						switch (variableResult)
						{
							// A variable holding a function is invoked with a null argument, and
							// its return value is used as the clause.
							case Func<object, Task<object>> variableTaskObject:
								variableResult = await variableTaskObject(null);
								break;

							case Func<object, object> variableObject:
								variableResult = variableObject(null);
								break;
						}
						// Example: a variable whose value is an empty string makes NullIfEmpty
						// return null, so the clause becomes "1"; a null string conversion gives
						// "1" as well.
						whereClause = ExpressionHelper.ToString(variableResult) is { } variableWhereClause ? (variableWhereClause.NullIfEmpty() ?? "1") : "1";
						break;

					case LambdaExpression lambda:
						var lambdaResult = await ExpressionHelper.ProcessExpressionAsync(context, lambda);
						switch (lambdaResult)
						{
							case Func<object, Task<object>> lambdaTaskObject:
								whereClause = ExpressionHelper.ToString(await lambdaTaskObject(null)) is { } lambdaTaskWhereClause ? (lambdaTaskWhereClause.NullIfEmpty() ?? "1") : "1";
								break;

							case Func<object, object> lambdaObject:
								whereClause = ExpressionHelper.ToString(lambdaObject(null)) is { } lambdaWhereClause ? (lambdaWhereClause.NullIfEmpty() ?? "1") : "1";
								break;

							// A lambda that evaluates to neither of the two function shapes is
							// logged and replaced by "1".
							default:
								whereClause = "1";
								context.AddLog(LogLevel.ERROR, SpamControl.ALWAYS, $"Lambda expression in second parameter of GETBYRAW does not return a Func, but whatever this is: {ExpressionHelper.FormatForDebugOutput(lambdaResult)} ({lambdaResult?.GetType().Name})");
								break;
						}
						break;

					// Any other expression is compiled to SQL with the query variable named "q".
					// The previous name and target are restored afterwards, in reverse order, also
					// when the compilation throws.
					case IExpression ex:
						context.PushTarget(ExpressionTargetLanguage.SQL);
						var qvn = context.SwitchSqlQueryVariableName("q");
						try
						{
							whereClause = ExpressionHelper.ToString(await ExpressionHelper.ProcessExpressionAsync(context, ex)) is { } sqlWhereClause ? (sqlWhereClause.NullIfEmpty() ?? "1") : "1";
						}
						finally
						{
							context.SwitchSqlQueryVariableName(qvn);
							context.PopTarget();
						}
						break;

					default:
						whereClause = "1";
						context.AddLog(LogLevel.ERROR, SpamControl.ALWAYS, $"Second parameter of GETBYRAW has to be an expression, not whatever this is: {ExpressionHelper.FormatForDebugOutput(whereObj)} ({whereObj?.GetType().Name})");
						break;
				}
				context.PopSqlService();
				context.AddLog(LogLevel.DEBUG, SpamControl.ALWAYS, $"SQL in GETBYRAW: {ExpressionHelper.FormatForDebugOutput(whereClause)}");
				try
				{
					// Exceptions from the query are logged and fall through to the final return of
					// null.
					return service.GetByUnfiltered(whereClause);
				}
				catch (System.Exception e)
				{
					context.AddLog(LogLevel.ERROR, SpamControl.ALWAYS, $"Error during GETBYRAW evaluation: \nsql: {whereClause}\nexception: \n{e}");
				}
			}
			else
				context.AddLog(LogLevel.ERROR, SpamControl.ALWAYS, $"First parameter of GETBYRAW ({svc}) is not a service but a {svc?.GetType().Name ?? "null"}.");

			return null;
		}
	}
}
