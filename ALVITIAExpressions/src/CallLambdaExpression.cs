/*
 * Evaluates parameter 0 to a delegate and invokes it. The value of parameter 1 is passed only when
 * parameters 0 and 1 both have values. The delegate's shape is tested in a fixed order: first the
 * three one-argument forms, then the three zero-argument forms. Async forms are awaited, and
 * Action forms yield null. If no shape matches, an error listing every parameter is logged and
 * null is returned.
 */
using ALVITIA;
using ALVITIA.Ast;
using ALVITIA.Crypto;
using ALVITIA.Expressions;
using ALVITIA.Scripting;
using Newtonsoft.Json;
using System;
using System.Collections.Immutable;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
    public sealed class CallLambdaExpression : BaseExpression
    {
        public CallLambdaExpression(string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
        {
            var context = interpreter.Context!;
            var expression = interpreter.Expression!;

            var func = await interpreter.evaluate_param_async(0);

            // The message is handed over as a lambda rather than as a built string. It lists each
            // parameter by index with its debug form and its runtime type name.
            context.AddLog(LogLevel.DEBUG, GenericLogTopics.None,
                () => "executing lambda call: has the following params: "
                + expression.GetParamIndices()
                    .Select(i => (i, expression.GetParamValue(i)))
                    .Select(tuple => $"param {tuple.i} = {ExpressionHelper.FormatForDebugOutput(tuple.Item2, DebugOutputFormatStyle.DEFAULT)} ({tuple.Item2?.GetType().Name})")
                    .Join(", ") + " ");

            object? param = null;
            // When parameter 1 is absent, param stays null, so a one-argument delegate then
            // receives null.
            if (interpreter.has_param_value(0) && interpreter.has_param_value(1))
                param = await interpreter.evaluate_param_async(1);

            // The async check must come before the sync one. Through delegate variance, a
            // Func<object?, Task<object?>> also passes as Func<object?, object?> and would return
            // an unawaited Task.
            if (func is Func<object?, Task<object?>> funcAsyncWithParam)
                return await funcAsyncWithParam(param);
            else if (func is Func<object?, object?> funcWithParam)
                return funcWithParam(param);
            else if (func is Action<object?> actionWithParam)
            {
                actionWithParam(param);
                return null;
            }

            else if (func is Func<Task<object?>> funcAsyncWithoutParam)
                return await funcAsyncWithoutParam();
            else if (func is Func<object?> funcWithoutParam)
                return funcWithoutParam();
            else if (func is Action actionWithoutParam)
            {
                actionWithoutParam();
                return null;
            }


            // Reached when func is null or has none of the six shapes.
            context.AddLog(LogLevel.ERROR, GenericLogTopics.None,
                () => "invalid lambda call: has the following params: "
                + expression.GetParamIndices()
                    .Select(i => (i, expression.GetParamValue(i)))
                    .Select(tuple => $"param {tuple.i} = {ExpressionHelper.FormatForDebugOutput(tuple.Item2, DebugOutputFormatStyle.DEFAULT)} ({tuple.Item2?.GetType().Name})")
                    .Join(", ") + " ");

            return null;
        }
    }
}
