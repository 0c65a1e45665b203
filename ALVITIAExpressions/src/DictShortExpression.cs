/*
 * Builds a dictionary in one pass over all parameters. A parameter that is a (string, object)
 * tuple, as DictTupleExpression returns, adds a named entry; any other value is added without a
 * key.
 */
using System;
using System.Threading.Tasks;

using static ALVITIA.Expressions.ExpressionCompiler;

using static ALVITIA.Expressions.ExpressionInterpreter;

namespace ALVITIA.Expressions
{
    public sealed class DictShortExpression : BaseExpression
    {
        public DictShortExpression(string @operator, ExpressionSource source)
            : base(@operator, source)
        { }

        protected override async Task<object> _executeAsync(Interpreter interpreter)
        {
            IExpressionContext context = interpreter.Context;
            IExpression expression = interpreter.Expression;

            ExpressionDictionary ret = new ExpressionDictionary();
            await interpreter.for_all_params_async(
                (i, r) =>
                {
                    // The pattern matches only ValueTuple<string, object>; other tuple types fall
                    // through to AddValue.
                    if (r is ValueTuple<string, object> param_tuple)
                        ret = ret.AddKeyValue(param_tuple.Item1, param_tuple.Item2);
                    else
                        ret = ret.AddValue(r);
                }, adjusted_start_index: 0);

            return ret;
        }
    }
}
