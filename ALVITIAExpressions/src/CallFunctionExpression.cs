/*
 * Runs a call whose parameter 0 yields the function name and whose remaining parameters become
 * call arguments, renumbered from 0. It first looks the name up among the context's functions. On
 * a hit, it places the arguments on the context and evaluates that function's execute expression.
 * Otherwise it treats argument 0 as a target object and tries to call a method of that name on it,
 * passing the later arguments in order. If neither path succeeds, it logs an error and the call
 * evaluates to null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

using ALVITIA.Expressions.Reflection;

using static ALVITIA.Expressions.ExpressionInterpreter;

using ALVITIA.MoreLinq;

namespace ALVITIA.Expressions
{
    public sealed class CallFunctionExpression : BaseExpression
    {
        public CallFunctionExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;

            object function_name_obj = await interpreter.evaluate_param_async(0);
            // The name is evaluated like any other parameter, so it may be computed, and it is
            // converted to text before it becomes an Identifier.
            var function_name = (Identifier)ExpressionHelper.ToString(function_name_obj);

            string log_prefix = $"Function call: function name: \"{function_name}\"";
            context.AddLog(LogLevel.DEBUG, 3,
                           () => log_prefix + ": prepare parameters: begin.");

            var call_parameter_values = new Dictionary<int, object>();
            int first_call_param_index = 1;
            await interpreter.for_all_params_async(
                (i, r) =>
                {
                    // Keys are argument positions: expression parameter i is stored under i - 1,
                    // so expression parameter 1 becomes argument 0.
                    int call_param_index = i - first_call_param_index;
                    call_parameter_values[call_param_index] = r;
                    context.AddLog(LogLevel.DEBUG, 3,
                                   () => $"{log_prefix}: prepare parameters: " +
                                         $"{call_param_index} = " +
                                         $"{ExpressionHelper.FormatForDebugOutput(r)}");
                }, adjusted_start_index: 1);

            context.AddLog(LogLevel.DEBUG, 3,
                           () => log_prefix + ": prepare parameters: finished.");

            context.AddLog(LogLevel.DEBUG, 3,
                           () => log_prefix + ": start...");

            object ret = null;

            bool found_function = false;

            if (!found_function)
            {
                ISetFunctionExpression func = context.GetFunction(function_name);
                if (func != null)
                {
                    // The arguments are set on the shared context just before the function body is
                    // evaluated, and this is the only way this code hands them to the body.
                    context.SetCallParameterValues(
                        call_parameter_values.ToImmutableDictionary());
                    ret = await ExpressionInterpreter.InternalEvaluateExpressionAsync(
                        context, func.GetExecuteExpression());
                    found_function = true;
                }
            }

            // Argument 0 also serves as the object whose method is tried; with no arguments it
            // stays null and the method path is skipped.
            if (call_parameter_values.TryGetValue(0, out object method_obj) == false)
                method_obj = null;

            if (!found_function && method_obj != null)
            {
                // Builds the arguments for positions 1 through the highest key and fills any
                // missing position with null. Example: keys {0,1,2} give Range(0,3), minus the
                // first, so [arg1, arg2]. With no keys, DefaultIfEmpty yields 0 and Range(0,1)
                // minus the first is empty.
                ImmutableArray<object> method_params =
                    Enumerable.Range(0, Math.Max(1, 1 + call_parameter_values.Keys.DefaultIfEmpty().Max()))
                          .Skip(1)
                          .Select(k => call_parameter_values.TryGetValue(k, out object item) ? item : null)
                          .ToImmutableArray();

                (bool success, object result) =
                    await ExpressionHelper.TryCallMethodAsync
                        (context, method_obj, function_name, method_params.ToImmutableArray());

                if (success)
                {
                    ret = result;
                    found_function = true;
                }
            }

            if (!found_function)
            {
                // This is reached with ret still null, so after the error is logged the call
                // evaluates to null.
                context.AddLog(LogLevel.ERROR, 0U,
                        $"Unknown function or method: {function_name}. " +
                        $"Could not find it in the list of global functions, nor " +
                        $"in the list of methods of first parameter. \n" +
                        $"Type of first parameter: \n{ExpressionReflectionType.Get(method_obj?.GetType())} \nValue of first parameter: \n" +
                        $"{ExpressionHelper.FormatForDebugOutput(method_obj)} \nContext: \n{this}");
            }

            context.AddLog(LogLevel.DEBUG, 3,
                           () => log_prefix + ": stop. result: " +
                                 ExpressionHelper.FormatForDebugOutput(ret));

            return ret;
        }
    }
}
