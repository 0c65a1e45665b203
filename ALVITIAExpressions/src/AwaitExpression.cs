/*
 * Expression node that evaluates its first parameter through the interpreter and passes the value
 * to ExpressionHelper.Await, returning what that call yields once awaited.
 */
using ALVITIA.Expressions;
using System;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
    public sealed class AwaitExpression : BaseExpression
    {
        /// <summary>
        /// The operator text and source go unchanged to the base class, and this type keeps no
        /// state of its own.
        /// </summary>
        public AwaitExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {

        }

        protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
        {
            var context = interpreter.Context;
            var expression = interpreter.Expression;
            // Only the first parameter is evaluated; an asynchronous result is awaited before
            // returning.
            return await ExpressionHelper.Await(await interpreter.evaluate_param_async(0));
        }
    }
}
