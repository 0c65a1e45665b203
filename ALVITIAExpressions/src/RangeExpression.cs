/*
 * Implements RANGE, producing the consecutive integers between two bounds with both ends included;
 * the bounds may be given in either order. The result is the lazy sequence from Enumerable.Range,
 * not a list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using static ALVITIA.Expressions.ExpressionInterpreter;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// RANGE(min, max) => [min, max]
    /// </summary>
    public sealed class RangeExpression : BaseExpression
    {
        public RangeExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {
        }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {   
            var context = interpreter.Context;
            var expression = interpreter.Expression;

            // Each bound is read as a long and then narrowed to int.
            int range_min = (int)ExpressionHelper.ToLong(await interpreter.evaluate_param_async(0));
            int range_max = (int)ExpressionHelper.ToLong(await interpreter.evaluate_param_async(1));

            // Swapping makes RANGE(5, 2) give the same 2, 3, 4, 5 as RANGE(2, 5).
            if ( range_min > range_max )
            { 
                int swap = range_max;
                range_max = range_min;
                range_min = swap;
            }

            // The count is max - min + 1, so max itself is included: RANGE(2, 5) yields 2, 3, 4, 5, and
            // RANGE(5, 5) yields 5.
            return Enumerable.Range(range_min, range_max - range_min + 1);
        }
    }
}
