/*
 * Three operators build an ExpressionDictionary by visiting each parameter through the
 * interpreter's for_all_params_async with an index-aware callback. ArrayAddExpression merges the
 * first parameter's entries and appends the rest as values. ArrayMergeExpression merges every
 * parameter's entries, and ArrayNewExpression appends every parameter as a value. Each callback
 * stores the dictionary returned by the merge or add call back into ret.
 */
using ALVITIA.Expressions;
using System;
using System.Threading.Tasks;
using static ALVITIA.Expressions.ExpressionCompiler;
using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// The first value must be an array, if multiple paramters are given
    /// </summary>
    public sealed class ArrayAddExpression : BaseExpression
    {
        public ArrayAddExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {

        }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var expression = interpreter.Expression;
            var ret = new ExpressionDictionary();
            await interpreter.for_all_params_async((System.Int32 i, System.Object r) => {
                    // Index 0 is the base array, so its entries are merged in. A first parameter
                    // holding 1 and 2, followed by 3, gives entries 1, 2 and 3 instead of keeping
                    // [1, 2] as one value.
                    if (i == 0)
                        ret = ret.MergeDictionary(ExpressionHelper.ToDictionary(r));
                    else ret = ret.AddValue(r);
            }, 0);
            return ret;
        }
    }

    /// <summary>
    /// Merge all params together
    /// </summary>
    public sealed class ArrayMergeExpression : BaseExpression
    {
        public ArrayMergeExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {

        }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var expression = interpreter.Expression;
            var ret = new ExpressionDictionary();
            await interpreter.for_all_params_async((System.Int32 i, System.Object r) => {
                // Unlike ArrayAddExpression, every parameter, including the first, is converted to
                // a dictionary and merged by MergeValues.
                ret = ret.MergeValues(ExpressionHelper.ToDictionary(r));
            }, 0);
            return ret;
        }
    }

    /// <summary>
    /// Create a new array holding all params as values
    /// </summary>
    public sealed class ArrayNewExpression : BaseExpression
    {
        public ArrayNewExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        {

        }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            var context = interpreter.Context;
            var expression = interpreter.Expression;
            var ret = new ExpressionDictionary();
            await interpreter.for_all_params_async((System.Int32 i, System.Object r) => {
                // Array parameters are added whole as single values, not flattened.
                ret = ret.AddValue(r);
            }, 0);
            return ret;
        }
    }
}
