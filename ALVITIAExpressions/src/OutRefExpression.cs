/*
 * Implements OUT and REF, which wrap a variable reference into Reflection parameter objects
 * instead of yielding the variable's value. OUT inspects only the raw, unevaluated parameter,
 * while REF also evaluates it and passes the current value along. Any parameter other than a
 * variable reference is logged as an error and yields null.
 */
using System;
using System.Threading.Tasks;
using static ALVITIA.Expressions.ExpressionInterpreter;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// OUT(variable) oder REF(variable) or OUT('variable') oder REF('variable')
    /// </summary>
    public sealed class OutRefExpression : BaseExpression
    {
        public OutRefExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {
        }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {   
            var context = interpreter.Context;
            var expression = interpreter.Expression;

            switch ( this.Operator )
            {
                case "OUT":
                {
                    // get_param_value yields the parameter expression itself rather than its
                    // result, which is what lets the type test below recognise a variable
                    // reference.
                    var value_raw_parameter = interpreter.get_param_value(0);
                    if (value_raw_parameter is GetVariableExpression get_variable) {
                        return new Reflection.OutParameter(get_variable);
                    } else {
                        context.AddLog(LogLevel.ERROR, 0, () => "Invalid parameter for OUT expression: " + ExpressionHelper.FormatForDebugOutput(value_raw_parameter) + " (" + value_raw_parameter?.GetType().Name + ")");
                        return null;
                    }
                }
                case "REF":
                {
                    var value_raw_parameter = interpreter.get_param_value(0);
                    // The value is evaluated before the type check, so evaluation happens even
                    // when the parameter turns out not to be a variable.
                    var value = await interpreter.evaluate_param_async(0);
                    if (value_raw_parameter is GetVariableExpression get_variable) {
                        return new Reflection.RefParameter(get_variable, value);
                    } else {
                        context.AddLog(LogLevel.ERROR, 0, () => "Invalid parameter for REF expression: " + ExpressionHelper.FormatForDebugOutput(value_raw_parameter) + " (" + value_raw_parameter?.GetType().Name + ")");
                        return null;
                    }
                }
                // Any other operator name bound to this class just returns the evaluated first
                // parameter.
                default:
                    return await interpreter.evaluate_param_async(0);
            }
        }
    }
}
