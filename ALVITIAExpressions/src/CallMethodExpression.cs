/*
 * Calls a named method on an object: parameter 0 is the target, parameter 1 is the method name,
 * and every parameter from index 2 on is passed as an argument in order. On failure it logs an
 * error with the current stack trace and returns null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;

using ALVITIA.Expressions.Reflection;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class CallMethodExpression : BaseExpression
    {
        public CallMethodExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        /// <summary>
        /// Returns true here, overriding the base setting that the other expressions in these files
        /// leave as inherited.
        /// </summary>
        public override bool ForceOnMainThread => true;

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;
            object firstparam = await interpreter.evaluate_param_async(0);
            // A null or empty name becomes the fixed text MISSING_VARIABLE_NAME_KEY, so both the
            // method lookup and the error message get a non-empty name.
            string secondparam_str =
                    ExpressionHelper.ToString(await interpreter.evaluate_param_async(1))?.NullIfEmpty()
                    ?? "MISSING_VARIABLE_NAME_KEY";
            var callmethod_parameters = new List<object>();
            await interpreter.for_all_params_async(
                (i, o) =>
                {
                    callmethod_parameters.Add(o);
                }, adjusted_start_index: 2);

            (bool success, object result) =
                await ExpressionHelper.TryCallMethodAsync
                    (context, firstparam, (Identifier)secondparam_str,
                     callmethod_parameters.ToImmutableArray());

            if (success)
                return result;

            context.AddLog(LogLevel.ERROR, 0U, $"Could not find a method called '{secondparam_str}' on object '{firstparam}' of type '{firstparam?.GetType().Name}': {Environment.StackTrace}");
            return null;
        }
    }
}
