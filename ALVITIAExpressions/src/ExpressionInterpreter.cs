/*
 * Evaluates parsed expressions against a context. The two public entry points time each run and
 * log at information level when it takes longer than 20 ms; EvaluateCodeAsync parses the source
 * text first. Both go through _evaluateAsync. While the context's target is still the default, it
 * logs a parsable compilation of the expression and pushes the EVALUATION target.
 * InternalEvaluateExpressionAsync then pushes a frame for the expression, wraps it in an
 * Interpreter and passes that to the expression's own ExecuteAsync. Expression implementations use
 * the nested Interpreter to read and evaluate their parameters.
 */
using ALVITIA.Standard;
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
    public static class ExpressionInterpreter
    {
        public static async Task<object> EvaluateCodeAsync(this IExpressionContext context, string code)
        {
            var sw = Stopwatch.StartNew();
            var expression = context.Parse(code);
            var ret = await _evaluateAsync(context, expression);
            sw.Stop();

            var duration = sw.ElapsedMilliseconds;
            // ElapsedMilliseconds counts whole milliseconds, so a run of 20.9 ms reads as 20 and
            // is not logged. For EvaluateCodeAsync the time also includes parsing.
            if (duration > 20)
            {
                Log.Information($"EvaluateCodeAsync: duration = {duration} ms \n{code}");
            }

            return ret;
        }

        public static async Task<object> EvaluateExpressionAsync(this IExpressionContext context, IExpression expression)
        {
            var sw = Stopwatch.StartNew();
            var ret = await _evaluateAsync(context, expression);
            sw.Stop();

            var duration = sw.ElapsedMilliseconds;
            if (duration > 20)
            {
                Log.Information($"EvaluateExpressionAsync: duration = {duration} ms \n{expression}");
            }

            return ret;
        }

        private static Task<object> _evaluateAsync(this IExpressionContext context, IExpression expression)
        {
            // The compilation is logged and EVALUATION is pushed only while the target is still
            // the default value. Nested calls that see a pushed target skip both steps.
            if (context.PeekTarget() == default(ExpressionTargetLanguage))
            {
                Log.Debug($"{ExpressionCompiler.CompileExpressionParsable(context, expression, 0)}");
                context.PushTarget(ExpressionTargetLanguage.EVALUATION);
            }

            return context.InternalEvaluateExpressionAsync(expression);
        }

        internal static async Task<object> InternalEvaluateExpressionAsync(this IExpressionContext context, IExpression expression)
        {
            var interpreter = new Interpreter(context, expression);

            object ret = null;
            // pop_frame runs in the finally block, so the frame is removed even when the
            // expression throws. The first tuple element is discarded.
            var (_, pop_frame) = context.DetectAndPushFrame(expression);
            try
            {
                ret = await expression.ExecuteAsync(interpreter);
            }
            finally
            {
                pop_frame();
            }

            return ret;
        }

        public sealed class Interpreter
        {
            public readonly IExpressionContext Context;
            public readonly IExpression Expression;

            public Interpreter(IExpressionContext context, IExpression expression)
            {
                Context = context;
                Expression = expression;
            }

            // ---

            public async Task<object> evaluate_param_async(int index)
            {
                var val_untyped = default(string);
                var val = await Expression.GetParamProcessedAsync(Context, index, val_untyped);
                // Per-parameter logging happens only at debug level INTERPRETER or higher, because
                // it serializes the whole expression to JSON each time.
                if (Context.Debug >= ExpressionDebugLevel.INTERPRETER)
                {
                    Log.Debug($"eval param {index} of rule to {val} (rule: {Expression.ToJson()}");
                }

                return val;
            }

            public object get_param_value(int index, object default_value = null)
            {
                var param_value = Expression.GetParamValue(index, default_value);
                if (Context.Debug >= ExpressionDebugLevel.INTERPRETER)
                {
                    Log.Debug($"eval param {index} of rule to {param_value} (rule: {Expression.ToJson()}");
                }

                return param_value;
            }

            public ImmutableArray<int> get_param_indices()
            {
                return Expression.GetParamIndices();
            }

            public bool has_param_value(int index)
            {
                return Expression.HasParamValue(index);
            }

            // ---

            public async Task<object> link_all_params_async(object default_value, Func<object, object, object> func_operation)
            {
                // Folds the evaluated parameters from left to right. The first parameter replaces
                // default_value, and each later one is combined as func_operation(running, next).
                // For example, parameters 2, 3 and 4 with addition give (2+3)+4 = 9. default_value
                // is returned only when there are no parameters.
                var ret = default_value;
                var is_default_value = true;

                foreach (var i in Expression.GetParamIndices())
                {
                    var tmp = await evaluate_param_async(i);
                    if (is_default_value)
                    {
                        ret = tmp;
                    }
                    else
                    {
                        ret = func_operation(ret, tmp);
                    }

                    is_default_value = false;
                }

                return ret;
            }

            public async Task for_all_params_async(Action<int, object> func_operation, int adjusted_start_index = 0)
            {
                // adjusted_start_index counts positions in the index list, not index values; adjusted_start_index = 1 drops the
                // first present index, whatever its number.
                foreach (var i in Expression.GetParamIndices().Skip(adjusted_start_index))
                {
                    // Parameters are evaluated one after another, each awaited before
                    // func_operation is called with its index and value.
                    var tmp = await evaluate_param_async(i);
                    func_operation(i, tmp);
                }
            }
        }
    }
}
