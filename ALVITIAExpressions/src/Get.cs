/*
 * Provides the GETBY operator, which queries a table service with an SQL condition built from the
 * second parameter. The first parameter must evaluate to an INonGenericBaseTableService, which is
 * pushed onto the context while the condition is built. The condition comes from a variable, a
 * lambda or any other expression translated to SQL. The result is whatever GetBy returns, or null
 * after logging when the service is wrong or the query throws.
 */
using System;
using System.Collections.Immutable;
using ALVITIA.Crypto;
using ALVITIA.Expressions.Reflection;
using static ALVITIA.Expressions.ExpressionInterpreter;
using Newtonsoft.Json;


namespace ALVITIA.Expressions
{
    /// <summary>
    /// service factory for GETBY expression
    /// </summary>
    public sealed class GetByExpressionService : BaseExpressionService
    {
        /// <summary>
        /// Registers GETBY as the one operator name of this factory.
        /// </summary>
        public GetByExpressionService() : base(new[] { "GETBY" })
        { }

        /// <summary>
        /// create a GETBY expression
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        { return new GetByExpression(@operator, source); }
    }

    /// <summary>
    /// expression for GETBY
    /// </summary>
    public sealed class GetByExpression : BaseExpression
    {
        public GetByExpression(string @operator, ExpressionSource source) : base(@operator, source)
        { }

        protected override async System.Threading.Tasks.Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var exp = interpreter.Expression;

            var param_service = await interpreter.evaluate_param_async(0);
            if (param_service is ALVITIA.DatabaseSchema.INonGenericBaseTableService service)
            {
                context.PushSqlService(service);

                // The second parameter is taken without evaluate_param_async, so its expression
                // type selects how the SQL text is produced.
                var arg_sql = interpreter.get_param_value(1, null);

                string sql;
                if (arg_sql is GetVariableExpression getVariable)
                {
                    // The variable's value may be a function. An asynchronous Func is awaited and
                    // a synchronous one is called, each with a null argument, and any other value
                    // is used as the SQL text itself.
                    var get_var_eval = await ExpressionHelper.ProcessExpressionAsync(context, getVariable, 0);
                    var sql_tmp1 = get_var_eval is Func<object, System.Threading.Tasks.Task<object>> get_var_func1
                        ? await get_var_func1.Invoke(null)
                        : get_var_eval is Func<object, object> get_var_func2
                        ? get_var_func2.Invoke(null)
                        : get_var_eval;
                    // A null or empty text falls back to "1", and every branch below applies the
                    // same fallback.
                    sql = ExpressionHelper.ToString(sql_tmp1)?.NullIfEmpty() ?? "1";
                }
                else if (arg_sql is LambdaExpression lambdaExpression)
                {
                    // Unlike a variable, a lambda must evaluate to one of the two Func shapes. Any
                    // other result is logged and the condition becomes "1".
                    var get_var_eval = await ExpressionHelper.ProcessExpressionAsync(context, lambdaExpression, 0);
                    if (get_var_eval is Func<object, System.Threading.Tasks.Task<object>> get_var_func1)
                    {
                        sql = ExpressionHelper.ToString(await get_var_func1.Invoke(null))?.NullIfEmpty() ?? "1";
                    }
                    else if (get_var_eval is Func<object, object> get_var_func2)
                    {
                        sql = ExpressionHelper.ToString(get_var_func2.Invoke(null))?.NullIfEmpty() ?? "1";
                    }
                    else
                    {
                        sql = "1";
                        context.AddLog(LogLevel.ERROR, 0, $"Lambda expression in second parameter of GETBY does not return a Func, but whatever this is: {ExpressionHelper.FormatForDebugOutput(get_var_eval, DebugOutputFormatStyle.DEFAULT)} ({get_var_eval?.GetType().Name})");
                    }
                }
                else if (arg_sql is IExpression expression)
                {
                    // Any other expression is translated into SQL. The target language and the
                    // query variable name "q" are set only for this translation, then restored in
                    // reverse order, also when the translation throws.
                    context.PushTarget(ExpressionTargetLanguage.SQL);
                    // The previous name is kept so that the finally block can hand it back to any
                    // enclosing translation.
                    var old_name = context.SwitchSqlQueryVariableName("q");
                    try
                    {
                        var sql_tmp1 = await ExpressionHelper.ProcessExpressionAsync(context, expression, 0);
                        sql = ExpressionHelper.ToString(sql_tmp1)?.NullIfEmpty() ?? "1";
                    }
                    finally
                    {
                        context.SwitchSqlQueryVariableName(old_name);
                        context.PopTarget();
                    }
                }
                else
                {
                    sql = "1";
                    context.AddLog(LogLevel.ERROR, 0, $"Second parameter of GETBY has to be an expression, not whatever this is: {ExpressionHelper.FormatForDebugOutput(arg_sql, DebugOutputFormatStyle.DEFAULT)} ({arg_sql?.GetType().Name})");
                }

                // Popped before the query runs, so the service is on the context only while the
                // condition is built.
                context.PopSqlService();

                context.AddLog(LogLevel.DEBUG, 0, $"SQL in GETBY: {ExpressionHelper.FormatForDebugOutput(sql, DebugOutputFormatStyle.DEFAULT)}");

                try
                {
                    // Exceptions from the query are logged together with the SQL text and lead to
                    // null through the final return.
                    return service.GetBy(sql);
                }
                catch (Exception exc)
                {
                    context.AddLog(LogLevel.ERROR, 0, $"Error during GETBY evaluation: \nsql: {sql}\nexception: \n{exc}");
                }
            }
            else
            {
                // Reports the actual runtime type, or "null" when the first parameter evaluated to
                // nothing.
                context.AddLog(LogLevel.ERROR, 0, $"First parameter of GETBY ({param_service}) is not a service but a {param_service?.GetType().Name ?? "null"}.");
            }

            return null;
        }
    }
}
