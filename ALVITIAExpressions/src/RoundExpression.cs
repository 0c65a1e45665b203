/*
 * Implements ROUND: it converts its single parameter to double and returns the nearest whole
 * number as a long.
 */
using System;
using System.Threading.Tasks;
using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// Rounds a floating-point value to the nearest integral value.
    /// Usage: ROUND(2.65) => 3, ROUND(2.35) => 2
    /// </summary>
    public sealed class RoundExpression : BaseExpression
    {
        public RoundExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {
        }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {   
            var context = interpreter.Context;
            var expression = interpreter.Expression;

            double value = ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0));
            // Math.Round without a mode sends midpoints to the even neighbour, so 2.5 gives 2 and
            // 3.5 gives 4.
            return (long)Math.Round(value);
        }
    }
}
