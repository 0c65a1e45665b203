/*
 * Reports whether parameter 0 is a delegate of one of the six shapes the lambda call accepts. It
 * also logs the checked value and its type to the script debugger topic.
 */
using ALVITIA;
using ALVITIA.Ast;
using ALVITIA.Crypto;
using ALVITIA.Scripting;
using Newtonsoft.Json;
using System;
using System.Collections.Immutable;
using System.Dynamic;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
    public sealed class IsLambdaExpression : BaseExpression
    {
        public IsLambdaExpression(string @operator, ExpressionSource source) : base(@operator, source)
        {
        }

        protected override async Task<object?> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
        {
            var context = interpreter.Context!;
            var expression = interpreter.Expression!;

            var arg = await interpreter.evaluate_param_async(0);

            // These are the same six delegate types the lambda call tests. Through variance, a
            // delegate returning any reference type also passes the object?-returning checks. Null
            // or any other value yields false.
            var result = arg is Func<Task<object?>>
                || arg is Func<object?, Task<object?>>
                || arg is Func<object?>
                || arg is Func<object?, object?>
                || arg is Action<object?>
                || arg is Action;

            // Unlike the lambda call's log, this message is built eagerly as a string. For a null
            // arg, the type name part is empty.
            context.AddLog(LogLevel.DEBUG, GenericLogTopics.ScriptDebugger, "check if object is lambda: "
                + ExpressionHelper.FormatForDebugOutput(arg, DebugOutputFormatStyle.DEFAULT)
                + " (" + arg?.GetType().Name + ")");

            return result;
        }
    }
}
