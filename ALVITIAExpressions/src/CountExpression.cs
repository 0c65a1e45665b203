/*
 * Returns the number of entries in its first parameter after converting it to an
 * ExpressionDictionary, read from the dictionary's Length. No SQL compilation is defined in this
 * class.
 */
using System;
using System.Threading.Tasks;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class CountExpression : BaseExpression
    {
        public CountExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;
            ExpressionDictionary dict = ExpressionHelper.ToDictionary(await interpreter.evaluate_param_async(0));
            return dict.Length;
        }
    }
}
