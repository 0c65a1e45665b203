/*
 * Runs a user-defined function by first binding the call parameter values, which wait in the
 * context, to the function's declared names as function-scope variables. It then evaluates the
 * last parameter, the body, and returns its value. Parameter 0 holds the function name, the slots
 * between it and the body hold the parameter names, and the values are keyed by position counted
 * from the first name. A missing body, missing values and unknown extra values are reported
 * through the context log instead of being thrown.
 */
namespace ALVITIA.Expressions
{
    using System;
    using System.Collections.Immutable;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;
    using ALVITIA.Standard;

    public sealed class ExecuteFunctionExpression : BaseExpression, IExecuteFunctionExpression
    {
        public ExecuteFunctionExpression([DisallowNull] string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync([DisallowNull] ExpressionInterpreter.Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            _ = interpreter.Expression;

            string function_name = this.FunctionName;
            {
                // The values, keyed by argument position, must be stored in the context before
                // this runs. If none are there, the call goes on with an empty set, so every
                // non-optional name below gets a missing-value error.
                ImmutableDictionary<int, object?>? call_parameter_values = context.GetCallParameterValues();

                if (call_parameter_values is null)
                {
                    Log.Fatal($"Bug!?! {nameof(ExecuteFunctionExpression)} called without call parameter values set in context. {Environment.StackTrace}");
                    context.AddLog(LogLevel.ERROR, 0u, $"Bug!?! {nameof(ExecuteFunctionExpression)} called without call parameter values set in context. {Environment.StackTrace}");
                    call_parameter_values = ImmutableDictionary<int, object?>.Empty;
                }

                // The values are cleared as soon as they are read, so they are consumed by this
                // one call. A function expression run later without fresh values takes the fatal
                // path above.
                context.SetCallParameterValues(null);
                var log_prefix = $"Function call: function name: '{function_name}'";
                // Skip(1) drops the slot holding the function name; what remains is the name slots
                // followed by the body.
                ImmutableArray<int> param_indices = GetParamIndices().Skip(1).ToImmutableArray();

                // Only a name, or nothing at all, was given, so there is no body to run and the
                // result is null.
                if (param_indices.Length == 0)
                {
                    context.AddLog(LogLevel.DEBUG, 1u, () => $"{log_prefix}: function has no body. {Environment.StackTrace}");
                    context.AddLog(LogLevel.ERROR, 0u, $"Function '{function_name}' has no body. {Environment.StackTrace}");
                    return null; // Function has no body.
                }

                var body_index = param_indices.Last();
                // The last slot is the body, and every earlier slot after the name is a parameter
                // name. Each name is paired with its offset from the first name slot: with indices
                // 0,1,2,3 the body is 3, the names sit at 1 and 2, and they map to value keys 0
                // and 1.
                ImmutableArray<int> call_parameter_names_indices = param_indices.Where(i => i != body_index).ToImmutableArray();

                // Declare call parameters as variables in function scope:
                ImmutableArray<(int, string)> call_parameter_names = call_parameter_names_indices.Select(i => (i - call_parameter_names_indices.First(), ExpressionHelper.ToString(interpreter.get_param_value(i, string.Empty)))).ToImmutableArray();

                if (call_parameter_names_indices.Length > 0)
                {
                    context.AddLog(LogLevel.DEBUG, 1u, () => $"call_parameter_names: {ExpressionHelper.FormatForDebugOutput(call_parameter_names)}");
                    context.AddLog(LogLevel.DEBUG, 1u, () => $"call_parameter_values: {ExpressionHelper.FormatForDebugOutput(call_parameter_values)}");

                    foreach ((int call_param_index, var parameter_name_raw) in call_parameter_names)
                    {
                        // A trailing '?' marks the parameter as optional, and TrimEnd strips every
                        // trailing '?' from the variable name, so "x?" binds to x.
                        var parameter_name_is_optional = parameter_name_raw.EndsWith("?");
                        string parameter_name = parameter_name_raw.TrimEnd('?');

                        if (call_parameter_values.TryGetValue(call_param_index, out object? value))
                        {
                            context.AddLog(LogLevel.DEBUG, 3u, () => $"{log_prefix}: receive parameters: {call_param_index} = {ExpressionHelper.FormatForDebugOutput(value)}");
                            context.SetVariable(parameter_name, value, VariableScope.FUNCTION);
                        }
                        else
                        {
                            context.AddLog(LogLevel.DEBUG, 3u, () => $"{log_prefix}: receive parameters: {call_param_index} = unset");
                            // An absent value still defines the variable as null in function
                            // scope, so the body can read it. Only non-optional names are also
                            // reported as errors.
                            context.SetVariable(parameter_name, null, VariableScope.FUNCTION);

                            if (parameter_name_is_optional is false)
                            {
                                context.AddLog(LogLevel.ERROR, 0u, $"Function call of function '{function_name}' is missing value for function parameter '{parameter_name}' (index {call_param_index}). Parameter variable names are: {ExpressionHelper.FormatForDebugOutput(call_parameter_names)}. Parameter values are: {ExpressionHelper.FormatForDebugOutput(call_parameter_values)}. {Environment.StackTrace}");
                            }
                        }
                    }
                }

                // Values whose position matches no declared name are logged as errors and are not
                // bound to any variable. The call still goes on.
                foreach ((int call_param_index, object? value) in call_parameter_values)
                {
                    if (call_parameter_names.None(pn => pn.Item1 == call_param_index))
                    {
                        context.AddLog(LogLevel.ERROR, 0u, $"Function call of function '{function_name}' has a superfluous parameter value that is not known to the function that is being called. Index of superfluous parameter: {call_param_index}. Value of superfluous parameter: {ExpressionHelper.FormatForDebugOutput(value)}. Parameter variable names are: {ExpressionHelper.FormatForDebugOutput(call_parameter_names)}. Parameter values are: {ExpressionHelper.FormatForDebugOutput(call_parameter_values)}. {Environment.StackTrace}");
                    }
                }

                // Evaluate the last call parameter:
                context.AddLog(LogLevel.DEBUG, 3u, () => $"{log_prefix}: evaluate body... ");
                // The body runs after all names are bound, so it sees them as function-scope
                // variables, and its value is the call's result.
                object? ret = await interpreter.evaluate_param_async(body_index);
                context.AddLog(LogLevel.DEBUG, 3u, () => $"{log_prefix}: evaluated body: result => {ExpressionHelper.FormatForDebugOutput(ret)}");
                return ret;
            }
        }


        /// <summary>
        /// Reads parameter 0 as text, or the empty string when that slot is absent.
        /// </summary>
        public string FunctionName => _parameters.TryGetValue(0, out object? function_int) ? ExpressionHelper.ToString(function_int) : string.Empty;

        protected override string _getDescription() => $"Function \"{this.FunctionName}\"";
    }
}
